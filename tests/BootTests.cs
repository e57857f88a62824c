/*
 * Boot tests drive the game through GameHost, stepping the engine one frame at a time. One test
 * follows the startup error message and the loading scene, with its single loading screen, into
 * the main menu. The other makes startup fail and checks that the error, and a later logged error,
 * are posted as a signed form to the URL in the error-report setting, which a local HttpListener
 * receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void StartGoesThroughLoadingToMainMenu()
    {
        GameHost.Start();
        Text errorText = Find<Text>("ErrorText");
        // The first step runs the startup scene; away from Android its ErrorText must carry the
        // downloader's notice, yet the boot still goes on to the loading scene.
        Engine.Step();
        Assert.Contains("Use GooglePlayDownloader only on Android device!", errorText.text);

        Engine.Step();
        Assert.Equal("loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Engine.Step();
        // Exactly one of LoadingScreen1 to LoadingScreen3 may be active; GameObject.Find gives
        // null for the inactive ones, which the Where drops.
        var shown = Enumerable.Range(1, 3).Select(i => GameObject.Find("LoadingScreen" + i)).Where(go => go != null).ToList();
        Assert.Single(shown);
        Assert.True(shown[0].GetComponentInChildren<Image>().enabled);
        Assert.NotEqual(Color.white, Find<Image>("Background").color);
        Assert.True(CircleFader.IsActive);

        Assert.StartsWith("scene: main_menu", Host("wait 2", "screen"));
    }

    [Fact]
    public async Task ExceptionInStartIsReportedToTheSetting()
    {
        int port;
        // Binding to port 0 lets the system pick a free port, and the probe is closed before the
        // HttpListener takes that port.
        using (var probe = new TcpListener(IPAddress.Loopback, 0)) { probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; }
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Environment.SetEnvironmentVariable(Scenes.ErrorReportUrlSetting, "http://127.0.0.1:" + port + "/report");
        try
        {
            GameHost.Start();
            // After the startup scene's load, so that Startup.Start is the first to miss the settings.
            Settings.Data = null;
            Text errorText = Find<Text>("ErrorText");
            Task<HttpListenerContext> received = listener.GetContextAsync();
            Engine.Step();
            Dictionary<string, string> report = await Receive(received);

            Assert.Equal(new NullReferenceException().Message, errorText.text);
            Assert.Equal(errorText.text, report["Condition"]);
            Assert.Contains("Startup", report["StackTrace"]);
            Assert.Equal("startup", report["ActiveScene"]);
            // The signature is the lower-case hex MD5 of a fixed key followed by the condition and
            // then the stack trace, as Signature computes it.
            Assert.Equal(Signature("YOUR_SECRET_KEY" + report["Condition"] + report["StackTrace"]), report["Signature"]);

            received = listener.GetContextAsync();
            // The error is logged from a pool thread, and its report only has to arrive after the
            // next engine step.
            await Task.Run(() => Debug.LogError("a logged error"));
            Engine.Step();
            report = await Receive(received);
            Assert.Equal("a logged error", report["Condition"]);
        }
        finally
        {
            // Cleared even when an assert fails, so later tests do not post reports to this closed
            // listener.
            Environment.SetEnvironmentVariable(Scenes.ErrorReportUrlSetting, null);
        }
    }

    private static async Task<Dictionary<string, string>> Receive(Task<HttpListenerContext> received)
    {
        // WaitAsync throws TimeoutException after ten seconds, failing the test instead of hanging
        // it.
        HttpListenerContext context = await received.WaitAsync(TimeSpan.FromSeconds(10));
        string body = await new System.IO.StreamReader(context.Request.InputStream).ReadToEndAsync();
        context.Response.Close();
        Assert.Equal("POST", context.Request.HttpMethod);
        // The body is a URL-encoded form, for example
        // "Condition=a+logged+error&ActiveScene=startup" gives Condition "a logged error" and
        // ActiveScene "startup"; only the text between a pair's first and second '=' becomes its
        // value.
        return body.Split('&').Select(p => p.Split('=')).ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
    }

    private static string Signature(string text)
    {
        // The 16 MD5 bytes of the UTF-8 text become 32 lower-case hex characters.
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
