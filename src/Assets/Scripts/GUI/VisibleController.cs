/*
 * Shows or hides dfPanels by whether they overlap one main collider. Every VisibleController adds
 * itself to a shared static list in Start. Each frame, VisibleControllerMain tests its own
 * collider bounds against each listed controller's bounds and enables only the panels that
 * intersect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.GUI
{
	[RequireComponent(typeof(dfPanel))]
	[RequireComponent(typeof(Collider))]
	class VisibleController : MonoBehaviour
	{
		[SerializeField]
		protected internal dfPanel _dfPane;
		[SerializeField]
		protected internal BoxCollider _collider;

		[SerializeField]
		protected Vector3 colliderSize = Vector3.zero;

		protected static List<VisibleController> Controllers = new List<VisibleController>();

		public Bounds Bounds
		{
			get
			{
				// A disabled collider reports empty bounds, so the collider is switched on before
				// they are read.
				_collider.enabled = true;
                return _collider.bounds;
			}
		}

		#region Life cycle
		protected virtual void Start()
		{
			Controllers.Add(this);
		}

		protected virtual void OnDestroy()
		{
			Controllers.Remove(this);
		}

		public void SetPanelActive(bool active){
			if(_dfPane.enabled != active) {
				_dfPane.enabled = active;
				if (colliderSize != Vector3.zero)
				{
					_collider.size = colliderSize;
				}
			}
		}
		#endregion
	}

	class VisibleControllerMain : VisibleController
	{
		#region Life cycle
		/// <summary>
		/// Left empty so the main controller never registers itself and is never tested against its
		/// own bounds.
		/// </summary>
		protected override void Start(){
		}
		protected void Update(){
			foreach (VisibleController item in Controllers)
			{
				item.SetPanelActive(Bounds.Intersects(item.Bounds));
			}
			_collider.enabled = true;
			if (colliderSize != Vector3.zero)
			{
				_collider.size = colliderSize;
			}
		}
		#endregion
	}
}
