/*
 * Checks the Setting and Test scenes and the GlobalSettings asset. The Setting scene's sliders and
 * toggles write the talk, extra and pick maxima and the debug and VR flags, and an out-of-range
 * count falls back to its default. The main talk sequence number advances, rounds and resets.
 * TestSceneTests presses the Test scene's GUILayout buttons by label to set faces, the user
 * transform and motions, and plays the lip sync clip.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingTests : GameTest
{
    [Fact]
    public void TheSettingsSceneSavesEachValueAndGoesBackToTheTitle()
    {
        Load("Setting");
        // The slider tops out at 5 and starts at the default of 3, with VR mode on.
        Assert.Equal(5, Get<Slider>("MainTalkSlider").maxValue);
        Assert.Equal(3, Get<Slider>("MainTalkSlider").value);
        Assert.True(Get<Toggle>("VRModeToggle").isOn);
        Run("slide MainTalkSlider 5", "slide ExtraSlider 2", "slide PickSlider 0", "toggle DebugViewToggle", "toggle VRModeToggle");
        Assert.Equal(5, Scenes.Settings.GetMainTalkCountMax());
        Assert.Equal(2, Scenes.Settings.GetExtraCountMax());
        Assert.Equal(0, Scenes.Settings.GetPickCountMax());
        Assert.True(GlobalSettings.GetDebugView());
        Assert.False(GlobalSettings.GetVRMode());
        // Each label shows its slider value. The extra and pick labels show a range from the value
        // to two above it, so 2 gives 2 to 4 and 0 gives 0 to 2.
        Assert.Equal("メイン会話の発生回数： 5 回", Get<Text>("MainTalkText").text);
        Assert.Equal("つぶやきの発生回数： 2 〜 4 回", Get<Text>("ExtraText").text);
        Assert.Equal("ほじくりの回数： 0 〜 2 回", Get<Text>("PickText").text);

        // Back returns to the title, which opens on the logo screen.
        Run("click BackButton", "wait 0.1");
        Assert.True(Active("LogoScreen"));
    }

    [Fact]
    public void ACountAboveTheTalkSizeIsResetToTheDefault()
    {
        // 9 is above the slider maximum of 5, so opening the scene replaces it with the default of
        // 3 in both the setting and the slider.
        GlobalSettings.SetMainTalkCountMax(9);
        Load("Setting");
        Assert.Equal(3, Scenes.Settings.GetMainTalkCountMax());
        Assert.Equal(3, Get<Slider>("MainTalkSlider").value);
    }

    [Fact]
    public void GlobalSettingsKeepSavedValuesOverDefaultsAndOrderTheMainTalks()
    {
        var settings = Scenes.Settings;
        // The defaults are 3, 1 and 1, with VR mode on and debug view off.
        Assert.Equal(new[] { 3, 1, 1 }, new[] { settings.GetMainTalkCountMax(), settings.GetExtraCountMax(), settings.GetPickCountMax() });
        Assert.True(GlobalSettings.GetVRMode());
        Assert.False(GlobalSettings.GetDebugView());
        GlobalSettings.SetMainTalkCountMax(2);
        GlobalSettings.SetDateVersion("20261201");
        // Loading the asset again by name shows the value set just before, so the setters write
        // into the GlobalSettings asset itself.
        var reloaded = Resources.Load<GlobalSettings>("GlobalSettings");
        Assert.Equal(2, reloaded.GetMainTalkCountMax());
        Assert.Equal("20261201", GlobalSettings.GetDateVersion());

        // Starting from 1, four updates reach 5 and one more wraps back to 1.
        Assert.Equal(1, GlobalSettings.GetMainTalkSequenceNo(settings));
        for (int i = 0; i < 4; i++) GlobalSettings.UpdateMainTalkSequenceIndex(settings);
        Assert.Equal(5, GlobalSettings.GetMainTalkSequenceNo(settings));
        GlobalSettings.UpdateMainTalkSequenceIndex(settings);
        Assert.Equal(1, GlobalSettings.GetMainTalkSequenceNo(settings));

        // An update moves 1 to 2. Rounding then moves 2 to 3, 3 to 5 and 5 to 1.
        GlobalSettings.UpdateMainTalkSequenceIndex(settings);
        GlobalSettings.RoundMainTalkSequenceIndex(settings);
        Assert.Equal(3, GlobalSettings.GetMainTalkSequenceNo(settings));
        GlobalSettings.RoundMainTalkSequenceIndex(settings);
        Assert.Equal(5, GlobalSettings.GetMainTalkSequenceNo(settings));
        GlobalSettings.RoundMainTalkSequenceIndex(settings);
        Assert.Equal(1, GlobalSettings.GetMainTalkSequenceNo(settings));
        GlobalSettings.UpdateMainTalkSequenceIndex(settings);
        // Reset returns the number to 1 after an update.
        GlobalSettings.ResetMainTalkSequence(settings);
        Assert.Equal(1, GlobalSettings.GetMainTalkSequenceNo(settings));
    }
}

public class TestSceneTests : GameTest
{
    [Fact]
    public void TheTestMenuSetsFacesPositionsAndTheMotionsOfItsSlice()
    {
        // The Test scene starts Jalbevik at Scene 1, Sequence 2 and Locator 7.
        Load("Test");
        var animator = Get<Animator>("Jalbevik");
        var face = Get<SkinnedMeshRenderer>("Face");
        var user = GameObject.Find("User").transform;
        Assert.Equal(new[] { 1, 2, 7 }, new[] { animator.GetInteger("Scene"), animator.GetInteger("Sequence"), animator.GetInteger("Locator") });

        // Each face button sets its own weight to 100 and clears the weight set before it.
        Run("gui 笑い");
        Assert.Equal(100, face.GetBlendShapeWeight(1));
        Run("gui ふくれ");
        Assert.Equal(new[] { 0f, 100f }, new[] { face.GetBlendShapeWeight(1), face.GetBlendShapeWeight(2) });

        // One position button moves the User transform and lays it at -90 degrees about x; another
        // restores the identity rotation.
        Run("gui 膝枕");
        Assert.Equal(new Vector3(-4.075f, 0.163f, 0), user.position);
        Assert.Equal(Quaternion.Euler(-90, 0, 0), user.rotation);
        Run("gui 正面");
        Assert.Equal(Quaternion.identity, user.rotation);

        Run("wait 0.1");
        // After a frame, GUILayout.Controls holds the drawn labels. Entries 16 and 17 list two
        // motions, with the current one marked (*).
        Assert.Equal(new[] { "(*) 正面・後ろ手 (正面)", "( ) 首かしげ" }, GUILayout.Controls.GetRange(16, 2));
        // Switching to the listed group leaves Scene at 1. Picking its second motion sets Sequence
        // 3 and Locator 17 and raises LocatorChange.
        Run("gui 耳かき中");
        Assert.Equal(1, animator.GetInteger("Scene"));
        Run("gui 首かしげ");
        Assert.Equal(new[] { 1, 3, 17 }, new[] { animator.GetInteger("Scene"), animator.GetInteger("Sequence"), animator.GetInteger("Locator") });
        Assert.True(animator.GetBool("LocatorChange"));

        // Motion reset hides Jalbevik, then within a second shows it again at Sequence 2.
        Run("gui モーションリセット");
        Assert.False(Active("Jalbevik"));
        Run("wait 1");
        Assert.True(Active("Jalbevik"));
        Assert.Equal(2, animator.GetInteger("Sequence"));
    }

    [Fact]
    public void TheLipSyncTestPlaysItsClip()
    {
        Load("Test");
        // The button starts the lip sync: isTalking turns true, the test_voice clip is logged and
        // the AudioSource plays.
        var lipSync = Get<UnityChanLipSync>("LipSync");
        Assert.False(lipSync.isTalking);
        Run("click TestButton");
        Assert.True(lipSync.isTalking);
        Assert.Contains("LipSync plays test_voice", Output);
        Assert.True(Get<AudioSource>("LipSync").isPlaying);
    }
}
