using Loading;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge
{
    /// <summary>
    /// on Awake checks Data, if it is null - ads PlayerInventory global data.
    /// Shows a sprite from the atlas by its name and sets its opacity
    /// </summary>
    public class InventoryItem : MonoBehaviour
    {
        [SerializeField]
        Image _image;
        [SerializeField]
        SpriteAtlas _spriteAtlas;
        [SerializeField]
        public dfTweenEventBinding _swapEventsBinding;
        [SerializeField]
        public dfDataObjectProxy _dataObjectProxy;


        void Awake()
        {
            if (_dataObjectProxy.Data == null)
                _dataObjectProxy.Data = FindObjectOfType<PlayerInventory>();
        }

        public string ImageName
        {
            get { return _image.sprite.name; }
            set
            {
                // Null or empty names are ignored, as are names missing from the atlas. In those
                // cases the previous sprite stays.
                if(!string.IsNullOrEmpty(value))
                {
                    var sprite = _spriteAtlas.GetSprite(value);
                    if (sprite)
                        _image.sprite = sprite;
                }
                
            }
        }

        public float Opacity
        {
            get { return _image.color.a; }
            // Setting opacity also resets RGB to white, so any tint on the image is lost.
            set { _image.color = new Color(1f, 1f, 1f, value); }
        }
    }
}
