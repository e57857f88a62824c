/*
 * Exposes the credits text and its shadow text as read-only properties over serialized references.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    public class CreditsPanel : MonoBehaviour
    {
        [SerializeField]
        private Text _creditsText;
        [SerializeField]
        private Text _creditsTextShadow;

        public Text CreditsText { get { return _creditsText; } }
        public Text CreditsTextShadow { get { return _creditsTextShadow; } }
    }
}
