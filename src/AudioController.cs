/*
 * Gives the scene one place to play six fixed sound effects. Awake creates one AudioSource per
 * assigned clip on this GameObject, and each play method starts its matching source. The play
 * methods depend on Awake having already run.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {

    public AudioClip steamClip;
    public AudioClip wooshClip;
    public AudioClip twang1Clip;
    public AudioClip twang2Clip;
    public AudioClip twang3Clip;
    public AudioClip swishClip;

    AudioSource steamSource;
    AudioSource wooshSource;
    AudioSource twang1Source;
    AudioSource twang2Source;
    AudioSource twang3Source;
    AudioSource swishSource;

    /// <summary>
    /// Each AudioSource is created non-looping, silent on awake, at volume 0.7.
    /// </summary>
    void Awake () {
        steamSource = AddAudio(steamClip, false, false, 0.7f);
        wooshSource = AddAudio(wooshClip, false, false, 0.7f);
        twang1Source = AddAudio(twang1Clip, false, false, 0.7f);
        twang2Source = AddAudio(twang2Clip, false, false, 0.7f);
        twang3Source = AddAudio(twang3Clip, false, false, 0.7f);
        swishSource = AddAudio(swishClip, false, false, 0.7f);
    }

    void Start () {

    }

    public void playSteam()
    {
        steamSource.Play();
    }

    public void playWoosh()
    {
        wooshSource.Play();
    }

    public void playTwang1()
    {
        twang1Source.Play();
    }

    public void playTwang2()
    {
        twang2Source.Play();
    }

    public void playTwang3()
    {
        twang3Source.Play();
    }

    public void playSwish()
    {
        swishSource.Play();
    }

    /// <summary>
    /// Each call adds another AudioSource component to the GameObject, so calling it again does not
    /// replace an earlier source.
    /// </summary>
    public AudioSource AddAudio(AudioClip clip, bool loop = false, bool playAwake = false, float vol = 0.7f)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.playOnAwake = playAwake;
        source.volume = vol;
        return source;
    }

    void Update () {

    }
}
