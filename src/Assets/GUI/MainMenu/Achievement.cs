/*
 * Fills one achievement list entry with its name, description and an icon from a sprite atlas,
 * then reparents it. On destroy it clears its sprite and atlas references.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    public class Achievement : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Text _description;
        [SerializeField]
        private SpriteAtlas _achievementAtlas;
        [SerializeField]
        private RectTransform _rectTranform;

        public RectTransform RectTransform { get { return _rectTranform; } }

        /// <summary>
        /// Returns itself so a caller can chain it after instantiating. The icon defaults to the
        /// "achiev_blocked" atlas sprite. Passing false to SetParent keeps the entry's local layout
        /// under the new parent.
        /// </summary>
        public Achievement Set(string name,string description,Transform parent,string icon = "achiev_blocked")
        {
            _name.text = name;
            _description.text = description;
            _icon.sprite = _achievementAtlas.GetSprite(icon);
            transform.SetParent(parent,false);
            gameObject.name = name;
            return this;
        }

        private void OnDestroy()
        {
            _icon.sprite = null;
            _achievementAtlas = null;
        }
    }
}
