using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

namespace Assets.GUI
{
	[RequireComponent(typeof(dfTweenPlayableBase))] // GameObject must have dfTweenPlayableBase attached!
	public class SimpleAnimation : MonoBehaviour
	{
		[SerializeField]
		private EventSystem eventSystem;

		[SerializeField]
		private dfTweenPlayableBase show; // Tweener for pop-up animation

		[SerializeField]
		private dfTweenPlayableBase hide; // Tweener for hide animation

		[SerializeField]
		private bool showOnStart;

		[SerializeField]
		private bool inputInterrupt;

		// Animation that was started last
		private dfTweenPlayableBase current;

		// Flag that indicates if eventSystem must be turned off or not while animation is playing
		[SerializeField]
		private bool disableEventSystemOnPlay = true;
        
		/// <summary>
		/// Plays the pop-up tween and, if enabled, blocks UI input until it stops.
		/// </summary>
		public virtual void Show()
		{
			if (show)
            {
                show.Play();
                current = show;
                if (disableEventSystemOnPlay)
                    StartCoroutine(DisableEventSystem(show));
            }
		}

		public virtual void Hide()
		{
			if (hide)
            {
				hide.Play();
				current = hide;
				if (disableEventSystemOnPlay)
				    StartCoroutine(DisableEventSystem(hide));
		    }
		}

		/// <summary>
		/// Resets only the tween that was started last.
		/// </summary>
		public virtual void _Reset()
		{
			if (current)
            {
				current.Reset();
			}
		}

        // Use this for initialization
        protected virtual void Start()
		{
            if (!eventSystem)
            {
                eventSystem = FindObjectOfType<EventSystem>();  // EventSystem must be only one. Esle this Find will not work as expected.
            }
            if (showOnStart)
            {
                Show();
            }
        }

		private int touchCount = 1;

		// Enables back eventSystem when animation is completed
		private IEnumerator DisableEventSystem(dfTweenPlayableBase animator)
		{
			// Start from the current touch count so a finger already down does not count as a new
			// touch.
			touchCount = Input.touchCount;
			while (animator.IsPlaying)
			{
				// Set every frame while playing, so the event system stays off for the whole
				// tween.
				eventSystem.enabled = false;
				if (inputInterrupt)
				{   // Interrupt animation on input
					// Only a new touch interrupts, meaning a change from zero fingers to at least
					// one.
					if (touchCount == 0 && Input.touchCount > 0)
					{
						_Reset();
					}
					touchCount = Input.touchCount;
				}
				yield return null;
			}
			// Re-enabled once the tween stops, whether it finished or was reset.
			eventSystem.enabled = true;
		}
	}
}
