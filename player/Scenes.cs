// The scenes, built as their Unity scene files would build them: the objects, the inspector
// references and each button's handler. Missing art is a blank sprite or a silent clip.
using System.Linq;
using UnityChan;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// SceneManager.Register ties each scene name to the method that builds it. The builders below
/// create every object fresh and fill in the fields that a scene file's inspector references would
/// hold, all sharing one Settings asset.
/// </summary>
public static class Scenes
{
    // The one settings asset that every scene refers to.
    public static GlobalSettings Settings = Resources.Load<GlobalSettings>("GlobalSettings");

    public static void Register()
    {
        SceneManager.Register("Title", Title);
        // BindVoid holds only a BindVoidManager, which loads whatever BindVoidManager.NextScene
        // names when it starts.
        SceneManager.Register("BindVoid", () => Obj("BindVoidManager").AddComponent<BindVoidManager>());
        SceneManager.Register("Main", MainScene);
        SceneManager.Register("Setting", Setting);
        SceneManager.Register("Test", Test);
    }

    static void Title()
    {
        // TitleManager, CachingLoad, AssetBundleVersionManager and GUIFader share one object and
        // the same Settings asset. Each screen built below is handed to TitleManager through its
        // fields.
        var managers = Obj("TitleManager");
        var title = managers.AddComponent<TitleManager>();
        title.GlobalSettingsData = Settings;
        managers.AddComponent<CachingLoad>().GlobalSettingsData = Settings;
        managers.AddComponent<AssetBundleVersionManager>().GlobalSettingsData = Settings;
        managers.AddComponent<GUIFader>();
        var canvas = title.GUICanvas = Obj("GUICanvas");

        title.LogoScreen = Obj("LogoScreen", canvas);
        title.LogoScreen.AddComponent<AudioSource>();
        // LogoAnimation looks up this LogoScreenManager on its own object every frame, so the two
        // must stay on the same GameObject.
        title.LogoScreen.AddComponent<LogoScreenManager>().Managers = title;
        title.LogoScreen.AddComponent<LogoAnimation>();

        title.LoadingScreen = Obj("LoadingScreen", canvas);
        var loading = title.LoadingScreen.AddComponent<LoadingScreenManager>();
        loading.Managers = title;
        loading.VersionCheckText = Label(Obj("VersionCheckText", title.LoadingScreen), "Checking the version");
        loading.SliderLayout = Obj("SliderLayout", title.LoadingScreen);
        loading.ProgressSlider = Obj("ProgressSlider", loading.SliderLayout).AddComponent<Slider>();
        loading.PercentageText = Label(Obj("PercentageText", loading.SliderLayout), "0%");

        title.ErrorScreen = Obj("ErrorScreen", canvas);
        Label(Obj("ErrorText", title.ErrorScreen), "Could not download the data");
        // The error screen has no manager of its own: its retry button calls the loading screen's
        // TapRetryOnError.
        Button(Obj("RetryButton", title.ErrorScreen), loading.TapRetryOnError);

        title.StartScreen = Obj("StartScreen", canvas);
        var start = title.StartScreen.AddComponent<StartScreenManager>();
        start.Managers = title;
        start.StartButton = Button(Obj("StartButton", title.StartScreen), start.OnClickStartButton);
        // Silence(name, 0.5f) makes a 4000-sample clip at 8000 Hz, so the push sound lasts half a
        // second and does not loop.
        start.StartPushSound = Audio(Obj("StartPushSound", title.StartScreen), Silence("push", 0.5f), false);
        // The title music is a 30-second silent clip set to loop.
        start.BgmSound = Audio(Obj("TitleBgm", title.StartScreen), Silence("title_bgm", 30), true);
        var eyeType = Obj("EyeTypeButton", title.StartScreen);
        var eyeTypeGui = eyeType.AddComponent<EyeTypeButtonGUI>();
        eyeTypeGui.LabelImages = new Sprite[] { Blank("eye_normal"), Blank("eye_vr") };
        Button(eyeType, eyeTypeGui.ButtonPush);
        var debug = Obj("DebugButton", title.StartScreen);
        var debugGui = debug.AddComponent<DebugButtonGUI>();
        // Button returns the Button it added, and DebugButtonGUI keeps that as its own reference.
        debugGui.DebugButton = Button(debug, debugGui.ButtonPush);

        title.StoryScreen = Obj("StoryScreen", canvas);
        var story = title.StoryScreen.AddComponent<StoryScreenManager>();
        story.Managers = title;
        // Narration starts with no clip; in this player, playing a source with a null clip does
        // nothing.
        story.NarrationVoice = Audio(Obj("Narration", title.StoryScreen), null, false);
        story.BgmSound = Audio(Obj("StoryBgm", title.StoryScreen), Silence("story_bgm", 30), true);
        story.ScenarioObject = Obj("Scenario", title.StoryScreen);
        story.StoryImage = Image(Obj("StoryImage", story.ScenarioObject), Blank("story1"), 1);
        // StoryImage starts opaque with the first page's sprite, and NextStoryImage starts
        // transparent with none. Both sit under the Scenario object.
        story.NextStoryImage = Image(Obj("NextStoryImage", story.ScenarioObject), null, 0);
        Button(Obj("SkipButton", title.StoryScreen), story.UpdatePage);

        // The calibration screen is built outside the canvas and has its own AudioSource. Its
        // SceneLoadingScreen child starts inactive.
        title.CalibrationScreen = Obj("CalibrationScreen");
        title.CalibrationScreen.AddComponent<AudioSource>();
        var calibration = title.CalibrationScreen.AddComponent<CallibratePosture>();
        calibration.Managers = title;
        calibration.HMDScreen = Obj("HMDScreen", title.CalibrationScreen);
        calibration.SceneLoadingScreen = Obj("SceneLoadingScreen", title.CalibrationScreen, false);

        title.NormalCamera = Obj("NormalCamera");
        title.NormalCamera.AddComponent<Camera>();
        // The title's Cardboard rig starts inactive, unlike the one in Main; its Head is a child
        // CardboardHead.
        title.CardBoardMain = Cardboard(false);
        title.FadeCurtain = Obj("FadeCurtain", canvas);
        title.FadeImage = Image(title.FadeCurtain, null, 0);
        // Color.black has alpha 1, so it replaces the 0 alpha just given, and the title's curtain
        // starts as opaque black.
        title.FadeImage.color = Color.black;
    }

    /// <summary>
    /// Builds the main scene around one SequenceController object. That object also carries the end
    /// dialog and receives the fader's events and the continue buttons' events.
    /// </summary>
    static void MainScene()
    {
        var controller = Obj("SequenceController");
        var sequence = controller.AddComponent<SequenceController>();
        var dialog = controller.AddComponent<EndDialogGUI>();
        sequence.GlobalSettingsData = Settings;
        // The sound loader is a second CachingLoad. Its cache path is fixed, so it reads the same
        // bundle file that the title's loader wrote.
        sequence.SoundLoader = Obj("SoundLoader").AddComponent<CachingLoad>();
        sequence.SoundLoader.GlobalSettingsData = Settings;

        var tracker = sequence.UserTracker = Obj("SleepPostureTracker").AddComponent<SleepPostureTracker>();
        tracker.GlobalSettingsData = Settings;
        // The head spots have no parent, so these are world positions: 1.2 up when sitting, lower
        // when lying, and 0.1 forward in z when face down.
        tracker.HeadSpotSit = Obj("HeadSpot_Sit", null, true, new Vector3(0, 1.2f, 0));
        tracker.HeadSpotSleepUp = Obj("HeadSpot_SleepUp", null, true, new Vector3(0, 0.3f, 0));
        tracker.HeadSpotSleepSide = Obj("HeadSpot_SleepSide", null, true, new Vector3(0, 0.4f, 0));
        tracker.HeadSpotSleepDown = Obj("HeadSpot_SleepDown", null, true, new Vector3(0, 0.3f, 0.1f));
        tracker.CardboardRoot = Obj("CardboardRoot");
        Cardboard(true);
        // Around the user's head: the crown lies towards -z when lying down, the face looks down
        // when face down, and to a side (+x right, -x left) when lying on that side.
        HitArea("CrownHitArea", "SleepCrownHitArea", new Vector3(0, 0, -2), new Vector3(2, 2, 1));
        // Each box sits 2 units from the origin and is 1 unit thin along that axis. For example,
        // ForwardHitArea spans y from -2.5 to -1.5 and 2 units in x and z.
        HitArea("ForwardHitArea", "SleepForwardHitArea", new Vector3(0, -2, 0), new Vector3(2, 1, 2));
        // Both side areas share the SleepSideHitArea layer. Only the left one gets the HeadLeft
        // tag, so apart from position the tag is their only difference.
        HitArea("SideHitAreaLeft", "SleepSideHitArea", new Vector3(-2, 0, 0), new Vector3(1, 2, 2)).tag = "HeadLeft";
        HitArea("SideHitAreaRight", "SleepSideHitArea", new Vector3(2, 0, 0), new Vector3(1, 2, 2));

        var canvas = Obj("GUICanvas");
        sequence.Fader = Obj("Fader").AddComponent<GUIFader>();
        // With the controller as Target, the fader's end-of-fade event goes to
        // SequenceController's object.
        sequence.Fader.Target = controller;
        sequence.Fader.Curtain = Obj("FadeCurtain", canvas);
        // As in Title, the black colour overrides the alpha, so the main scene starts behind an
        // opaque black curtain.
        sequence.Fader.FadeImage = Image(sequence.Fader.Curtain, null, 1);
        sequence.Fader.FadeImage.color = Color.black;

        // The gaze gauges' part: a full gauge sends OnCircleFullGauge.
        sequence.ContinueGUI = Obj("ContinueGUI", canvas);
        // A click here takes the place of a filled gauge. ExecuteEvents calls OnCircleFullGauge on
        // the controller's IContinueGUIReciever components, with true for yes and false for no.
        Button(Obj("ContinueYes", sequence.ContinueGUI), () => ExecuteEvents.Execute<IContinueGUIReciever>(controller, null, (r, d) => r.OnCircleFullGauge(true)));
        Button(Obj("ContinueNo", sequence.ContinueGUI), () => ExecuteEvents.Execute<IContinueGUIReciever>(controller, null, (r, d) => r.OnCircleFullGauge(false)));
        // The loading overlay starts hidden.
        sequence.LoadingGUI = Obj("LoadingGUI", canvas, false);
        sequence.MainDevugView = Obj("MainDevugView", canvas).AddComponent<MainDevugViewGUI>();
        sequence.MainDevugView.DebugText = Label(Obj("DebugText", sequence.MainDevugView.gameObject), "");

        dialog.TouchGUI = Obj("TouchGUI", canvas);
        dialog.TouchGUI.AddComponent<Animator>();
        // The dialog window starts inactive. DialogAnimation shows it once the TouchGUI Animator's
        // Open parameter is set.
        dialog.WindowObject = Obj("EndDialogWindow", dialog.TouchGUI, false);
        dialog.TouchGUI.AddComponent<DialogAnimation>().Window = dialog.WindowObject;
        dialog.Sentence = Label(Obj("Sentence", dialog.WindowObject), "");
        // The dialog reports yes as 0 and no as 1.
        Button(Obj("YesButton", dialog.WindowObject), () => dialog.OnClick(0));
        Button(Obj("NoButton", dialog.WindowObject), () => dialog.OnClick(1));

        sequence.BgmSource = Audio(Obj("Bgm"), Silence("main_bgm", 30), true);

        var jalbevik = Obj("Jalbevik");
        var bridge = sequence.JalbevikBridgeInstance = jalbevik.AddComponent<JalbevikBridge>();
        bridge.Animator = jalbevik.AddComponent<Animator>();
        // NoMoveBehaviour is registered on the Animator, so the player's state command reaches it
        // through Animator.EnterState.
        bridge.Animator.behaviours.Add(new NoMoveBehaviour());
        jalbevik.AddComponent<AudioSource>();
        bridge.LipSync = jalbevik.AddComponent<UnityChanLipSync>();
        var face = Obj("Face", jalbevik);
        bridge.SkinFace = face.AddComponent<SkinnedMeshRenderer>();
        bridge.EyeBlink = face.AddComponent<AutoBlink>();
        var look = face.AddComponent<DualDeltaLookAtAxis>();
        // The look-at script drives the same face renderer that the bridge holds as SkinFace.
        look.skinnedMeshRenderer = bridge.SkinFace;
        look.LeftLocator = Obj("LeftEye", jalbevik);
        look.RightLocator = Obj("RightEye", jalbevik);
        var constraint = jalbevik.AddComponent<ItemConstraint>();
        constraint.handObj = Obj("RightHand", jalbevik);
        constraint.itemObj = Obj("EarPick", jalbevik);
        var body = Obj("Body", jalbevik);
        body.AddComponent<Renderer>();
        var sorting = body.AddComponent<SortingLayer>();
        sorting.LayerName = "Character";
        sorting.OrderInLayer = 1;
        Obj("HairSpringCollider", jalbevik).AddComponent<SpringCollider>();
    }

    static void Setting()
    {
        var menu = Obj("SettingGUI");
        var setting = menu.AddComponent<SettingGUI>();
        setting.GlobalSettingsData = Settings;
        // The main talk slider's minimum and maximum are both 1, so it holds only that value. The
        // extra and pick counts range from 0 to 5.
        setting.MainTalkSlider = Slider(Obj("MainTalkSlider", menu), 1, 1);
        setting.ExtraSlider = Slider(Obj("ExtraSlider", menu), 0, 5);
        setting.PickSlider = Slider(Obj("PickSlider", menu), 0, 5);
        setting.DebugViewToggle = Obj("DebugViewToggle", menu).AddComponent<Toggle>();
        setting.VRModeToggle = Obj("VRModeToggle", menu).AddComponent<Toggle>();
        setting.MainTalkText = Label(Obj("MainTalkText", menu), "");
        setting.ExtraText = Label(Obj("ExtraText", menu), "");
        setting.PickText = Label(Obj("PickText", menu), "");
        Button(Obj("BackButton", menu), setting.ButtonPush);
    }

    static void Test()
    {
        // The test scene has a gui menu bound to an Animator, its Face renderer and a User
        // transform. It also has a TestManager with a one-second silent voice, whose OnClick is
        // wired to TestButton.
        var menu = Obj("gui").AddComponent<gui>();
        menu.JalbevikAnimator = Obj("Jalbevik").AddComponent<Animator>();
        menu.SkinFace = Obj("Face", menu.JalbevikAnimator.gameObject).AddComponent<SkinnedMeshRenderer>();
        menu.UserTransform = Obj("User").transform;
        var voice = Obj("LipSync");
        voice.AddComponent<AudioSource>();
        var test = Obj("TestManager").AddComponent<TestManager>();
        test.unityChanLipSync = voice.AddComponent<UnityChanLipSync>();
        test.audioClip = Silence("test_voice", 1);
        Button(Obj("TestButton"), test.OnClick);
    }

    /// <summary>
    /// Every builder's objects come from here. The parent is set before the position, so the
    /// position is in world space, and the object is made inactive last when asked.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, Vector3 position = default(Vector3))
    {
        var o = new GameObject(name);
        o.transform.parent = parent != null ? parent.transform : null;
        o.transform.position = position;
        o.SetActive(active);
        return o;
    }

    static GameObject Cardboard(bool active)
    {
        var main = Obj("CardBoardMain", null, active);
        main.AddComponent<Cardboard>().Head = Obj("Head", main).AddComponent<CardboardHead>();
        return main;
    }

    /// <summary>
    /// A hit area is a box collider on the named layer, centred on the object's position.
    /// </summary>
    static GameObject HitArea(string name, string layer, Vector3 position, Vector3 size)
    {
        var area = Obj(name, null, true, position);
        area.layer = LayerMask.NameToLayer(layer);
        area.AddComponent<BoxCollider>().size = size;
        return area;
    }

    static Text Label(GameObject o, string text)
    {
        var label = o.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The colour stays white, so alpha alone sets how much of the sprite shows.
    /// </summary>
    static Image Image(GameObject o, Sprite sprite, float alpha)
    {
        var image = o.AddComponent<Image>();
        image.sprite = sprite;
        image.color = new Color(1, 1, 1, alpha);
        return image;
    }

    /// <summary>
    /// Every button first gets an Image with a blank sprite named after its object, then a Button
    /// whose click runs onClick.
    /// </summary>
    static Button Button(GameObject o, UnityAction onClick)
    {
        Image(o, Blank(o.name), 1);
        var button = o.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Slider Slider(GameObject o, float min, float max)
    {
        var slider = o.AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    static AudioSource Audio(GameObject o, AudioClip clip, bool loop)
    {
        var source = o.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        return source;
    }

    /// <summary>
    /// A sprite holding only a name.
    /// </summary>
    static Sprite Blank(string name) { return new Sprite { name = name }; }

    /// <summary>
    /// The clip is mono at 8000 samples a second. For example, 30 seconds gives 240000 samples, and
    /// the clip's length comes back as 30.
    /// </summary>
    static AudioClip Silence(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false); }
}

// The logo's animation: it plays the logo sound, then moves on a couple of seconds later.
public class LogoAnimation : MonoBehaviour
{
    float startTime;
    int step;

    void Start() { startTime = Time.time; }

    void Update()
    {
        var logo = GetComponent<LogoScreenManager>();
        // Steps run in order, at most one per frame. At 0.5 s the one-second logo clip (8000
        // samples at 8000 Hz) plays, at 2.5 s NextScreen runs, and step 2 stops both.
        if (step == 0 && Time.time - startTime >= 0.5f)
        {
            step = 1;
            logo.PlayLogoSound(AudioClip.Create("logo", 8000, 1, 8000, false));
        }
        else if (step == 1 && Time.time - startTime >= 2.5f)
        {
            step = 2;
            logo.NextScreen();
        }
    }
}

// The end dialog's animation controller: the Open and Close triggers show and hide the window.
public class DialogAnimation : MonoBehaviour
{
    public GameObject Window;

    void Update()
    {
        var animator = GetComponent<Animator>();
        // Open and Close are checked in that order, and each is cleared once handled. If both are
        // set in one frame, the window is shown and then hidden, so it ends up hidden.
        foreach (var trigger in new[] { "Open", "Close" }.Where(animator.GetBool))
        {
            animator.SetBool(trigger, false);
            Window.SetActive(trigger == "Open");
        }
    }
}
