/*
 * Mirrors a RadialButton's hold progress: pressing fades the indicator in, releasing fades it out,
 * and each progress report becomes the image fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge
{
    public class ProcessIndicator : MonoBehaviour
    {

        [SerializeField]
        private RadialButton radialButton;

        [SerializeField]
        private Image image;

        [SerializeField]
        private dfTweenPlayableBase fadeIn; 
        [SerializeField]
        private dfTweenPlayableBase fadeOut;
        // Use this for initialization
        void Start()
        {
            radialButton.onMouseDown += onStart;
            radialButton.onMouseUp += onEnd;
            radialButton.onProgress += onProgress;
        }

        private void onStart()
        {
            // The opposite tween is stopped first so a fade-out still running from an earlier
            // release does not fight the new fade-in, and the same holds the other way round on
            // release.
            fadeOut.Stop();
            fadeIn.Play();
        }

        private void onEnd()
        {
            fadeIn.Stop();
            fadeOut.Play();
        }

        private void onProgress(float progress)
        {
            image.fillAmount = progress;
        }

    }
}
