/*
 * Destroys the object in Awake, before its Start runs, when Globals.NookBuild is set.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DestroyOnNook : MonoBehaviour
{
    public DestroyOnNook()
    {
    }
    public void Awake()
    {
        if (Globals.NookBuild)
            UnityEngine.Object.Destroy(gameObject);
    }
    public void Main()
    {
    }
}
