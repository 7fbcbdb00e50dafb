/*
 * Plays the intro sequence and then loads "level2". Start runs a timed script: music fades in, the
 * camera fades in and the object is raised to 1.5. After 1.5 s an end sound plays, then the camera
 * fades out and the music fades. Meanwhile FixedUpdate drops the object under simulated gravity
 * and bounces it off y = 0. Finished is reached either at the end of Start or by the first tap or
 * mouse press, and the clicked flag stops the bouncing and input checks once it runs.
 */
using UnityEngine;
using System.Collections;

public class MainIntroScript : MonoBehaviour
{

    /// <summary>
    /// Vertical speed in units per second; FixedUpdate lowers it by 0.12 every step.
    /// </summary>
    public float vel = 0;
    public GameObject cam;
    public GameObject LoadingScreen;
    public AudioClip boomsound, endSound;
    public GameObject cover;
    public bool clicked = false;

    /// <summary>
    /// Lowers volume 0.0625 every 0.03125 s, so 16 steps take about 0.5 s; volume stays scaled to
    /// half of the shared music multiplier.
    /// </summary>
    public virtual IEnumerator FadeMusicOut()
    {
        float v = 1;
        while (v > 0)
        {
            yield return new WaitForSeconds(0.03125f);
            v -= 0.0625f;
            audio.volume = v * MusicScript.multiplier * 0.5f;
        }
    }

    /// <summary>
    /// Raises volume in 0.125 steps, about 0.25 s in all, clamping at 1 before scaling.
    /// </summary>
    public virtual IEnumerator FadeMusicIn()
    {
        float v = 0;
        while (v < 1)
        {
            yield return new WaitForSeconds(0.03125f);
            v += 0.125f;
            if (v > 1) 
                v = 1;
            audio.volume = v * MusicScript.multiplier * 0.5f;
        }
    }

    public virtual IEnumerator Start()
    {
        // Sets 60 physics steps per second, so the 0.12 speed loss in FixedUpdate amounts to about
        // 7.2 units per second squared.
        Time.fixedDeltaTime = 1.0f / 60.0f;
        audio.volume = 0;

        yield return new WaitForSeconds(0.3f);
        StartCoroutine(FadeMusicIn());
        audio.Play();
        cam.BroadcastMessage("FadeIn");

        Vector3 f = transform.position;
        f.y = 1.5f;
        transform.position = f;

        yield return new WaitForSeconds(1.5f);
        audio.PlayOneShot(endSound);

        yield return new WaitForSeconds(Globals.FadeOutTime);
        cam.BroadcastMessage("FadeOut");
        StartCoroutine(FadeMusicOut());

        yield return new WaitForSeconds(1.0f);

        StartCoroutine(Finished());

    }


    public virtual void FixedUpdate()
    {
        if (cover)
            Destroy(cover);

        if (!clicked)
        {
            vel -= 0.12f;
            Vector3 f2 = transform.position;
            f2.y = transform.position.y + Time.deltaTime * vel;
            transform.position = f2;

            if (transform.position.y < 0.0f)
            {
                Vector3 f3 = transform.position;
                f3.y = 0.0f;
                transform.position = f3;

                // Reflects the speed and keeps 40%, so a landing at -5 rebounds at 2; the boom
                // plays only while rebounds exceed 0.2, which silences the final small bounces.
                vel = -(vel * 0.4f);

                if (vel > 0.2f)
                    audio.PlayOneShot(boomsound);

            }

            if (Input.touchCount > 0 || Input.GetMouseButton(0))
                if(!clicked)
                    StartCoroutine(Finished());

        }

    }

    public virtual IEnumerator Finished()
    {
        // Slows physics to four steps per second, and y = 100 moves the object out of view while
        // the loading screen is shown.
        Time.fixedDeltaTime = 1.0f / 4.0f;
        audio.volume = 0;
        audio.Stop();
        clicked = true;
        Vector3 f = transform.position;
        f.y = 100;
        transform.position = f;
        vel = 0;

        cam.BroadcastMessage("ForceIn");
        cam.BroadcastMessage("FadeIn");

        //load the next level
        GameObject load = (GameObject)Instantiate(LoadingScreen);
        Vector3 f2 = load.transform.position;
        f2.z = -5.0f;
        load.transform.position = f2;

        yield return new WaitForSeconds(0.1f);
        Application.LoadLevel("level2");


    }
}
