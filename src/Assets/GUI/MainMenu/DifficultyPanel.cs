/*
 * Groups the game-mode detail screen: title, image, description, difficulty buttons, three data
 * panels and a start button. Set wires the difficulty buttons and the start button to MenuControl.
 * LanguageCustomize caps the description's auto-size font per language.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    internal class DifficultyPanel : MonoBehaviour,ISetablePanel,ILanguageCustomizabe
    {
        [SerializeField]
        private Text _gameModeTitleLabel;
        [SerializeField]
        private Image _gameModeImg;
        [SerializeField]
        private DifficultyButtons _difficultyButtons;
        [SerializeField]
        private Text _gameModeDescriptionLabel;
        /// <summary>
        /// One DifficultyDataPanel per mode, exposed read-only so the caller picks which one to
        /// fill.
        /// </summary>
        [SerializeField]
        private DifficultyDataPanel _difficultyDataPanelFull;
        [SerializeField]
        private DifficultyDataPanel _difficultyDataPanelScavenge;
        [SerializeField]
        private DifficultyDataPanel _difficultyDataPanelSurvival;
        [SerializeField]
        private Button _startButton;

        public Text GameModeTitleLabel { get { return _gameModeTitleLabel; } }
        public Image GameModeImg { get { return _gameModeImg; } }
        public DifficultyButtons DifficultyButtons { get { return _difficultyButtons; } }
        public Text GameModeDescriptionLabel { get { return _gameModeDescriptionLabel; } }
        public DifficultyDataPanel DifficultyDataPanelFull { get { return _difficultyDataPanelFull; } }
        public DifficultyDataPanel DifficultyDataPanelScavenge { get { return _difficultyDataPanelScavenge; } }
        public DifficultyDataPanel DifficultyDataPanelSurvival { get { return _difficultyDataPanelSurvival; } }

        /// <summary>
        /// Every code reaches a case, so switching from "RU" back to another language restores 35
        /// rather than keeping 40. resizeTextMaxSize only takes effect when best fit is on for the
        /// Text.
        /// </summary>
        public void LanguageCustomize(string languageCode)
        {
            switch (languageCode)
            {
                case "RU":
                    _gameModeDescriptionLabel.resizeTextMaxSize = 40;
                    break;
                case "JA":
                    _gameModeDescriptionLabel.resizeTextMaxSize = 37;
                    break;
                default:
                    _gameModeDescriptionLabel.resizeTextMaxSize = 35;
                    break;
            }
        }

        public void Set(MenuControl menuControl)
        {
            // Goes through the property, so the serialized DifficultyButtons must be assigned;
            // like it, this adds listeners without removing earlier ones.
            DifficultyButtons.Set(menuControl);
            _startButton.onClick.AddListener(() => { menuControl.StartGame(); });
        }
    }
}
