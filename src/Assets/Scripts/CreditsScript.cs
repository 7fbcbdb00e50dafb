/*
 * Builds the credits text and writes it into the object's TextMesh every frame. ExecuteInEditMode
 * makes the text show in the editor too. The object needs a TextMesh component, otherwise setting
 * text throws.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
[ExecuteInEditMode]
public class CreditsScript : MonoBehaviour
{
    public CreditsScript()
    {
    }
    public void Update()
    {
        var text = "Producer/Designer:  Alex Morgan\n\n\n";
        text += "Programmer:  Chris Dalton\n\n\n";
        text += "Artists:\n\nSam Fletcher, Robin Hale\n\n\n";
        text += "Music:  Lee Hartwell\n\n\n";
        text += "Sound Engineer:  Alex Morgan\n\n\n";
        text += "Testers:\n\nKim Barrow, Jo Lennard\n\nPat Quinlan, Dana Ashby";
        ((TextMesh)GetComponent(typeof(TextMesh))).text = text;
    }
    public void Main()
    {
    }
}
