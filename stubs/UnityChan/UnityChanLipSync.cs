// Stands in for Unity-chan's lip sync script: it plays its clip through the object's AudioSource.
// The mouth's movement, which follows the voice while isSyncActive, is not rebuilt.
using UnityEngine;

public class UnityChanLipSync : MonoBehaviour
{
    public AudioClip audioClip;
    public bool isTalking;
    public bool isSyncActive;

    public void Play()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = audioClip;
        source.Play();
        isTalking = true;
    }

    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
    }
}
