/*
 * Runs a short intro scene. Start fades the music in, signals the camera, waits, plays a closing
 * sound while fading out, and then calls Finished, which loads level2. A touch or left click
 * during the intro calls Finished early.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class TaldaVikScript : MonoBehaviour
{
    public float vel;
    public GameObject cam;
    public GameObject LoadingScreen;
    public AudioClip boomsound;
    public AudioClip endSound;
    public GameObject cover;
    public bool clicked;
    
    public TaldaVikScript()
    {
    }
    public IEnumerator FadeMusicOut()
    {
        // Volume drops by 1/16 every 1/32 s and reaches zero after 16 steps, about half a second.
        // The 0.5 factor caps music at half of MusicScript.multiplier.
        var v = 1f;
        while (v > 0)
        {
            yield return new WaitForSeconds(0.03125f);
            v -= 0.0625f;
            audio.volume = v * MusicScript.multiplier * 0.5f;
        }
    }
    public IEnumerator FadeMusicIn()
    {
        // Volume rises by 1/8 per step and reaches full after 8 steps, about a quarter second. v
        // is clamped at 1 so the last step cannot overshoot.
        var v = 0f;
        while (v < 1)
        {
            yield return new WaitForSeconds(0.03125f);
            v += 0.125f;
            if (!(v <= 1)) v = 1;
            audio.volume = v * MusicScript.multiplier * 0.5f;
        }
    }
    public IEnumerator Start()
    {
        Time.fixedDeltaTime = 0.016666668f;
        // Volume is zeroed before the first wait, so playback started later begins silent and the
        // fade-in takes over from there.
        audio.volume = 0;
        yield return new WaitForSeconds(0.3f);
        StartCoroutine_Auto(FadeMusicIn());
        audio.Play();
        cam.BroadcastMessage("FadeIn");
        var position = transform.position;
        position.y = 1.5f;
        transform.position = position;
        yield return new WaitForSeconds(1);
        audio.PlayOneShot(endSound);
        cam.BroadcastMessage("FadeOut");
        StartCoroutine_Auto(FadeMusicOut());
        yield return new WaitForSeconds(1);
        StartCoroutine_Auto(Finished());
    }
    public void FixedUpdate()
    {
        if (cover)
            UnityEngine.Object.Destroy(cover);
        // Finished sets clicked before its first yield, so after one click this branch no longer
        // starts it again.
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
            if (!clicked)
                StartCoroutine_Auto(Finished());
    }
    public IEnumerator Finished()
    {
        // From here on, physics steps run only four times a second.
        Time.fixedDeltaTime = 0.25f;
        audio.volume = 0;
        audio.Stop();
        clicked = true;
        vel = 0;
        yield return new WaitForSeconds(0.1f);
        Application.LoadLevel("level2");
    }
    public void Main()
    {
    }
}
