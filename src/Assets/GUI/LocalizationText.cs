/*
 * Replaces a UI Text's content at start with a localized string, using the text's own lowercased
 * content as the lookup key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI
{
    [RequireComponent(typeof(Text))]
    internal class LocalizationText : MonoBehaviour
    {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private bool use_localization = true;

        private string _textID = string.Empty;

        private void Start()
        {

            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            if (use_localization && _text != null)
            {
                if (string.IsNullOrEmpty(_textID))
                {
                    // The key is only set here, so it is always the authored text lowercased; for
                    // example "New Game" becomes the key "new game".
                    _textID = _text.text.ToLower();
                }
                _text.text = Settings.Data.LocalizationManager.GetValue(_textID);
            }
        }
    }
}
