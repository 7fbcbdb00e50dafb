/*
 * Sets the text of the TextMesh on this same object.
 */
using System;
using UnityEngine;

[Serializable]
public class HintText:MonoBehaviour
{
    public virtual void SetText(String text)
    {
        ((TextMesh)GetComponent(typeof(TextMesh))).text = text;
    }
    public virtual void Main(){}
}
