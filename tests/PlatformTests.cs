using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlatformTests : GameTest
{
    [Fact]
    public void NewSceneMatchesCanvasScalerToWideScreenButLoadingKeepsIt()
    {
        int width = Screen.width, height = Screen.height;
        Screen.width = 2400;
        Screen.height = 1080;
        try
        {
            GameHost.Start();
            Action loading = Engine.SceneBuilders["loading"];
            Engine.SceneBuilders["loading"] = () => { loading(); new GameObject("Canvas").AddComponent<CanvasScaler>(); };
            Engine.SceneBuilders["level_test"] = () => new GameObject("Canvas").AddComponent<CanvasScaler>();
            Engine.Step();
            Assert.Equal("loading", SceneManager.GetActiveScene().name);
            Assert.Equal(0f, Find<CanvasScaler>("Canvas").matchWidthOrHeight);

            SceneManager.LoadScene("level_test");
            Engine.Step();
            Assert.Equal(1f, Find<CanvasScaler>("Canvas").matchWidthOrHeight);
        }
        finally
        {
            Screen.width = width;
            Screen.height = height;
            Engine.SceneBuilders.Remove("level_test");
        }
    }

    [Fact]
    public void DeviceChangeReportsOrientationOnlyOnTheFirstFrame()
    {
        GameHost.Start();
        var reported = new List<DeviceOrientation>();
        Type deviceChange = typeof(Startup).Assembly.GetType("Assets.Scripts.Utils.DeviceChange");
        deviceChange.GetEvent("OnOrientationChange").AddEventHandler(null, new Action<DeviceOrientation>(reported.Add));

        Input.deviceOrientation = DeviceOrientation.Portrait;
        Engine.Step();
        Input.deviceOrientation = DeviceOrientation.LandscapeRight;
        Engine.Step();

        Assert.Equal(new[] { DeviceOrientation.Portrait }, reported);
    }
}
