// Stand-in for the third-person camera package: its input and config components only hold the values
// that the game sets; the camera itself is not rebuilt. MobileControls shows and hides the on-screen
// controls.
using System.Collections.Generic;
using UnityEngine;

namespace RG_GameCamera.Input
{
    public class InputManager : MonoBehaviour
    {
    }

    public class ThirdPersonInput : MonoBehaviour
    {
        public bool Paused;
        public bool FreeRotation;
        public bool Gamepad;
        public float GamepadInputMultiplier = 1f;
        public float MouseInputMultiplier = 1f;
        public float KeyboardInputMultiplier = 1f;
        public float GlobalInputMultiplier = 1f;
    }
}

namespace RG_GameCamera.Input.Mobile
{
    public class MobileControls : MonoBehaviour
    {
        public bool GUIShown { get; private set; } = true;
        /// <summary>
        /// Only flips the flag: no on-screen control is drawn or hidden in this stub.
        /// </summary>
        public void ShowGUI() { GUIShown = true; }
        public void HideGUI() { GUIShown = false; }
    }
}

namespace RG_GameCamera.Config
{
    public class Config : MonoBehaviour
    {
        public class Param
        {
        }

        public class RangeParam : Param
        {
            public float value;
        }

        public class BoolParam : Param
        {
            public bool value;
        }

        public Dictionary<string, Dictionary<string, Param>> Params = new Dictionary<string, Dictionary<string, Param>>
        {
            { "Default", new Dictionary<string, Param> { { "RotationSpeedX", new RangeParam { value = 1f } } } },
        };

        /// <summary>
        /// Always gives Default in this stub, whereas the package's config reports whichever camera
        /// mode is active.
        /// </summary>
        public string GetCurrentMode() { return "Default"; }

        public void SetBool(string mode, string key, bool value)
        {
            if (!Params.TryGetValue(mode, out Dictionary<string, Param> set))
                Params[mode] = set = new Dictionary<string, Param>();
            set[key] = new BoolParam { value = value };
        }
    }

    public class ThirdPersonConfig : Config
    {
    }
}
