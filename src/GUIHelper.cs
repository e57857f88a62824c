using Assets.Scripts.GUI;
using Loading;
using System;
using System.Collections;
using UnityEngine;

public static class GUIHelper
{
    /// <summary>
    /// Opens (show) or closes the scene's circle fader over duration seconds after delay. At the end
    /// fadeEndCallback gets onFadeEnd, then onEnd runs. CircleFader.IsActive is set while it runs.
    /// </summary>
    public static IEnumerator DoCircleFade(bool show, float duration, float delay, bool ignoreTimeScale = false, bool onFadeEnd = false,
        Action<bool> fadeEndCallback = null, bool keepFaderActive = false, Action onEnd = null)
    {
        CircleFader fader = Loader.CircleFader;
        if (fader)
        {
            CircleFader.IsActive = true;
            fader.SetCircleFaderActive(true);
            for (float t = -delay; t < duration; t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                float radius = Mathf.Clamp01(t / duration);
                fader.SetRadius(show ? radius : 1f - radius);
                yield return null;
            }
            fader.SetRadius(show ? 1f : 0f);
            if (show && !keepFaderActive)
                fader.SetCircleFaderActive(false);
            CircleFader.IsActive = false;
        }
        if (fadeEndCallback != null)
            fadeEndCallback(onFadeEnd);
        if (onEnd != null)
            onEnd();
    }
}
