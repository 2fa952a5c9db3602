/*
 * Drives the title start screen through FadeIn, Wait, Push and FadeOut. StartScreen draws a black
 * screen and starts loading cached data; when loading ends the screen fades in, and OnFadeEnded
 * then moves to Wait. Pressing start plays a sound, Update waits for it to finish, and the end of
 * the fade-out hands control to the story screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StartScreenManager : MonoBehaviour, IGUIFadeReciever
{
    public TitleManager Managers;

    public Button StartButton;
    public AudioSource StartPushSound;
    public AudioSource BgmSound;

    private enum Step
    {
        FadeIn = 0x00,
        Wait = 0x01,
        Push = 0x02,
        FadeOut = 0x03,
        None = 0x04,
    }

    private Step NowStep;
    private Step LastStep;

    // Use this for initialization
    void Start()
    {
        BgmSound.Play();
    }

    // Update is called once per frame
    void Update()
    {
        switch (this.NowStep)
        {
            case Step.FadeIn:
                break;
            case Step.Wait:
                break;
            case Step.Push:
                if (!this.StartPushSound.isPlaying)
                {
                    InitStep(Step.FadeOut);
                }
                break;
            case Step.FadeOut:
                break;
        }
    }

    public void StartScreen()
    {
        Managers.StartScreen.SetActive(true);
        // This replaces the downloader's end listener that the loading screen installed, so load
        // completion now triggers the fade-in.
        Managers.DownLoader.SetEndListener(this.EndOfLoad);

        Managers.Fader.DrawBlackScreen();
        InitStep(Step.FadeIn);
    }

    private void InitStep(Step next)
    {
        this.LastStep = this.NowStep;
        this.NowStep = next;

        switch (next)
        {
            case Step.FadeIn:
                Managers.DownLoader.StartLoadingCachedData();
                break;
            case Step.Wait:
                break;
            case Step.Push:
                this.StartPushSound.Play();
                // Disabling the button keeps a second press from restarting the push step.
                this.StartButton.enabled = false;
                break;
            case Step.FadeOut:
                Managers.Fader.FadeReStart(GUIFader.FadeType.Out, 1.0f, this.gameObject);
                break;
        }
    }

    public void OnClickStartButton()
    {
        InitStep(Step.Push);
    }

    private void EndOfLoad()
    {
        Managers.Fader.FadeReStart(GUIFader.FadeType.In, 1.0f, this.gameObject);
    }

    public void OnFadeEnded()
    {
        // Any fade end outside FadeIn is treated as the closing fade-out.
        if (this.NowStep == Step.FadeIn)
        {
            InitStep(Step.Wait);
        }
        else
        {
            BgmSound.Stop();
            Managers.StartScreen.SetActive(false);
            Managers.StoryScreenMag.StartScreen();
        }
    }
}
