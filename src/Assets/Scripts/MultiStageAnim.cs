/*
 * Interpolates local position and, optionally, scale from start to end values after a delay. Once
 * t reaches 1 it stops writing, so other code may then move the object.
 */
using UnityEngine;

public class MultiStageAnim : MonoBehaviour
{
    public float StartTime;

    public float AnimLength;

    public bool DoPosition = true;
    public Vector3 StartPosition;
    public Vector3 EndPosition;

    public bool DoScale = false;
    public Vector3 StartScale;
    public Vector3 EndScale;
    private float StartedTime;
    public bool FitToAspect = false;

    /// <summary>
    /// A non-zero value replaces every instance's own start time, so they all run on one shared
    /// clock.
    /// </summary>
    [System.NonSerialized]
    public static float startTime = 0;


    // Use this for initialization
    public virtual void Start()
    {
        StartedTime = Time.time;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        if(startTime != 0)
            StartedTime = startTime;
        
        // Normalised progress: with StartTime 0.5 and AnimLength 2, at 1.5 s t is 0.5; before the
        // delay t is 0 and nothing is written.
        float t = (Time.time - StartedTime - StartTime) / AnimLength;
        if (t > 1)
            t = 1;
        if (t < 0) 
            t = 0;

        if (t > 0 && !finished)
        {

            if (DoPosition)
                transform.localPosition = StartPosition * (1 - t) + EndPosition * t;

            // FitToAspect scales relative to a 4:3 screen, multiplying by Globals.aspect /
            // 1.33333.
            if (DoScale)
                if(!FitToAspect)
                    transform.localScale = StartScale * (1 - t) + EndScale * t;
                else
                    transform.localScale = (StartScale * (1 - t) + EndScale * t) / 1.33333f * Globals.aspect;

            if (!finished && t >= 1)
                finished = true;
        }

        if (t < 0)
            t = 0;
    }

    private bool finished = false;
}
