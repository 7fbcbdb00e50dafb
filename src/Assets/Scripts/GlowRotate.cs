/*
 * Spins an object at a steady rate and, once a target is attached, makes it follow that target's x
 * and y; runs in the editor too.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
[UnityEngine.ExecuteInEditMode()]
public class GlowRotate : UnityEngine.MonoBehaviour
{
    public UnityEngine.Vector3 rotation;
    public UnityEngine.Vector3 offset;
    public bool isParent;
    public float timer;
    public UnityEngine.GameObject attached;
    public virtual void Start()
    {
    }
    public virtual void Attach(UnityEngine.GameObject go)
    {
        attached = go;
    }
    public virtual void Update()
    {
        timer += UnityEngine.Time.deltaTime;
        // Resetting the angles each frame and then rotating by rotation * timer gives an absolute
        // angle: rotation.z of 90 after 2 s gives 180 degrees.
        this.transform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
        if (attached)
        {
            UnityEngine.Vector3 positionX = this.transform.localPosition;
            // The target's world x and y are copied into this object's local position; z is left
            // as it was.
            positionX.x = attached.transform.position.x;
            this.transform.localPosition = positionX;
            UnityEngine.Vector3 positionY = this.transform.localPosition;
            positionY.y = attached.transform.position.y;
            this.transform.localPosition = positionY;
        }
        else if (isParent)
        {
            // With no target, either never set or destroyed, an isParent object removes itself.
            UnityEngine.Object.Destroy(this.gameObject);
        }
        this.transform.Rotate(rotation * timer);
    }
    public virtual void Main()
    {
    }
}
