using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Gamma Correction")]

public class GammaCorrectionEffect : ImageEffectBase
{
    public float gamma;

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The shader receives the reciprocal, so gamma 2.2 sends about 0.4545, and gamma 0 sends
        // infinity.
        material.SetFloat("_Gamma", 1.0f / gamma);
        Graphics.Blit(source, destination, material);

    }
}
