using System.Collections;
using UnityEngine;

public static class GlobalTools
{
    /// <summary>
    /// The controller of the scene, such as SurvivalControl or GameFlow.
    /// </summary>
    public static T GetController<T>() where T : MonoBehaviour
    {
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// The shelter of the scavenge level, where the player drops what they carry.
    /// </summary>
    public static ShelterInventory GetShelterInventory()
    {
        return Object.FindObjectOfType<ShelterInventory>();
    }

    public static PlayerInteraction GetPlayerInteraction()
    {
        return Object.FindObjectOfType<PlayerInteraction>();
    }

    /// <summary>
    /// Plays a sound picked from a group; null when there is none.
    /// </summary>
    public static AudioSource PlaySound(AudioEntry entry, bool loop = false)
    {
        return entry != null ? PlaySound(entry.Name, loop) : null;
    }

    /// <summary>
    /// Plays the named sound effect: 2D with spatialBlend 0, 3D with 1, within the distances, at the
    /// parent's position when one is given.
    /// </summary>
    public static AudioSource PlaySound(string name, bool loop = false, float spatialBlend = 0f, float minDistance = 1f, float maxDistance = 500f, Transform parent = null)
    {
        AudioSource source = SoundManager.Instance.PlaySFX(name, loop);
        source.spatialBlend = spatialBlend;
        if (parent != null)
            source.transform.SetParent(parent, false);
        return source;
    }

    /// <summary>
    /// Fades the sound out over fadeTime seconds (of game time, or real time with ignoreTimeScale),
    /// then stops it.
    /// </summary>
    public static void StopSound(AudioSource source, bool ignoreTimeScale, float fadeTime)
    {
        SoundManager.Instance.StartCoroutine(FadeOut(source, ignoreTimeScale, fadeTime));
    }

    private static IEnumerator FadeOut(AudioSource source, bool ignoreTimeScale, float fadeTime)
    {
        float volume = source.volume;
        for (float t = 0f; t < fadeTime && source; t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
        {
            source.volume = volume * (1f - t / fadeTime);
            yield return null;
        }
        SoundManager.Instance.StopSFXObject(source);
    }
}
