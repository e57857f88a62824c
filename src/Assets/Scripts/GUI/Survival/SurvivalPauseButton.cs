/*
 * Ties a pause button and the dfInputManager to the survival scene's fades. A fade-out turns both
 * off, and a fade-in turns both back on 1.5 seconds later. While the pointer is held on the button
 * the input manager is off, and on release it follows the button's interactable state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Survival
{
	public class SurvivalPauseButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		private dfInputManager _inputManger;
		[SerializeField]
		private SurvivalControl _survivalControl;
		[SerializeField]
		private Button _button;

		/// <summary>
		/// Looks the controller up on first use, and again after it is destroyed, because the
		/// onDestroy handler clears the cached reference.
		/// </summary>
		private SurvivalControl SurvivalControl
		{
			get
			{
				if (!_survivalControl)
				{
					_survivalControl = GlobalTools.GetController<SurvivalControl>();
					if (_survivalControl)
						_survivalControl.onDestroy += () => _survivalControl = null;
				}
				return _survivalControl;
			}
		}

		#region Life cycle
		private void Start()
		{
			if (!_inputManger)
				_inputManger = FindObjectOfType<dfInputManager>();

			SurvivalControl.SceneFadeIn += SurvivalControl_SceneFadeIn;
			SurvivalControl.SceneFadeOut += SurvivalControl_SceneFadeOut;
		}

		private void SurvivalControl_SceneFadeOut()
		{
			// Cancels a pending fade-in coroutine so that it cannot re-enable the button after
			// this fade-out.
			StopAllCoroutines();
			StartCoroutine(SetInteractable(0, false));
		}

		private void SurvivalControl_SceneFadeIn()
		{
			StartCoroutine(SetInteractable(1.5f ,true));
		}

		private IEnumerator SetInteractable(float delay, bool value)
		{
			yield return new WaitForSeconds(delay);
			_button.interactable = value;
			_inputManger.enabled = value;
		}
		#endregion

		#region Interface implementations
		public void OnPointerDown(PointerEventData eventData)
		{
			_inputManger.enabled = false;
			
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_inputManger.enabled = _button.interactable;
		}

		#endregion

	}
}
