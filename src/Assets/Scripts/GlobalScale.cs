/*
 * In the editor, keeps this object's world scale equal to Scale whatever its parent's scale is; in
 * play mode it switches itself off on its first Update.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
[UnityEngine.ExecuteInEditMode()]
public class GlobalScale : UnityEngine.MonoBehaviour
{
    public UnityEngine.Vector3 Scale;
    public GlobalScale()
    {
        Scale = new UnityEngine.Vector3(1, 1, 1);
    }
    public virtual void Update()
    {
        if (UnityEngine.Application.isPlaying)
        {
            this.enabled = false;
        }
        else
        {
            // Detaching first makes localScale equal the world scale; reattaching then keeps that
            // world scale.
            UnityEngine.Transform parent = this.transform.parent;
            this.transform.parent = null;
            this.transform.localScale = Scale;
            this.transform.parent = parent;
        }
    }
    public virtual void Main()
    {
    }
}
