/*
 * Plays an optional logo sound, ignoring a null clip, and on NextScreen hides the logo screen and
 * starts the loading screen through TitleManager.
 */
using UnityEngine;

public class LogoScreenManager : MonoBehaviour
{
    private AudioSource audioSource;

    public TitleManager Managers;

    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayLogoSound(AudioClip audioClip)
    {
        if(audioClip != null)
        {
            audioSource.clip = audioClip;
            audioSource.Play();
        }
    }

    public void StartScreen()
    {
    }

    public void NextScreen()
    {
        Managers.LogoScreen.SetActive(false);
        Managers.LoadingScreenMag.StartScreen();
    }
}
