/*
 * On start, shows one randomly chosen loading screen, tints the background with its colour,
 * rotates the background endlessly and fades in. When the loader reports completion, it raises
 * OnEnd, unsubscribes and fades out.
 */
using Loading;
using System.Collections;
using UnityEngine;

public class LoadingSetup : MonoBehaviour
{		
    [SerializeField]
    SLoadingScreen[] _loadingScreens;
    [SerializeField]
    UnityEngine.UI.Image _backgroundImage;
    

    public delegate void Activator();
    public event Activator OnEnd; 
    void Start()
    {
        Loader.OnLoadDone += End;
        SetupLoadingContent();
        StartCoroutine(GUIHelper.DoCircleFade(true,0.45f,0f));
    } 
    
    void OnDestroy()
    {
        StopAllCoroutines();
    }
    
    void End(string levelName, float progress, bool complete)
    {
        if (OnEnd != null)
            OnEnd();
        Loader.OnLoadDone -= End;
        StartCoroutine(GUIHelper.DoCircleFade(false,0.35f,0f));
    }
    
    
	void SetupLoadingContent()
	{
        if (_loadingScreens != null && _loadingScreens.Length > 0)
        {
            // Random.Range with int arguments excludes the maximum, so the index is always within
            // the array.
            SLoadingScreen loadingScreen = _loadingScreens[Random.Range(0, _loadingScreens.Length)];
            loadingScreen.SetActive(true);
            if (_backgroundImage)
            {
                _backgroundImage.color = loadingScreen.BackColor;
                StartCoroutine(RotateBackground());
            }
        }
    }

    public IEnumerator RotateBackground()
    {
        // This runs until the object is destroyed. A 0.01-second wait is shorter than most frames,
        // so the speed depends on the frame rate, e.g. about 30 degrees per second at 60 frames
        // per second.
        while (true)
        {
            _backgroundImage.rectTransform.Rotate(0f, 0f, 0.5f);
            yield return new WaitForSeconds(0.01f);
        }
    }
}
