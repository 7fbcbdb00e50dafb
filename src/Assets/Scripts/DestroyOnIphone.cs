/*
 * Destroys the object at start on every device where Globals.isTablet is false.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DestroyOnIphone : MonoBehaviour
{
    public DestroyOnIphone()
    {
    }
    public void Start()
    {
        if (!Globals.isTablet)
            UnityEngine.Object.Destroy(gameObject);
    }
    public void Main()
    {
    }
}
