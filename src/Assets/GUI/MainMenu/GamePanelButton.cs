/*
 * Makes a mode-selection button report itself to MenuControl when clicked, exposing its GameSetup,
 * title text and sprite for the chosen mode. Start finds any reference left unset in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    [RequireComponent(typeof(Button))]
    public class GamePanelButton : MonoBehaviour
    {
        [SerializeField]
        private MenuControl menuControl;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text gameModeTitleLabel;
        [SerializeField]
        private Image gameModeImage;
        [SerializeField]
        private GameSetup gameSetup;

        public GameSetup GameSetup { get { return gameSetup; } }
        /// <summary>
        /// Both getters handle an unassigned or destroyed reference, giving an empty title or a
        /// null sprite.
        /// </summary>
        public string GameModeTitle { get { return gameModeTitleLabel ? gameModeTitleLabel.text : string.Empty; } }
        public Sprite GameModeSprite { get { return gameModeImage ? gameModeImage.sprite : null; } }

        private void Start()
        {
            if(!menuControl)
            {
                menuControl = FindObjectOfType<MenuControl>();
            }
            if (!button)
            {
                button = GetComponent<Button>();
            }
            if(menuControl && button)
            {
                // If no MenuControl is found in the scene, no click handler is added and the
                // button does nothing.
                button.onClick.AddListener(() => { menuControl.SelectGameType(this); });
            }
        }

        private void OnDestroy()
        {
            // Removes every listener on the button, including any added elsewhere.
            button.onClick.RemoveAllListeners();
        }
    }
}
