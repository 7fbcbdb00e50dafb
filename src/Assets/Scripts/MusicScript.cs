/*
 * Static access to the one looping music track. Each scene's MusicScript.Start finds an object
 * named "MusicTrack" and renames it so later lookups skip it. It plays only when autoPlay and
 * MusicEnabled are both set. Load stops and destroys the current track, then adds the next scene,
 * whose Start picks up the new track.
 */
using UnityEngine;
using System.Collections;


public class MusicScript : MonoBehaviour
{

    [System.NonSerialized]
    public static AudioSource staticAudio;
    [System.NonSerialized]
    public static GameObject staticGameObject;
    [System.NonSerialized]
    public static bool disturbmusic;
    [System.NonSerialized]
    public static bool MusicEnabled;

    /// <summary>
    /// Upper limit on music volume; SetVolume and the fades multiply their 0 to 1 level by it.
    /// </summary>
    [System.NonSerialized]
    public static float multiplier = 0.56f; //From 0 - 1

    [System.NonSerialized]
    public static bool autoPlay = false;

    public virtual void Awake()
    {

        audio.volume = multiplier;
    }

    // Use this for initialization
    public virtual void Start()
    {
        staticGameObject = GameObject.Find("MusicTrack");
        if (staticGameObject)
        {
            staticGameObject.name = "music";

            staticAudio = (AudioSource)staticGameObject.GetComponent(typeof(AudioSource));
            staticAudio.loop = true;
            if (autoPlay && MusicEnabled)
                    staticAudio.Play();
        }
    }

    public static void SetVolume(float i)
    {
        if (staticAudio)
            staticAudio.volume = i * multiplier;
    }

    public static void Stop()
    {
        if (staticAudio)
            staticAudio.Stop();
    }

    public static void Play()
    {
        if (staticAudio && MusicEnabled)
            if(!staticAudio.isPlaying)
                staticAudio.Play();
    }

    public static void Disturb()
    {
        disturbmusic = true;
    }

    /// <summary>
    /// Fades over 12 steps of 0.03125 s, about 0.375 s, then destroys the track. Disturb cuts the
    /// fade short and mutes it at once.
    /// </summary>
    public virtual IEnumerator FadeOut()
    {
        float v = 1;
        MainGame.playingtrack = -10;
        disturbmusic = false;
        while (v > 0 && !disturbmusic)
        {
            yield return new WaitForSeconds(0.03125f);
            v -= 1.0f / 12.0f;
            if (disturbmusic)
                v = 0;
            staticAudio.volume = v * multiplier;
        }
        if (disturbmusic)
            staticAudio.volume = v * multiplier;

        if (staticGameObject)
            Destroy(staticGameObject);
    }

    public static void FadeMusicOut()
    {
        if (staticGameObject)
            staticGameObject.BroadcastMessage("FadeOut");
    }

    public static void Load(string scene)
    {
        Load(scene, true);
    }

    /// <summary>
    /// The play flag is stored in autoPlay before the scene loads, so the incoming scene's Start
    /// decides whether to play; setting disturbmusic ends any fade in progress.
    /// </summary>
    public static void Load(string scene, bool play)
    {
        autoPlay = play;
        if (staticGameObject)
            staticAudio.Stop();
        disturbmusic = true;
        if (staticGameObject)
            Destroy(staticGameObject);

        Application.LoadLevelAdditive(scene);
    }

}
