/*
 * Sends error reports to a configured URL. The threaded log callback queues errors and exceptions
 * logged on any thread. Update drains that queue on the main thread and starts one coroutine per
 * entry, which posts the message, stack trace, device and graphics details, scene and loader
 * names, and a hash signature. Loader events are kept meanwhile in a capped list that goes into
 * the next report and is then cleared.
 */
using Loading;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Utils
{
    internal class ErrorReporter : MonoBehaviour
    {
        private static ErrorReporter instance;

        [SerializeField]
        private string url;

        private List<LoadingReport> loadingReports = new List<LoadingReport>();

        /// <summary>
        /// Cap on buffered loading events. At the cap, the oldest event is dropped before a new one
        /// is added.
        /// </summary>
        [SerializeField]
        private int loadingRaportCount = 20;

        /// <summary>
        /// Prefixed to the condition and stack trace when the Signature field is hashed.
        /// </summary>
        [SerializeField]
        private string secretKey = "YOUR_SECRET_KEY";

        /// <summary>
        /// Logged errors wait here for Update: they may come from any thread, and a report is sent
        /// from the main thread.
        /// </summary>
        private ConcurrentQueue<string[]> loggedErrors = new ConcurrentQueue<string[]>();

        public static ErrorReporter I { get { return instance; } }

        /// <summary>
        /// Starts a coroutine, so it must run on the main thread. Messages logged on background
        /// threads reach it only through the queue that Update drains.
        /// </summary>
        public void SendReport(string condition, string stackTrace)
        {
            StartCoroutine(ESendReport(condition, stackTrace));
        }

        #region Life cycle
        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // The threaded callback receives messages from every thread, which is why it only
            // enqueues and never sends.
            Application.logMessageReceivedThreaded += Application_logMessageReceivedThreaded;
        }

        private void Start()
        {
            Loader.OnLoadDone += Loader_OnLoadDone;
            Loader.OnLoadReady += Loader_OnLoadReady;
        }

        private void Update()
        {
            string[] error;
            while (loggedErrors.TryDequeue(out error))
                SendReport(error[0], error[1]);
        }

        private void Loader_OnLoadReady(string levelName, float progress, bool complete)
        {
            AddLoadingReport("OnLoadReady", levelName, progress, complete);
        }

        private void Loader_OnLoadDone(string levelName, float progress, bool complete)
        {
            AddLoadingReport("OnLoadDone", levelName, progress, complete);
        }
        #endregion

        #region Funtions

        private void AddLoadingReport(string state, string levelName, float progress, bool complete)
        {
            // With the default cap of 20, the 21st event removes the first, so the list holds the
            // latest 20.
            if (loadingReports.Count >= loadingRaportCount)
            {
                loadingReports.RemoveAt(0);
            }
            loadingReports.Add(new LoadingReport(state, levelName, progress, complete));
        }

        private string GetLoadingReport()
        {
            // Writes a START header, then one line per buffered event, then clears the buffer, so
            // each report carries only the events since the previous report.
            string s = "START \n";
            foreach (LoadingReport item in loadingReports)
            {
                s += string.Format("{0}\n", item.ToString());
            }
            loadingReports.Clear();
            return s;
        }

        private void Application_logMessageReceivedThreaded(string condition, string stackTrace, LogType type)
        {
            // Only Error and Exception messages are reported; Log, Warning and Assert entries are
            // ignored.
            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:
                    loggedErrors.Enqueue(new[] { condition, stackTrace });
                    break;
            }
        }        

        private IEnumerator ESendReport(string condition, string stackTrace)
        {
            // Empty values are replaced before the form and signature are built, so the signature
            // covers the replacement text.
            if (string.IsNullOrEmpty(condition))
                condition = "NONE condition";
            if (string.IsNullOrEmpty(stackTrace))
                stackTrace = "NONE stackTrace";
            WWWForm form = new WWWForm();
            form.AddField("StackTrace", stackTrace);
            form.AddField("Condition", condition);
            form.AddField("Date", DateTime.Now.ToString());
            form.AddField("OperatingSystem", SystemInfo.operatingSystem);
            form.AddField("DeviceModel", SystemInfo.deviceModel);
            form.AddField("DeviceName", SystemInfo.deviceName);
            form.AddField("SystemMemorySize", SystemInfo.systemMemorySize);
            form.AddField("GraphicsMemorySize", SystemInfo.graphicsMemorySize);
            form.AddField("GraphicsMultiThreaded", SystemInfo.graphicsMultiThreaded.ToString());
            form.AddField("GraphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
            form.AddField("GraphicsDeviceName", SystemInfo.graphicsDeviceName);
            form.AddField("GraphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
            form.AddField("GraphicsDeviceType", SystemInfo.graphicsDeviceType.ToString());
            form.AddField("MaxTextureSize", SystemInfo.maxTextureSize);
            form.AddField("GraphicsShaderLevel", SystemInfo.graphicsShaderLevel);
            form.AddField("ActiveScene", SceneManager.GetActiveScene().name);
            form.AddField("TargetScene", Loader.NextLevelName);
            form.AddField("LoadingScene", Loader.LoadingLevelName);
            form.AddField("LoadingRaport", GetLoadingReport());
            form.AddField("Signature", GenerateSignature(secretKey, condition, stackTrace));
            form.AddField("Version", Settings.Version);
            // Passing a form makes WWW send a POST. The coroutine resumes when the request
            // finishes and then logs the response text.
            WWW www = new WWW(url, form);
            yield return www;
            Debug.Log("SendRaport:" + www.text);
        }

        private string GenerateSignature(string secretKey, string condition, string stackTrace)
        {
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(secretKey + condition + stackTrace));
            // BitConverter yields uppercase byte pairs joined by hyphens. Lowering them and
            // removing the hyphens gives a 32-character hex string for the 16-byte hash.
            return BitConverter.ToString(hash).ToLower().Replace("-", string.Empty);
        }
        #endregion


        /// <summary>
        /// One loader event, which ToString renders as state, level name, progress and completion,
        /// for example OnLoadDone: Menu 1 True.
        /// </summary>
        private class LoadingReport
        {
            private string state;
            private string levelName;
            private float progress;
            private bool complete;

            public LoadingReport(string state, string levelName, float progress, bool complete)
            {
                this.state = state;
                this.levelName = levelName;
                this.progress = progress;
                this.complete = complete;
            }

            public override string ToString()
            {
                return $"{state}: {levelName} {progress} {complete}";
            }
        }
    }
}
