/*
 * Steps through the Title scene: logo, voice download, start screen, story, calibration, then the
 * Main scene by way of BindVoid. Downloaded marks the voices as present. Setting
 * TitleManager.SkipStart before Load opens on the start screen instead of the logo. ToStartScreen,
 * ToStory and ToCalibration each build on the one before. As the file comparisons show, Server
 * holds version.txt and voice.bundle as served, and Data receives the downloaded copy.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest
{
    void ToStartScreen()
    {
        Downloaded();
        TitleManager.SkipStart = true;
        Load("Title");
        Until(() => !Active("FadeCurtain"));
    }

    void ToStory()
    {
        ToStartScreen();
        Run("click StartButton");
        Until(() => Active("StoryScreen") && !Active("FadeCurtain"));
    }

    void ToCalibration()
    {
        ToStory();
        // Three skips, a second apart, pass the story pages and reach the calibration screen.
        Run("click SkipButton", "wait 1", "click SkipButton", "wait 1", "click SkipButton");
        Until(() => Active("CalibrationScreen"));
    }

    [Fact]
    public void FirstStartShowsTheLogoThenDownloadsTheVoicesThenTheStartScreen()
    {
        Load("Title");
        // Kept so that the slider and percentage can be read after the screens change.
        var loading = Get<TitleManager>("TitleManager").LoadingScreenMag;
        Assert.True(Active("LogoScreen"));
        Assert.False(Active("LoadingScreen"));
        // The logo plays during the first two seconds, and loading and the start screen follow
        // within three more.
        Run("wait 2");
        Assert.Contains("LogoScreen plays logo", Output);
        Until(() => Active("StartScreen"), 3);
        Assert.False(Active("LogoScreen") || Active("LoadingScreen") || Active("ErrorScreen"));
        Assert.Equal(1, loading.ProgressSlider.value);
        Assert.Equal("100%", loading.PercentageText.text);
        // A finished download stores the server's version and a byte-for-byte copy of the bundle.
        Assert.Equal("20261201", GlobalSettings.GetDateVersion());
        Assert.Equal(File.ReadAllBytes(Path.Combine(Server, "voice.bundle")), File.ReadAllBytes(Path.Combine(Data, "voice.bundle")));
    }

    [Fact]
    public void TheSameVersionSkipsTheDownloadAndAChangedOneDownloadsAgain()
    {
        Downloaded();
        // Only the bundle on the server changes and the version stays the same, so nothing is
        // downloaded: progress stays at 0 and the local copy keeps its content.
        File.WriteAllText(Path.Combine(Server, "voice.bundle"), "not downloaded");
        Load("Title");
        Until(() => Active("StartScreen"));
        Assert.Equal(0, Get<TitleManager>("TitleManager").LoadingScreenMag.ProgressSlider.value);
        Assert.NotEqual("not downloaded", File.ReadAllText(Path.Combine(Data, "voice.bundle")));

        // A new version string triggers a download, which stores the new version and the changed
        // bundle.
        File.WriteAllText(Path.Combine(Server, "version.txt"), "20270101");
        Load("Title");
        Until(() => Active("StartScreen"));
        Assert.Equal("20270101", GlobalSettings.GetDateVersion());
        Assert.Equal("not downloaded", File.ReadAllText(Path.Combine(Data, "voice.bundle")));
    }

    [Fact]
    public void AFailedVersionCheckOrDownloadShowsTheErrorScreenUntilARetryWorks()
    {
        string versionUrl = Scenes.Settings.VersionURLReleaseAndroid, bundleUrl = Scenes.Settings.AssetBundleURLReleaseAndroid;
        // A bad version URL leads to the error screen with a UnityException logged. Retrying while
        // the network reports NotReachable keeps the error screen, even with the URL restored.
        Scenes.Settings.VersionURLReleaseAndroid = versionUrl + ".missing";
        Load("Title");
        Until(() => Active("ErrorScreen"));
        Assert.Contains("UnityException", Output);
        Scenes.Settings.VersionURLReleaseAndroid = versionUrl;
        Application.internetReachability = NetworkReachability.NotReachable;
        Run("click RetryButton");
        Assert.True(Active("ErrorScreen"));

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A bad bundle URL fails after the version check. The error screen shows with the slider
        // layout visible, and the stored version stays empty, so a failed download records no
        // version.
        Scenes.Settings.AssetBundleURLReleaseAndroid = bundleUrl + ".missing";
        Run("click RetryButton", "wait 1");
        Assert.True(Active("ErrorScreen"));
        Assert.True(Active("SliderLayout"));
        Assert.Equal("", GlobalSettings.GetDateVersion());

        // With both URLs correct, a retry reaches the start screen and saves the version.
        Scenes.Settings.AssetBundleURLReleaseAndroid = bundleUrl;
        Run("click RetryButton", "wait 1");
        Assert.False(Active("ErrorScreen"));
        Assert.True(Active("StartScreen"));
        Assert.Equal("20261201", GlobalSettings.GetDateVersion());
    }

    [Fact]
    public void TheStartScreenFadesInAndItsButtonFadesOutToTheStory()
    {
        Downloaded();
        TitleManager.SkipStart = true;
        Load("Title");
        var curtain = Get<TitleManager>("TitleManager").FadeImage;
        // Half a second in, the curtain is only partly transparent, so the start screen fades in
        // rather than appearing at once.
        Run("wait 0.5");
        Assert.True(Active("FadeCurtain"));
        Assert.InRange(curtain.color.a, 0.1f, 0.9f);
        Until(() => !Active("FadeCurtain"), 1);
        Assert.Contains("TitleBgm plays", Output);

        // Pressing start disables the button and plays its sound at once. The curtain then fades
        // to the story.
        Run("click StartButton");
        Assert.False(Get<Button>("StartButton").enabled);
        Assert.Contains("StartPushSound plays", Output);
        Run("wait 0.5", "wait 0.5");
        Assert.True(Active("FadeCurtain"));
        Assert.InRange(curtain.color.a, 0.1f, 0.9f);
        Until(() => Active("StoryScreen"), 1);
        Assert.False(Active("StartScreen"));
    }

    [Fact]
    public void TheStoryPlaysItsPagesAndTheSkipButtonTurnsThemToTheCalibration()
    {
        ToStory();
        var story = Get<StoryScreenManager>("StoryScreen");
        // Narrations 12 and 13 play on their own. By 13 the image is story2 and the next image is
        // fully transparent.
        Until(() => Output.Contains("Narration plays 12"), 3);
        Until(() => Output.Contains("Narration plays 13"), 5);
        Assert.Equal("story2", story.StoryImage.sprite.name);
        Assert.Equal(0, story.NextStoryImage.color.a);

        // A skip jumps to narration 14 and story3. After narration 16 the calibration screen comes
        // up with the GUI canvas and normal camera off and the Cardboard camera on.
        Run("click SkipButton");
        Until(() => Output.Contains("Narration plays 14"), 2);
        Assert.Equal("story3", story.StoryImage.sprite.name);
        Until(() => Output.Contains("Narration plays 16"), 5);
        Until(() => Active("CalibrationScreen"), 4);
        Assert.False(Active("GUICanvas") || Active("NormalCamera"));
        Assert.True(Active("CardBoardMain"));
    }

    [Fact]
    public void TheEyeTypeButtonSwitchesTheVRModeForTheCardboard()
    {
        ToStartScreen();
        // The button shows eye_vr while VR mode is on. A click flips it to eye_normal and turns VR
        // mode off, and the Cardboard SDK reflects this once reached.
        Assert.Equal("eye_vr", Get<Button>("EyeTypeButton").image.sprite.name);
        Run("click EyeTypeButton");
        Assert.Equal("eye_normal", Get<Button>("EyeTypeButton").image.sprite.name);
        Assert.False(GlobalSettings.GetVRMode());
        Run("click StartButton");
        Until(() => Active("StoryScreen"));
        Run("wait 1.5", "click SkipButton", "wait 1", "click SkipButton", "wait 1", "click SkipButton");
        Until(() => Active("CardBoardMain"));
        Assert.False(Cardboard.SDK.VRModeEnabled);
    }

    [Fact]
    public void ALevelHeadIsCalibratedAndTheMainSceneLoads()
    {
        ToCalibration();
        // A level head lets the calibration play 6, 5 and 8. BindVoid is then loaded on the way to
        // the Main scene's SequenceController.
        Until(() => Output.Contains("CalibrationScreen plays 8"), 4);
        Assert.Contains("CalibrationScreen plays 6", Output);
        Assert.Contains("CalibrationScreen plays 5", Output);
        Until(() => Active("SequenceController"), 2);
        Assert.Contains("[scene] BindVoid", Output);
    }

    [Fact]
    public void ATiltCancelsTheCalibrationUntilTheHeadIsLevelAgain()
    {
        ToStory();
        Run("wait 1.5", "click SkipButton", "wait 1", "click SkipButton", "wait 1", "click SkipButton");
        Until(() => Active("Head"));
        // A 30 degree tilt about x keeps the calibration from playing anything. A 45 degree roll
        // after a level head interrupts it with 7, and 5 never comes until the head is level
        // again.
        Run("rotate Head 30 0 0", "wait 0.5");
        Assert.DoesNotContain("CalibrationScreen plays", Output);
        Run("rotate Head 0 0 0", "wait 0.5", "rotate Head 0 0 45");
        Assert.Contains("CalibrationScreen plays 7", Output);
        Run("wait 3");
        Assert.DoesNotContain("CalibrationScreen plays 5", Output);
        Run("rotate Head 0 0 0");
        Until(() => Active("SequenceController"), 5);
    }

    [Fact]
    public void BindVoidLoadsTheNextScene()
    {
        // BindVoid loads whatever scene NextScene names, here Setting, after a short delay.
        BindVoidManager.NextScene = "Setting";
        Load("BindVoid");
        Assert.True(Active("BindVoidManager"));
        Run("wait 0.1");
        Assert.True(Active("SettingGUI"));
    }
}
