/*
 * Exposes the option sliders and the version label for another component to read and set, and
 * hides the vSync object on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    public class OptionsPanel : MonoBehaviour
    {
        [SerializeField]
        private Slider _RotationSensitive;
        [SerializeField]
        private Slider _musicVolume;
        [SerializeField]
        private Slider _sfxVlume;
        [SerializeField]
        private Text _versionLabel;
        [SerializeField]
        private GameObject vSync;

        /// <summary>
        /// Because this runs on Awake, the vSync object is hidden before the panel's first frame
        /// even if it is active in the scene.
        /// </summary>
        public void Awake()
        {
            vSync.SetActive(false);
        }

        public Slider RotationSensitive { get { return _RotationSensitive; } }
        public Slider MusicVolume { get { return _musicVolume; } }
        public Slider SfxVolume { get { return _sfxVlume; } }
        public Text VersionLabel { get { return _versionLabel; } }
    }
}
