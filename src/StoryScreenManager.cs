/*
 * Plays a narrated story: each page of SCENARIO shows one image and plays its listed clips in
 * order, cross-fading to the next page when the page runs out, then fading out and handing over to
 * calibration. Update polls the narration only in the Scenario step, and OnFadeEnded advances
 * FadeIn and CrossFade to Scenario and FadeOut to VRWait. UpdatePage lets the user skip the rest
 * of a page with a quicker cross-fade.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StoryScreenManager : MonoBehaviour, IGUIFadeReciever
{
    public TitleManager Managers;

    public AudioSource NarrationVoice;
    public AudioSource BgmSound;

    public GameObject ScenarioObject;
    public Image StoryImage;
    public Image NextStoryImage;

    /// <summary>
    /// Each row is one page; its numbers are clip indices passed to DownLoader.GetAudioClip, and
    /// page p loads the sprite named story plus p+1.
    /// </summary>
    private static readonly int[][] SCENARIO = {
        new int[] { 11, 12 },
        new int[] { 13 },
        new int[] { 14, 15, 16 },
    };

    private int PageCount;
    private int VoiceCount;

    private int LastPage;
    private int LastVoice;

    private enum Step
    {
        FadeIn = 0x00,
        CrossFade = 0x01,
        Scenario = 0x02,
        FadeOut = 0x03,
        VRWait = 0x04,
        None = 0x05,
    }

    private Step NowStep;
    private Step LastStep;

    // Use this for initialization
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(this.NowStep == Step.Scenario)
        {
            UpdatePageAndVoice(false);
        }
    }

    public void StartScreen()
    {
        Managers.StoryScreen.SetActive(true);
        Managers.Fader.DrawBlackScreen();
        BgmSound.Play();
        InitStep(Step.FadeIn);
    }

    /// <summary>
    /// Example: on page 0 with VoiceCount 1, the next voice 2 reaches the row length 2, so page 1
    /// starts with a cross-fade; past page 2 the page number reaches SCENARIO.Length and the
    /// fade-out begins. Forcing stops the narration and shortens the cross-fade from 2 to 0.5
    /// seconds.
    /// </summary>
    private void UpdatePageAndVoice(bool force)
    {
        float span = 2.0f;
        if (force)
        {
            span = 0.5f;
            NarrationVoice.Stop();
        }
        if (!this.NarrationVoice.isPlaying || force)
        {
            int sideno = SCENARIO.Length;

            int pageno = this.PageCount;
            int voiceno = SCENARIO[this.PageCount].Length;
            int nextvoiceno = this.VoiceCount + 1;

            if (voiceno <= nextvoiceno)
            {
                pageno += 1;
                if (sideno <= pageno)
                {
                    InitStep(Step.FadeOut);
                }
                else
                {
                    InitPage(pageno, span);
                }
            }
            else
            {
                InitVoice(nextvoiceno);
            }
        }
    }

    private void InitStep(Step next)
    {
        this.LastStep = this.NowStep;
        this.NowStep = next;

        switch (next)
        {
            case Step.FadeIn:
                // A LastVoice of -1 lets the first InitVoice(0) pass its guard.
                LastPage = -1;
                PageCount = 0;
                LastVoice = -1;
                VoiceCount = 0;
                Managers.InitDefaultFade(this.gameObject);
                Managers.Fader.FadeReStart(GUIFader.FadeType.In, 1.0f);
                break;
            case Step.CrossFade:
                break;
            case Step.Scenario:
                InitVoice(0);
                break;
            case Step.FadeOut:
                Managers.InitDefaultFade(this.gameObject);
                Managers.Fader.FadeReStart(GUIFader.FadeType.Out, 1.0f);
                break;
            case Step.VRWait:
                GoToCalibration();
                break;
        }
    }

    private void InitPage(int p, float span)
    {
        if(p != LastPage)
        {
            // Resetting the voice markers lets InitVoice(0) run for the new page once the
            // cross-fade ends.
            LastVoice = -1;
            VoiceCount = 0;

            LastPage = PageCount;
            PageCount = p;

            string img = "story" + (PageCount + 1);
            Sprite resource = (Sprite)Resources.Load(img, typeof(Sprite));
            NextStoryImage.sprite = resource;

            Managers.Fader.CrossFadeReStart(span, this.gameObject, ScenarioObject, StoryImage, NextStoryImage);
            InitStep(Step.CrossFade);
        }
    }

    private void InitVoice(int v)
    {
        if(v != LastVoice)
        {
            LastVoice = VoiceCount;
            VoiceCount = v;

            int no = SCENARIO[this.PageCount][this.VoiceCount];
            AudioClip voice = Managers.DownLoader.GetAudioClip(no);
            NarrationVoice.clip = voice;
            NarrationVoice.PlayDelayed(0.3f);
        }
    }

    public void GoToCalibration()
    {
        if (BgmSound.isPlaying)
        {
            BgmSound.Stop();
        }
        // Hides the title GUI before calibration takes over the view.
        Managers.GUICanvas.SetActive(false);
        Managers.CalibrationScreennMag.StartScreen();
    }

    public void UpdatePage()
    {
        // Setting the count to the row length makes the next voice fall past the end, so the
        // forced update moves to the next page or to the fade-out.
        this.VoiceCount = SCENARIO[this.PageCount].Length;
        UpdatePageAndVoice(true);
    }

    public void OnFadeEnded()
    {
        if (this.NowStep == Step.FadeIn)
        {
            InitStep(Step.Scenario);
        }
        else if (this.NowStep == Step.CrossFade)
        {
            InitStep(Step.Scenario);
        }
        else if (this.NowStep == Step.FadeOut)
        {
            InitStep(Step.VRWait);
        }

    }
}
