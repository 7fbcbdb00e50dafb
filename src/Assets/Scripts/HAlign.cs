/*
 * Stretches local x from a 4:3 layout to the current Globals.aspect, times Position: x of 1 at
 * aspect 1.5 becomes 1.125.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class HAlign : UnityEngine.MonoBehaviour
{
    public float Position = 1;
    public virtual void Awake()
    {
        UnityEngine.Vector3 position = this.transform.localPosition;
        position.x = ((position.x / 1.3333333f) * Globals.aspect) * Position;
        this.transform.localPosition = position;
    }
    public virtual void Main()
    {
    }
}
