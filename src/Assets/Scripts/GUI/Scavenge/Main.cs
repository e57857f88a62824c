/*
 * Exposes two inspector-assigned tween event bindings, one for a full label and one for a no-room
 * message, read-only to other code; nothing here plays them.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
namespace Assets.Scripts.GUI.Scavenge
{
    public class Main : MonoBehaviour
    {
        [SerializeField]
        dfTweenEventBinding _fullLabelTween;
        [SerializeField]
        dfTweenEventBinding _noRoomTween;

        public dfTweenEventBinding FullLabelTween
        {
            get { return _fullLabelTween; }
        }

        public dfTweenEventBinding NoRoomTween
        {
            get { return _noRoomTween; }
        }
    }
}
