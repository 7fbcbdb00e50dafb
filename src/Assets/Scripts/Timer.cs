/*
 * Tracks a countdown against GameBoard.GameTime and shows its progress as a sprite-sheet frame by
 * rewriting the mesh's UVs. SetTimer records the start and end times. FixedUpdate maps the elapsed
 * fraction to a frame, from 0 at the start to 12 at EndTime, and SetSprite computes that frame's
 * UV rectangle. MainUpdate can also cycle frames at framerate and destroy the object when it is
 * far from the camera. It is not a Unity message, so it runs only when called from outside.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class Timer : MonoBehaviour
{
    public int spriteID;
    public int spriteWidth = 32;
    public int spriteHeight = 32;
    public int textureWidth = 1024;
    public int textureHeight = 1024;
    public Vector2[] uvs = new Vector2[4];
    public int startFrame = 1;
    public int endFrame = 7;
    public bool pingpong;
    public bool animating;
    public float framerate = 15;
    public float pixelWidth;
    public float pixelHeight;
    public float destroyDistance = 1;
    public bool autodestroy;
    public bool DisplaySprite = true;
    public float EndTime;
    public float StartTime;
    private float dt;
    public int animdir = 1;
    public static string TimeString(float time)
    {
        // Fractions of a second are dropped and seconds are padded to two digits, e.g. 125.7 gives
        // "2:05".
        var totalSeconds = (int)time;
        var minutes = totalSeconds / 60;
        var seconds = totalSeconds % 60;
        var text = seconds.ToString();
        if (seconds < 10)
            text = "0" + text;
        return minutes + ":" + text;
    }
    public void SetTimer(float time)
    {
        EndTime = GameBoard.GameTime + time;
        StartTime = GameBoard.GameTime;
    }
    public float GetTimeLeft()
    {
        var timeLeft = EndTime - GameBoard.GameTime;
        // Clamped so an expired timer reports 0 instead of a negative value.
        if (!(timeLeft >= 0)) timeLeft = 0;
        return timeLeft;
    }
    public void FixedUpdate()
    {
        // An EndTime of 0 means no timer has been set, so the sprite is left alone.
        if (EndTime != 0)
        {
            var duration = EndTime - StartTime;
            var fraction = (GameBoard.GameTime - StartTime) / duration;
            // Example: with start 10, end 40 and GameTime 25, the fraction is 0.5 and the frame is
            // 6.
            SetSprite((int)(fraction * 12));
        }
    }
    public void Start()
    {
        // A hidden timer is moved far below instead of being disabled, so its countdown keeps
        // updating.
        if (!DisplaySprite)
        {
            var position = transform.position;
            position.y = -1000;
            transform.position = position;
        }
        // The real texture size replaces the serialized defaults, and the per-pixel steps are its
        // reciprocals.
        textureWidth = renderer.material.mainTexture.width;
        textureHeight = renderer.material.mainTexture.height;
        pixelWidth = 1f / textureWidth;
        pixelHeight = 1f / textureHeight;
        var mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        mesh.uv = uvs;
        SetSprite(spriteID);
    }
    public void MainUpdate()
    {
        // Destroys the object once it is more than destroyDistance from the main camera on x or y.
        if (autodestroy)
            if (Mathf.Abs(Camera.main.transform.position.x - transform.position.x) > destroyDistance || !(Mathf.Abs(Camera.main.transform.position.y - transform.position.y) <= destroyDistance))
                UnityEngine.Object.Destroy(gameObject);
        if (!animating) return;
        dt += Time.deltaTime;
        // Frames step at most once per interval, e.g. every 1/15 s at framerate 15. dt resets to 0
        // rather than carrying over the remainder.
        if (dt <= 1 / framerate) return;
        spriteID += animdir;
        if (pingpong)
        {
            // In pingpong mode the direction reverses on reaching either end frame. Otherwise
            // frames wrap, e.g. past endFrame 7 back to startFrame 1.
            if (spriteID == startFrame || spriteID == endFrame)
                animdir = (-animdir);
        }
        else if (spriteID > endFrame)
            spriteID = startFrame;
        else if (spriteID < startFrame)
            spriteID = endFrame;
        SetSprite(spriteID);
        dt = 0;
    }
    public void SetSprite(int i)
    {
        spriteID = i;
        // Frames run left to right in rows of textureWidth / spriteWidth. For example, 1024 / 32
        // gives 32 per row, and frame 3 spans u 0.09375 to 0.125 and v 0 to 0.03125.
        var row = i / (textureWidth / spriteWidth);
        var u1 = i * pixelWidth * spriteWidth % textureWidth;
        var v1 = row * pixelHeight * spriteHeight;
        var u2 = u1 + spriteWidth * pixelWidth;
        var v2 = v1 + spriteHeight * pixelHeight;
        // The four UVs are assigned in order to the mesh's vertices, so the mesh must have exactly
        // four.
        uvs[0] = new Vector2(u1, v1);
        uvs[1] = new Vector2(u2, v1);
        uvs[2] = new Vector2(u1, v2);
        uvs[3] = new Vector2(u2, v2);
        var mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        mesh.uv = uvs;
    }
    public void Main()
    {
    }
}
