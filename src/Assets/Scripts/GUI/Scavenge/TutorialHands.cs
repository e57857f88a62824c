/*
 * Combines the images of the swipe and tap hint alternators into a new array on each read.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge
{
    public class TutorialHands : MonoBehaviour
    {
        [SerializeField]
        VisibilityAlternator _swipe;
        [SerializeField]
        VisibilityAlternator _tap;

        public Image[] Controls { get { return _swipe.Controls.Concat(_tap.Controls).ToArray(); } } 
    }
}
