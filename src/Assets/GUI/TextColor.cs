/*
 * Copies the button's tint colors onto a separate Text, using the pressed color on pointer down
 * and the normal color on pointer up or exit. Each handler does nothing while the button is not
 * interactable, so the text then keeps its last color.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.GUI
{
    [RequireComponent(typeof(Button))] // This component must be only one on the object!
    class TextColor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        private Text _text;

        [SerializeField]
        private Button _button;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_button.IsInteractable())
                _text.color = _button.colors.pressedColor;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_button.IsInteractable())
                _text.color = _button.colors.normalColor;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_button.IsInteractable())
                _text.color = _button.colors.normalColor;
        }
    }
}
