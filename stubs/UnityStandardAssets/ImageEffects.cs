// Stand-in for the standard assets' image effects (UnityStandardAssets.ImageEffects): the base of an effect
// holds its shader and builds its material from it.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        private Material _material;

        protected Material material
        {
            get
            {
                if (_material == null) _material = new Material(shader);
                return _material;
            }
        }
    }
}
