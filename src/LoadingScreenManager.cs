/*
 * Runs the version check and, when needed, the data download, then hands over to the start screen.
 * StartScreen installs callbacks on the version manager and downloader, and their results move
 * NowStep between VersionCheck, DownLoad and Error. A downloaded version that matches the stored
 * one skips the download. The error step remembers which step failed so the retry button can
 * restart that same step.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenManager : MonoBehaviour
{
    public TitleManager Managers;

    public Text VersionCheckText;
    public GameObject SliderLayout;
    public Slider ProgressSlider;
    public Text PercentageText;

    private enum Step
    {
        VersionCheck = 0x00,
        DownLoad = 0x01,
        Error = 0x02,
        None = 0x03,
    }

    /// <summary>
    /// LastStep holds the step that was running when an error step began; TapRetryOnError reads it.
    /// </summary>
    private Step NowStep;
    private Step LastStep;
    private string NewDateversion;

    private float ProgressValue;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(NowStep == Step.VersionCheck)
        {
            UpdateVersionCheck();
        }
        else if (NowStep == Step.DownLoad)
        {
            UpdateDownLoad();
        }
    }

    /// <summary>
    /// 外部からのアクセスインターフェイス
    /// </summary>
    public void StartScreen()
    {
        Managers.DownLoader.SetEndListener(this.EndOfDownload);
        Managers.DownLoader.SetErrorListener(this.DownloadError);

        Managers.VersionManager.SetErrorEvent(this.VersionDownloadError);
        Managers.VersionManager.SetEndEvent(this.VersionDownloadEnd);

        Managers.LoadingScreen.SetActive(true);
        InitVersionCheckStep(Step.None);
    }

    private void InitVersionCheckStep(Step last)
    {
        VersionCheckText.gameObject.SetActive(true);
        SliderLayout.SetActive(false);

        LastStep = last;
        NowStep = Step.VersionCheck;
        Managers.VersionManager.CheckNewVersion();
    }

    private void InitDownLoadStep(Step last)
    {
        VersionCheckText.gameObject.SetActive(false);
        SliderLayout.SetActive(true);

        LastStep = last;
        NowStep = Step.DownLoad;

        Managers.DownLoader.StartLoading();
    }

    private void InitErrorStep(Step last)
    {
        LastStep = last;
        NowStep = Step.Error;
        Managers.ErrorScreen.SetActive(true);
    }

    private void UpdateVersionCheck()
    {
    }

    /// <summary>
    /// Progress is shown as a truncated whole percent, e.g. 0.456 becomes 45%; once the downloader
    /// reports done the bar is pinned to 100%.
    /// </summary>
    private void UpdateDownLoad()
    {
        if (!Managers.DownLoader.IsDone())
        {
            ProgressValue = Managers.DownLoader.GetProgress();
        }
        else
        {
            ProgressValue = 1.0f;
        }
        ProgressSlider.value = ProgressValue;
        PercentageText.text = ((int)(ProgressValue * 100)).ToString() + "%";
    }

    public void VersionDownloadError()
    {
        InitErrorStep(NowStep);
    }

    public void VersionDownloadEnd(string dateversion)
    {
        // Any difference from the stored string, not only a newer one, starts a download.
        if (GlobalSettings.GetDateVersion() != dateversion)
        {
            NewDateversion = dateversion;
            InitDownLoadStep(NowStep);
        }
        else
        {
            Managers.LoadingScreen.SetActive(false);
            Managers.StartScreenMag.StartScreen();
        }
    }

    private void DownloadError()
    {
        InitErrorStep(NowStep);
    }

    private void EndOfDownload()
    {
        // The new version is stored only after a download completes, so a failed download leaves
        // the old value and the check repeats next time.
        GlobalSettings.SetDateVersion(NewDateversion);
        Managers.LoadingScreen.SetActive(false);
        Managers.StartScreenMag.StartScreen();
    }

    /// <summary>
    /// Only VersionCheck and DownLoad are restarted; any other remembered step leaves the error
    /// view hidden and nothing running.
    /// </summary>
    public void TapRetryOnError()
    {
        Managers.ErrorScreen.SetActive(false);
        ProgressValue = 0.0f;
        NowStep = LastStep;

        if (LastStep == Step.VersionCheck)
        {
            InitVersionCheckStep(NowStep);
        }
        else if(LastStep == Step.DownLoad)
        {
            InitDownLoadStep(NowStep);
        }
    }
}
