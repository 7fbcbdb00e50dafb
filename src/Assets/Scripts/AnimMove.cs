/*
 * Moves the object at a constant velocity, given by movement in units per second.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class AnimMove : MonoBehaviour
{
    public Vector3 movement;
    public AnimMove()
    {
    }
    public void Update()
    {
        // Translate works along the object's own axes by default, so the direction of movement
        // follows its rotation.
        transform.Translate(movement * Time.deltaTime);
    }
    public void Main()
    {
    }
}
