/*
 * Exposes an inspector-assigned Image read-only; an Image component must sit on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GUI
{
    [RequireComponent(typeof(Image))]
    public class Obscurer : MonoBehaviour
    {
        [SerializeField]
        Image _image;

        public Image Image
        {
            get { return _image; }
        }
    }
}
