/*
 * Starts the app on launch by checking Android expansion (OBB) files and then moving on to the
 * intro or the main menu. Start writes its diagnostic lines into an on-screen text. If either the
 * main or the patch OBB path is missing, it requests a fetch before loading. Every path that runs
 * without an exception ends in Load. If an exception occurs, it is reported and its message
 * replaces the text, and nothing is loaded.
 */
using Assets.Scripts.Utils;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Startup : MonoBehaviour
{
    private bool _initialized;
    private string _infoMsg = string.Empty;
    private bool _startup = true;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private string _introSceneName = string.Empty;

    void Start()
    {
        try
        {
            if (!GooglePlayDownloader.RunningOnAndroid())
            {
                _errorText.text += "Use GooglePlayDownloader only on Android device!\n";
                Load();
                return;
            }

            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            if (string.IsNullOrEmpty(expPath))
            {
                _errorText.text += "External storage is not available!\n";
                Load();
                return;
            }

            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            // Cuts off the expansion directory prefix so that only the file part after "..." is
            // shown.
            _errorText.text += "Main = ..." + ((mainPath == null) ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)) + '\n';

            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
            _errorText.text += "Patch = ..." + ((patchPath == null) ? " NOT AVAILABLE" : patchPath.Substring(expPath.Length)) + '\n';

            // An empty or null path for either file triggers the fetch; loading continues right
            // after the request in both branches.
            if (string.IsNullOrEmpty(mainPath) || string.IsNullOrEmpty(patchPath))
            {
                GooglePlayDownloader.FetchOBB();
                Load();
            }
            else
            {
                Load();
            }
        }
        catch(Exception e)
        {
            ErrorReporter.I.SendReport(e.Message, e.StackTrace);
            _errorText.text = e.Message;
        }
    }

    void Load()
    {
        // Prevents the screen from dimming during startup and loading.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The intro is skipped when the setting asks for it or when no intro scene is configured;
        // the game then goes through the loading scene to "main_menu".
        if (Settings.Data.SkipIntro || string.IsNullOrEmpty(_introSceneName))
        {
            _startup = false;

            Loading.Loader.NextLevelName = "main_menu";
            Loading.Loader.GoToLoading();
        }
        else
        {
            SceneManager.LoadScene(_introSceneName);
        }
    }
}
