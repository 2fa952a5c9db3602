/*
 * Holds the title sequence's screens and the shared components that each screen manager reaches
 * through its Managers field. Start collects the downloader, version manager and fader from this
 * object and each screen's manager from its screen object; InitScreen then either shows the logo
 * screen or, when SkipStart is set, goes straight to the start screen. From there, screens pass
 * control to one another by calling the next manager's StartScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour
{
    [SerializeField]
    [Header("Target Screens")]
    public GameObject ErrorScreen;

    public GameObject LogoScreen;
    public GameObject LoadingScreen;
    public GameObject StartScreen;
    public GameObject StoryScreen;
    public GameObject CalibrationScreen;
    public GameObject GUICanvas;
    public GameObject NormalCamera;
    public GameObject CardBoardMain;

    public GameObject FadeCurtain;
    public Image FadeImage;

    public GlobalSettings GlobalSettingsData;

    /// <summary>
    /// Static, so it survives scene reloads; InitScreen clears it after use, so only the next title
    /// load skips the logo.
    /// </summary>
    public static bool SkipStart = false;

    private CachingLoad _DownLoader;

    public CachingLoad DownLoader
    {
        get { return _DownLoader; }
    }

    private GUIFader _Fader;

    public GUIFader Fader
    {
        get { return _Fader; }
    }

    private AssetBundleVersionManager _VersionManager;

    public AssetBundleVersionManager VersionManager
    {
        get { return _VersionManager; }
    }

    private LogoScreenManager _LogoScreenMag;

    public LogoScreenManager LogoScreenMag
    {
        get { return _LogoScreenMag; }
    }

    private LoadingScreenManager _LoadingScreenMag;

    public LoadingScreenManager LoadingScreenMag
    {
        get { return _LoadingScreenMag; }
    }

    private StartScreenManager _StartScreenMag;

    public StartScreenManager StartScreenMag
    {
        get { return _StartScreenMag; }
    }

    private StoryScreenManager _StoryScreenMag;

    public StoryScreenManager StoryScreenMag
    {
        get { return _StoryScreenMag; }
    }

    private CallibratePosture _CalibrationScreennMag;

    public CallibratePosture CalibrationScreennMag
    {
        get { return _CalibrationScreennMag; }
    }

    // Use this for initialization
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Unity ignores targetFrameRate while vSync is on, so vSync is turned off first.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 15;

        // These lookups must finish before InitScreen, which may call StartScreenMag.StartScreen.
        _DownLoader = this.gameObject.GetComponent<CachingLoad>();
        _VersionManager = this.gameObject.GetComponent<AssetBundleVersionManager>();
        _Fader = this.gameObject.GetComponent<GUIFader>();

        _LogoScreenMag = LogoScreen.GetComponent<LogoScreenManager>();
        _LoadingScreenMag = LoadingScreen.GetComponent<LoadingScreenManager>();
        _StartScreenMag = StartScreen.GetComponent<StartScreenManager>();
        _StoryScreenMag = StoryScreen.GetComponent<StoryScreenManager>();
        _CalibrationScreennMag = CalibrationScreen.GetComponent<CallibratePosture>();

        InitScreen();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void InitScreen()
    {
        ErrorScreen.SetActive(false);
        LogoScreen.SetActive(!SkipStart);
        LoadingScreen.SetActive(false);
        StartScreen.SetActive(SkipStart);
        StoryScreen.SetActive(false);
        CalibrationScreen.SetActive(false);

        InitDefaultFade(LogoScreen);

        // The talk sequence reset and the fader reset happen only on the full path through the
        // logo screen.
        if (!SkipStart)
        {
            GlobalSettings.ResetMainTalkSequence(GlobalSettingsData);
            Fader.Reset();
        }
        else
        {
            StartScreenMag.StartScreen();
        }
		
        SkipStart = false;
    }

    public void InitDefaultFade(GameObject obj)
    {
        // The last two parameters stay null here; StoryScreenManager calls this before each of its
        // full-screen fades.
        Fader.InitParams(obj, FadeCurtain, FadeImage, null, null);
    }
}
