using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    /// <summary>
    /// Holds the credits text and its shadow copy, which need the same string.
    /// </summary>
    public class CreditsPanel : MonoBehaviour
    {
        [SerializeField]
        private Text _creditsText;
        [SerializeField]
        private Text _creditsTextShadow;

        public Text CreaditsText { get { return _creditsText; } }
        public Text CreaditsTextShadow { get { return _creditsTextShadow; } }
    }
}
