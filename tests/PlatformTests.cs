/*
 * Checks how the game fits the screen and the device. With a 2400×1080 screen, a newly loaded
 * scene matches its CanvasScaler to height (1), while the loading scene keeps width (0). The
 * device orientation shifts the scavenge watch and the tutorial panel by 50 units.
 */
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
        // The screen size is saved here and put back in finally, so a failing assertion cannot
        // leave 2400×1080 set for other tests.
        int width = Screen.width, height = Screen.height;
        Screen.width = 2400;
        Screen.height = 1080;
        try
        {
            GameHost.Start();
            Engine.Step();
            Assert.Equal("loading", SceneManager.GetActiveScene().name);
            Assert.Equal(0f, Find<CanvasScaler>("Canvas").matchWidthOrHeight);

            SceneManager.LoadScene("main_menu");
            Engine.Step();
            Assert.Equal(1f, Find<CanvasScaler>("Canvas").matchWidthOrHeight);
        }
        finally
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    [Fact]
    public void TheDevicesOrientationReachesTheWatchAndTheTutorialPanel()
    {
        GameHost.Start();
        Host("wait 3");
        GameSessionData data = GameSessionData.Instance;
        data.Setup = GameSetup.LoadGameSetup(EGameType.SCAVENGE)[0];
        data.SetScavengeData(10, 60);
        // With LandscapeRight, the watch's show animation ends 50 units left of its default
        // position; after LandscapeLeft and a 0.1 s wait, it ends at the default again.
        Input.deviceOrientation = DeviceOrientation.LandscapeRight;
        SceneManager.LoadScene("level_scavenge_house");
        Host("wait 0.1");
        var watch = UnityEngine.Object.FindObjectOfType<Watch>();
        // SceneKit.Get reads the named field off the watch.
        var show = (dfTweenVector2)SceneKit.Get(watch, "_watchShowAnim");
        Assert.Equal((Vector2)SceneKit.Get(watch, "defaultPosition") - new Vector2(50, 0), show.EndValue);
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Host("wait 0.1");
        Assert.Equal(SceneKit.Get(watch, "defaultPosition"), show.EndValue);

        data.Setup = GameSetup.LoadGameSetup(EGameType.TUTORIAL)[0];
        data.CustomEventsPath = "Events/Tutorial";
        // Under LandscapeLeft the tutorial panel is anchored 50 units along x.
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        SceneManager.LoadScene("level_tutorial");
        Host("wait 0.1");
        var tutorial = (RectTransform)GameObject.Find("TutorialGUI").transform;
        Assert.Equal(new Vector2(50, 0), tutorial.anchoredPosition);
    }
}
