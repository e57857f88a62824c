/*
 * Wires the main menu's continue button to MenuControl. Set stores the control, subscribes to its
 * load-availability callback and syncs the button's interactable state. OnDestroy unsubscribes.
 * Japanese shifts both buttons 90 units right.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Assets.GUI.MainMenu
{
    internal class ButtonPanel : MonoBehaviour,ISetablePanel,ILanguageCustomizabe
    {

        [SerializeField]
        private Button continueButton;
        [SerializeField]
        private Button newGameButton;

        private MenuControl menuControl;

        public void Set(MenuControl menuControl)
        {
            this.menuControl = menuControl;
            // Subscribing lets later load-state changes toggle the button; OnDestroy removes this
            // handler so the control stops referring to a destroyed panel.
            menuControl.AddOnCanBeLoaded(onCanBeLoaded);
            continueButton.interactable = menuControl.ContinueEnabled;
            continueButton.onClick.AddListener(() => { menuControl.ContinueGame(); });
        }

        private void OnDestroy()
        {
            // Unity's bool check is false for both a missing and a destroyed MenuControl.
            if (menuControl)
            {
                menuControl.RemoveOnCanBeLoaded(onCanBeLoaded);
            }
        }

        private void onCanBeLoaded(bool canBeLoaded)
        {
            continueButton.interactable = canBeLoaded;
        }

        public void LanguageCustomize(string currentLanguage)
        {
            switch (currentLanguage)
            {
                case "JA":
                    newGameButton.transform.position += new Vector3(90, 0, 0);
                    continueButton.transform.position += new Vector3(90, 0, 0);
                    break;
            }
        }
    }
}
