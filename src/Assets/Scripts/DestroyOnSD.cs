/*
 * Does nothing: its Awake is empty, so this script never destroys the object.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DestroyOnSD : MonoBehaviour
{
    public DestroyOnSD()
    {
    }
    public void Awake()
    {
    }
    public void Main()
    {
    }
}
