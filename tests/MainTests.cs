/*
 * Drives the Main scene with head rotations, clicks and touches, then checks what it produces: the
 * voice ids logged as "Jalbevik plays N", the Scene, MoveCount and Locator values on Jalbevik's
 * Animator, the posture tracker and camera root, face blend shapes and the saved main talk
 * sequence number. StartMain writes the three count maxima into GlobalSettings before loading the
 * scene, so each test sets how many main talks, extras and picks run. It returns once voice 101 is
 * logged. ToContinue uses StartMain with one talk, no extras and no picks, then lies on the right
 * side so that the continue dialog comes up quickly.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainTests : GameTest
{
    /// <summary>
    /// Rotation commands for the head, each named for the posture it should produce. The posture
    /// test checks that Back gives Vertical_UpSleep, Down gives Vertical_downsleep, and Right and
    /// Left give the two horizontal postures.
    /// </summary>
    const string Sit = "rotate Head 0 0 0", Right = "rotate Head 0 90 -90", Left = "rotate Head 0 -90 90", Back = "rotate Head -90 0 0", Down = "rotate Head 90 0 0";

    /// <summary>
    /// Reads the Scene integer from Jalbevik's Animator on every access, so a condition passed to
    /// Until sees the current value rather than one captured earlier.
    /// </summary>
    int Scene { get { return Get<Animator>("Jalbevik").GetInteger("Scene"); } }

    void StartMain(int mainTalks = 3, int extras = 1, int picks = 1)
    {
        Downloaded();
        GlobalSettings.SetMainTalkCountMax(mainTalks);
        GlobalSettings.SetExtraCountMax(extras);
        GlobalSettings.SetPickCountMax(picks);
        Load("Main");
        // Voice 101 marks the start of the scene, and each test's later waits on the log follow
        // from this point.
        Until(() => Output.Contains("Jalbevik plays 101"), 5);
    }

    void ToContinue()
    {
        // One main talk with no extras or picks keeps the talk short, so lying on the right side
        // soon reaches the continue dialog.
        StartMain(1, 0, 0);
        Run(Right);
        Until(() => Active("ContinueGUI"));
    }

    [Fact]
    public void JalbevikGreetsTheUserWhoLiesDownForTheMainTalksAndTheEnding()
    {
        StartMain();
        Assert.False(Active("FadeCurtain"));
        Assert.False(Active("ContinueGUI"));
        Until(() => Output.Contains("Jalbevik plays 102"), 3);
        Run(Right);
        Until(() => Output.Contains("Jalbevik plays 104"), 3);
        Until(() => Active("ContinueGUI"));
        // Collects the distinct voice ids in the order they first appear in the log. For example,
        // a log that plays 101, 102, 101, 104 yields "101 102 104".
        string voices = string.Join(" ", Regex.Matches(Output, @"Jalbevik plays (\d+)").Select(m => m.Groups[1].Value).Distinct());
        // The pattern fixes the greeting, the three main talks and the ending. Other ids may
        // appear only in the gaps between 121 and 142, and nothing may come between 142, 161 and
        // 162.
        Assert.Matches("^101 102 104 121 .*122 .*123 .*142 161 162$", voices);
        // After three main talks the saved sequence number stands at 4.
        Assert.Equal(4, GlobalSettings.GetMainTalkSequenceNo(Scenes.Settings));
        Assert.False(Active("TouchGUI"));
    }

    [Fact]
    public void ThePostureTrackerTellsEachPostureAndMovesTheCameraRoot()
    {
        StartMain();
        var tracker = Get<SleepPostureTracker>("SleepPostureTracker");
        var root = GameObject.Find("CardboardRoot").transform;
        Assert.Equal(SleepPostureTracker.SleepPosture.Sit, tracker.Posture);
        // After only 0.2 s lying back the posture is still Sit and the camera root stays within
        // the sitting height band, so the posture has to be held longer before the tracker
        // switches.
        Run(Back, "wait 0.2");
        Assert.Equal(SleepPostureTracker.SleepPosture.Sit, tracker.Posture);
        Assert.InRange(root.position.y, 0.3f, 1.2f);
        // A total of 0.6 s lying back is enough for the switch.
        Run("wait 0.4");
        Assert.Equal(SleepPostureTracker.SleepPosture.Vertical_UpSleep, tracker.Posture);
        // Lying face up puts the camera root exactly on the HeadSpot_SleepUp marker. Both side
        // postures use HeadSpot_SleepSide instead.
        Assert.Equal(GameObject.Find("HeadSpot_SleepUp").transform.position, root.position);
        Run(Down, "wait 0.6");
        Assert.Equal(SleepPostureTracker.SleepPosture.Vertical_downsleep, tracker.Posture);
        Run(Right, "wait 0.6");
        Assert.Equal(SleepPostureTracker.SleepPosture.Horizontal_Right_Sleep, tracker.Posture);
        Run(Left, "wait 0.6");
        Assert.Equal(SleepPostureTracker.SleepPosture.Horizontal_Left_Sleep, tracker.Posture);
        Assert.Equal(GameObject.Find("HeadSpot_SleepSide").transform.position, root.position);
        Run(Sit, "wait 0.6");
        Assert.Equal(SleepPostureTracker.SleepPosture.Sit, tracker.Posture);
    }

    [Fact]
    public void LyingWronglyOrSittingUpInTheTalkIsScoldedUntilTheUserLiesBackDown()
    {
        StartMain(5);
        // Voice 105 follows lying on the back during the talk, and turning to the left then brings
        // voice 111.
        Run(Back);
        Until(() => Output.Contains("Jalbevik plays 105"), 3);
        Run(Left);
        Until(() => Output.Contains("Jalbevik plays 111"));
        Run(Back);
        // Lying back again switches Scene to NoUp, and voice 151 has been logged by that time.
        Until(() => Scene == (int)JalbevikMotion.JalbevikScene.NoUp, 2);
        Assert.Contains("Jalbevik plays 151", Output);
        Run(Left);
        // Either ear picking scene is accepted, because the choice between extra and normal
        // follows the configured counts.
        Until(() => Scene == (int)JalbevikMotion.JalbevikScene.EarPick_Extra || Scene == (int)JalbevikMotion.JalbevikScene.EarPick_Normal, 2);
        // Each round sits up for a second, which must switch Scene to a NoMove pose and set
        // MoveCount to the round index. Lying left again must then leave that pose. Rounds 0 to 3
        // expect NoMove_HandRise and round 4 expects NoMove_HandOnHip.
        for (int moves = 0; moves < 5; moves++)
        {
            Run(Sit, "wait 1");
            var hand = moves <= 3 ? JalbevikMotion.JalbevikScene.NoMove_HandRise : JalbevikMotion.JalbevikScene.NoMove_HandOnHip;
            Assert.Equal((int)hand, Scene);
            Assert.Equal(moves, Get<Animator>("Jalbevik").GetInteger("MoveCount"));
            Run(Left, "wait 1");
            Assert.NotEqual((int)hand, Scene);
        }
        // Voice 153 has been logged by the end of the fifth sit-up.
        Assert.Contains("Jalbevik plays 153", Output);
    }

    [Fact]
    public void TheExtraAndPickingCountsChooseTheNextEarPickingScenes()
    {
        // Two main talks, two extras and no picks.
        StartMain(2, 2, 0);
        Run(Right);
        // Waits up to 90 s for voice 142, by which point every ear picking choice has been logged.
        Until(() => Output.Contains("Jalbevik plays 142"), 90);
        // Turns each " => Scene,digit" log entry into one letter: "N" for EarPick_Normal,
        // otherwise the digit. For example, " => EarPick_Extra,1 => EarPick_Extra,2 =>
        // EarPick_Normal,0" gives "12N".
        string choices = string.Concat(Regex.Matches(Output, @" => (\w+),(\d)").Select(m => m.Groups[1].Value == "EarPick_Normal" ? "N" : m.Groups[2].Value));
        // Reads the maxima drawn for this run. With settings of 2 extras and 0 picks, the extra
        // maximum must fall in 2 to 3 and the picking maximum in 0 to 1.
        var maxima = Regex.Match(Output, @"Extra:0 / (\d)\(False\) Picking:0 / (\d)");
        Assert.InRange(int.Parse(maxima.Groups[1].Value), 2, 3);
        Assert.InRange(int.Parse(maxima.Groups[2].Value), 0, 1);
        Assert.EndsWith("N", choices);
        // The counts of 1s and 2s must equal those maxima, and exactly one normal pick must come,
        // at the end.
        Assert.Equal(maxima.Groups[1].Value, choices.Count(c => c == '1').ToString());
        Assert.Equal(maxima.Groups[2].Value, choices.Count(c => c == '2').ToString());
        Assert.Equal(1, choices.Count(c => c == 'N'));
    }

    [Fact]
    public void TheFaceChangesInTheMiddleOfAVoiceAndBackToNormalAfterIt()
    {
        StartMain();
        var face = Get<SkinnedMeshRenderer>("Face");
        // Weight 3 reaches 100 first while weight 0 sits at 0. Weight 1 then takes over from
        // weight 3 and AutoBlink is off. When weight 0 returns to 100, blinking resumes.
        Until(() => face.GetBlendShapeWeight(3) == 100, 1);
        Assert.Equal(0, face.GetBlendShapeWeight(0));
        Until(() => face.GetBlendShapeWeight(1) == 100, 1);
        Assert.Equal(0, face.GetBlendShapeWeight(3));
        Assert.False(Get<UnityChan.AutoBlink>("Face").isActive);
        Until(() => face.GetBlendShapeWeight(0) == 100, 1);
        Assert.True(Get<UnityChan.AutoBlink>("Face").isActive);

        // Reloading the scene must play the face change again, so the renderer is looked up
        // afresh.
        Load("Main");
        face = Get<SkinnedMeshRenderer>("Face");
        Until(() => face.GetBlendShapeWeight(1) == 100, 5);
    }

    [Fact]
    public void ContinuingRestartsTheTalkAndQuittingReturnsToTheStartScreen()
    {
        ToContinue();
        // Choosing yes logs voice 163, hides the dialog and replays voice 104. The count of 104
        // entries is therefore taken first, before waiting for one more.
        Run("click ContinueYes");
        Until(() => Output.Contains("Jalbevik plays 163"), 1);
        Until(() => !Active("ContinueGUI"), 1);
        int played = Regex.Matches(Output, "Jalbevik plays 104").Count;
        Until(() => Regex.Matches(Output, "Jalbevik plays 104").Count > played, 3);
        Until(() => Active("ContinueGUI"));

        // Choosing no logs voice 164 and shows LoadingGUI with Jalbevik gone. The start screen
        // follows, without the logo screen.
        Run("click ContinueNo");
        Until(() => Output.Contains("Jalbevik plays 164"), 1);
        Until(() => Active("LoadingGUI"), 5);
        Assert.False(Active("Jalbevik"));
        Until(() => Active("StartScreen"), 1);
        Assert.False(Active("LogoScreen"));
    }

    [Fact]
    public void TheEndDialogAsksTwiceBeforeItEndsAndNoClosesIt()
    {
        StartMain();
        // A touch opens the end dialog with its first question, and No closes it. Yes swaps in the
        // second question, whose No also closes the dialog. Only Yes twice ends the talk, which
        // logs voice 164 and returns to the start screen.
        Run("touch");
        Assert.Equal("ゲームを終了しますか？", Get<Text>("Sentence").text);
        Run("click NoButton");
        Assert.False(Active("EndDialogWindow"));
        Run("touch", "click YesButton");
        Assert.Equal("本当に終了しますか？", Get<Text>("Sentence").text);
        Run("click NoButton");
        Assert.False(Active("EndDialogWindow"));
        Run("touch", "click YesButton", "click YesButton");
        Assert.False(Active("EndDialogWindow"));
        Until(() => Output.Contains("Jalbevik plays 164"), 1);
        Assert.False(Active("TouchGUI"));
        // Ending here also leaves the saved sequence number at 4.
        Assert.Equal(4, GlobalSettings.GetMainTalkSequenceNo(Scenes.Settings));
        Until(() => Active("StartScreen"), 6);
    }

    [Fact]
    public void JalbeviksEyesHandAndSortingFollowTheirSettings()
    {
        StartMain();
        // Turning both eyes 10 degrees about y sets weights 19 and 17, and turning them -10
        // degrees sets weight 16. The precision argument compares the values rounded to one
        // decimal place.
        Run("rotate LeftEye 0 10 0", "rotate RightEye 0 10 0");
        var face = Get<SkinnedMeshRenderer>("Face");
        Assert.Equal(15.19f, face.GetBlendShapeWeight(19), 1);
        Assert.Equal(173.65f, face.GetBlendShapeWeight(17), 1);
        Run("rotate LeftEye 0 -10 0", "rotate RightEye 0 -10 0");
        Assert.Equal(173.65f, face.GetBlendShapeWeight(16), 1);

        // The EarPick object follows the right hand's position and rotation.
        Run("move RightHand 1 2 3", "rotate RightHand 0 90 0");
        Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("EarPick").transform.position);
        Assert.Equal(Quaternion.Euler(0, 90, 0), GameObject.Find("EarPick").transform.rotation);

        // Entering each No Move state sets Locator, to 14 for Hand On Hip and 231 for Hand One,
        // and raises LocatorChange.
        Run("state Jalbevik Base Layer.No Move.Hand On Hip");
        Assert.Equal(14, Get<Animator>("Jalbevik").GetInteger("Locator"));
        Assert.True(Get<Animator>("Jalbevik").GetBool("LocatorChange"));
        Run("state Jalbevik Base Layer.No Move.Hand One");
        Assert.Equal(231, Get<Animator>("Jalbevik").GetInteger("Locator"));

        // SortingLayer applies its LayerName to every Renderer on the object, including one added
        // after the component.
        var body = GameObject.Find("Body");
        Assert.Equal("Character", body.GetComponent<Renderer>().sortingLayerName);
        var second = body.AddComponent<Renderer>();
        body.GetComponent<SortingLayer>().LayerName = "Front";
        Assert.All(body.GetComponents<Renderer>(), r => Assert.Equal("Front", r.sortingLayerName));

        // Selecting the collider draws its gizmo, which is logged as a green wire sphere of radius
        // 0.5 at the origin.
        Run("select HairSpringCollider");
        Assert.Contains("[gizmo] wire sphere at (0.00, 0.00, 0.00) radius 0.5 RGBA(0.00, 1.00, 0.00, 1.00)", Output);
    }
}
