/*
 * Shows or hides its whole game object on request; the serialized image and text are only stored
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI
{
    [RequireComponent(typeof (Image))]
    public class LoadingIcon : MonoBehaviour
    {
        [SerializeField]
        Image _image;
        [SerializeField]
        Text _text;

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
