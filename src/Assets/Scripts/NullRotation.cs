/*
 * Each physics step it clears the world rotation and follows the main camera's x and y, keeping
 * its own z.
 */
using UnityEngine;

public class NullRotation : MonoBehaviour
{
    public virtual void FixedUpdate()
    {
        if (Camera.main)
        {
            transform.rotation = Quaternion.identity;
            Vector3 f = transform.position;
            f.x = Camera.main.transform.position.x;
            transform.position = f;
            Vector3 f2 = transform.position;
            f2.y = Camera.main.transform.position.y;
            transform.position = f2;
        }
    }
}
