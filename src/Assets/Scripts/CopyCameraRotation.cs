/*
 * Each frame sets this object's local rotation to the world rotation of copy, which must be
 * assigned.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class CopyCameraRotation : MonoBehaviour
{
    public GameObject copy;
    public void Start()
    {
    }
    public void Update()
    {
        transform.localRotation = copy.transform.rotation;
    }
    public void Main()
    {
    }
}
