/*
 * Once at start, shifts the object's local position by movement when IAP.MoreLevelsAvailable()
 * returns true.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DemoOKMove : MonoBehaviour
{
    public Vector3 movement;
    public DemoOKMove()
    {
    }
    public void Start()
    {
        if (IAP.MoreLevelsAvailable())
            transform.localPosition += movement;
    }
    public void Main()
    {
    }
}
