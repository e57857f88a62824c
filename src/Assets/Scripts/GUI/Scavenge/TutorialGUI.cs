/*
 * Shifts a tutorial panel when the device orientation changes. The panel's anchored position at
 * Awake is kept as the base: LandscapeLeft moves it 50 units right, LandscapeRight restores it,
 * and any other orientation leaves it as it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge
{
    public class TutorialGUI : MonoBehaviour
    {
        [SerializeField]
        Text _goalLavel;
        [SerializeField]
        Text _gmanSubtitles;
        [SerializeField] 
        private RectTransform rectTransform;


        private Vector2 StartPosition { get; set; }

        private void Awake()
        {
            Utils.DeviceChange.OnOrientationChange += DeviceChange_OnOrientationChange;
            // The base is captured once, so the offset is always applied to the original position
            // and never accumulates.
            StartPosition = rectTransform.anchoredPosition;
        }

        void OnDestroy()
        {
            // Unsubscribing from the static event keeps it from calling into a destroyed object.
            Utils.DeviceChange.OnOrientationChange -= DeviceChange_OnOrientationChange;
        }


        private void DeviceChange_OnOrientationChange(DeviceOrientation orientation)
        {
            switch (orientation)
            {
                case DeviceOrientation.LandscapeLeft:
                        rectTransform.anchoredPosition = StartPosition + new Vector2(50,0);
                    break;
                case DeviceOrientation.LandscapeRight:
                    rectTransform.anchoredPosition = StartPosition;
                    break;
            }
        }
    }
}
