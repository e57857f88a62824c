using UnityEngine;

/// <summary>
/// The screen's aspect ratio, for the layouts that differ on 4:3 screens.
/// </summary>
public class ResolutionHandler : MonoBehaviour
{
    public struct AspectRatioInfo
    {
        public float AspectRatio;
    }

    public AspectRatioInfo SelectedAspectRatio
    {
        get { return new AspectRatioInfo { AspectRatio = (float)Screen.width / Screen.height }; }
    }

    /// <summary>
    /// The mouse position on the screen, in the GUI's reference resolution.
    /// </summary>
    public Vector2 AdjustedMousePosition
    {
        get { return Input.mousePosition; }
    }

    public static bool Is43(float aspectRatio)
    {
        return Mathf.Abs(aspectRatio - 4f / 3f) < 0.05f;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
