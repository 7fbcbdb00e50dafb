/*
 * Puts a given texture on the material of this object's renderer.
 */
using System;
using UnityEngine;

[Serializable]
public class HintPictureSet:MonoBehaviour
{
    public virtual void OnSetTexture(Texture texture)
    {
        this.renderer.material.mainTexture=texture;
    }
    public virtual void Main(){}
}
