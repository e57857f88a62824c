/*
 * On Awake, sets the sprite's height from its width divided by the UI camera aspect, e.g. width
 * 1600 at aspect 16/9 gives 900; if either reference is missing it logs both instead.
 */
using UnityEngine;

namespace Assets.Scripts.GUI.Scavenge
{
    [RequireComponent(typeof(dfSprite))]
    class AlertResize : MonoBehaviour
    {
        [SerializeField]
        dfSprite Sprite;

        [SerializeField]
        Camera UICamera;

        void Awake()
        {
            if (Sprite && UICamera)
                Sprite.Height = Sprite.Width/UICamera.aspect;
            else
            {
                Debug.Log(string.Format("Sprite: [{0}]  Camera: [{1}]", Sprite, UICamera));
            }
        }
    }
}
