/*
 * Waits for the wearer to hold the head level, then plays a chain of voice clips and, once the
 * chain ends, loads the next scene. Update drives UpdateCallibration only while Managers is set
 * and JalbevikUtility.isGamebObjectActive reports Managers.CardBoardMain; tilt is read from the
 * head's forward.y and up.x. PlaySound stores which clip is playing, and when a clip finishes
 * EndSound picks the next step from that stored status: OKEY leads to COUTING, COUTING to READY,
 * and READY to scene loading, while CANCEL ends the chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CallibratePosture : MonoBehaviour
{
    public TitleManager Managers;

    public GameObject HMDScreen;
    public GameObject SceneLoadingScreen;

    private AudioSource VoiceAudio;

    /// <summary>
    /// Values double as clip indices passed to DownLoader.GetAudioClip.
    /// </summary>
    private enum SoundStatus
    {
        NONE = -1,
        COUTING = 5,
        OKEY = 6,
        CANCEL = 7,
        READY = 8
    }

    /// <summary>
    /// Starting needs both tilts at or below 0.2, while cancelling needs one above 0.5, so small
    /// wobble between the two limits does not flip the state; for example a forward.y of 0.3
    /// neither starts nor cancels.
    /// </summary>
    private const float ABS_START_CALLIBRATE_ROTATE = 0.2f;
    private const float ABS_CHEACK_CALLIBRATE_ROTATE = 0.5f;

    private bool callibrating = false;
    private bool finishCallibrating = false;
    private bool playSound = false;
    private SoundStatus soundStatus = SoundStatus.NONE;
    private CardboardHead head = null;

    // Use this for initialization
    void Start()
    {
        VoiceAudio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Managers != null && JalbevikUtility.isGamebObjectActive(Managers.CardBoardMain))
        {
            UpdateCallibration();
        }
    }

    public void StartScreen()
    {
        Managers.CalibrationScreen.SetActive(true);
        Managers.NormalCamera.SetActive(false);
        Managers.CardBoardMain.SetActive(true);
        Cardboard.SDK.VRModeEnabled = GlobalSettings.GetVRMode();
    }

    private void UpdateCallibration()
    {

        // Once finishCallibrating is set at the end of the counting clip, posture is no longer
        // checked and only the clip chain continues.
        if (!finishCallibrating)
        {

            head = Cardboard.Controller.Head;

            float absCheckForward = Mathf.Abs(head.transform.forward.y);
            float absCheckUp = Mathf.Abs(head.transform.up.x);

            if (!callibrating)
            {
                if (absCheckForward <= ABS_START_CALLIBRATE_ROTATE &&
                   absCheckUp <= ABS_START_CALLIBRATE_ROTATE
                )
                {
                    callibrating = true;
                    PlaySound(SoundStatus.OKEY);
                }
            }
            else
            {
                if (absCheckForward > ABS_CHEACK_CALLIBRATE_ROTATE
                    || absCheckUp > ABS_CHEACK_CALLIBRATE_ROTATE
                    )
                {
                    callibrating = false;
                    PlaySound(SoundStatus.CANCEL);
                }
            }
        }

        // A clip counts as ended only after PlaySound set playSound and the source has stopped, so
        // EndSound fires once per clip.
        if (!VoiceAudio.isPlaying && playSound)
        {
            playSound = false;
            EndSound();
        }
    }

    private void PlaySound(SoundStatus soundStatus)
    {
        playSound = true;
        this.soundStatus = soundStatus;
        AudioClip voice = Managers.DownLoader.GetAudioClip((int)soundStatus);
        VoiceAudio.clip = voice;
        VoiceAudio.Play();
    }

    private void EndSound()
    {
        switch (soundStatus)
        {
            case SoundStatus.OKEY:
                PlaySound(SoundStatus.COUTING);
                break;
            case SoundStatus.COUTING:
                finishCallibrating = true;
                PlaySound(SoundStatus.READY);
                break;
            case SoundStatus.CANCEL:
                break;
            case SoundStatus.READY:
                HMDScreen.SetActive(false);
                SceneLoadingScreen.SetActive(true);
                StartCoroutine(LoadSceneAsync());
                break;
        }
    }

    private IEnumerator LoadSceneAsync()
    {
        // Begin to load the Scene you specify
        BindVoidManager.NextScene = "Main";
        AsyncOperation asyncLoading = SceneManager.LoadSceneAsync("BindVoid", LoadSceneMode.Single);

        yield return asyncLoading;
    }
}
