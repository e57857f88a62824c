/*
 * Maps the easy, normal and hard buttons to MenuControl.SetGameDifficulty and exposes each
 * button's label for outside text changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    internal class DifficultyButtons : MonoBehaviour, ISetablePanel
    {
        [SerializeField]
        private Button easyButton;
        [SerializeField]
        private Button normalButton;
        [SerializeField]
        private Button hardButton;
        [SerializeField]
        private Text easyButtonText;
        [SerializeField]
        private Text normalButtonText;
        [SerializeField]
        private Text hardButtonText;

        public Text EasyButtonText { get { return easyButtonText; } }
        public Text NormalButtonText { get { return normalButtonText; } }
        public Text HardButtonText { get { return hardButtonText; } }

        /// <summary>
        /// Listeners are only added, never cleared, so each call to Set adds one more handler per
        /// button; call it once per panel.
        /// </summary>
        public void Set(MenuControl menuControl)
        {
            easyButton.onClick.AddListener(() => { menuControl.SetGameDifficulty(EGameDifficulty.EASY); });
            normalButton.onClick.AddListener(() => { menuControl.SetGameDifficulty(EGameDifficulty.NORMAL); });
            hardButton.onClick.AddListener(() => { menuControl.SetGameDifficulty(EGameDifficulty.HARD); });
        }
    }
}
