/*
 * Keeps the camera's orientation and size fixed every frame after other updates have run. It adds
 * a 90-degree turn when Globals.rotateCamera is set and a 180-degree turn while flipped. It also
 * holds MainGame.BackgroundObject upright and centred on that object's parent. setTarget moves the
 * camera sideways on request.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class CameraMove : MonoBehaviour
{
    public bool flipped;
    public float targetx;
    public Quaternion startrot;
    public Transform starttransform;
    public int defaultAc = 1;
    
    public CameraMove()
    {
        targetx = (-5);
    }
    public void setTarget(float x)
    {
        targetx = x;
        var position = transform.position;
        // The camera sits half a unit to the right of the target, e.g. setTarget(-5) puts it at x
        // = -4.5.
        position.x = x + 0.5f;
        transform.position = position;
    }
    public void Start()
    {
        startrot = transform.rotation;
        starttransform = transform;
    }
    public void LateUpdate()
    {
        // Rotation is reset before the turns below are applied, so they don't add up from one
        // frame to the next.
        transform.rotation = Quaternion.identity;
        if (Globals.rotateCamera)
            transform.Rotate(0, 0, 90);
        float ac = Input.acceleration.y;
        if (Application.isEditor)
            ac = defaultAc;
        ac = 1;
        // Between -0.25 and 0.25 neither branch fires, so flipped keeps its last value.
        if (!(ac <= 0.25f)) flipped = false;
        if (!(ac >= (-0.25f))) flipped = true;
        if (flipped)
            transform.Rotate(0, 0, 180);
        Camera.main.orthographicSize = 0.5f;
        if (MainGame.BackgroundObject)
        {
            // The background's rotation is cleared so it stays upright whatever turn the camera
            // took. Its x and y then follow its parent while z is kept, so the background must
            // have a parent.
            MainGame.BackgroundObject.transform.rotation = Quaternion.identity;
            var position = MainGame.BackgroundObject.transform.position;
            position.x = MainGame.BackgroundObject.transform.parent.position.x;
            MainGame.BackgroundObject.transform.position = position;
            position = MainGame.BackgroundObject.transform.position;
            position.y = MainGame.BackgroundObject.transform.parent.position.y;
            MainGame.BackgroundObject.transform.position = position;
        }
    }
    public void Main()
    {
    }
}
