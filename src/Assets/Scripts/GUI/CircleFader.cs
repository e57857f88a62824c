/*
 * Drives a circular fade on a UI Image. Start builds a material from the serialized shader and
 * puts it on the image. SetRadius then writes the radius into that material and turns the scene's
 * EventSystem off while the radius is below 1, so UI input is blocked until the circle is open.
 * Awake registers the instance with Loading.Loader and clears the static IsActive flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.GUI
{
	[RequireComponent(typeof(Image))]
	[RequireComponent(typeof(dfTweenColor))]
	public class CircleFader : MonoBehaviour
	{
		[SerializeField]
		private Shader circleFaderMaterialShader;

		[SerializeField]
		private Image _image;
		[SerializeField]
		private EventSystem _eventSystem = null;

		private Material circleFaderMaterial;

		private float _currentRadius = 0f;

		[SerializeField]
		private string _radiusPropertyName = "_Radius";

		public static bool IsActive
		{
			get;
			set;
		}

		private void Awake()
		{
			{
				Loading.Loader.CircleFader = this;
			}
			_currentRadius = 0;
			_image.preserveAspect = true;
			IsActive = false;
		}

		private void Start()
		{
			if(!_eventSystem)
			{
				_eventSystem = GameObject.FindObjectOfType<EventSystem>();
			}

			if(circleFaderMaterial == null)
			{
				circleFaderMaterial = new Material(circleFaderMaterialShader);
				circleFaderMaterial.SetFloat("_Shape", 100);
				
				_image.material = circleFaderMaterial;
			}
		}

		private void OnDestroy()
		{
			GameObject.Destroy(circleFaderMaterial);
			circleFaderMaterial = null;
		}

		public void SetRadius(float radius)
		{
			_currentRadius = radius;
			// Calling Start here lets SetRadius work before Unity has run Start, because Start
			// creates the material and looks up the EventSystem.
			if(!circleFaderMaterial)
			{
				Start();
			}
			circleFaderMaterial.SetFloat(_radiusPropertyName, radius);
			_image.material.SetFloat(_radiusPropertyName, radius);
			if(_eventSystem)
			{
				_eventSystem.enabled = radius >= 1;
			}
		}

		public bool IsFadeOut
		{
			get
			{
				return _currentRadius <= 0f;
			}
		}

		public void SetCircleFaderActive(bool active)
		{
			_image.enabled = active;
		}
	}
}
