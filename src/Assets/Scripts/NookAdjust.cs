/*
 * On screens wider than 3:2 it moves the object by Move, grown with extra width, and may multiply
 * its scale per axis.
 */
using UnityEngine;

public class NookAdjust : MonoBehaviour
{

    public Vector3 Move;
    public Vector3 Scale;

    public virtual void Awake()
    {

        // At 16:9 (about 1.778) this is 0.389, so Move is applied times 1.389.
        float aspectChange = (Globals.aspect - 1.5f) * 1.4f;

        if (Globals.aspect > 1.5f)
        {
            transform.localPosition = transform.localPosition + Move * (1 + aspectChange);

            // A Scale.x near zero means no scaling, so an unset Scale leaves the size unchanged.
            if (Scale.x > 0.01f)
            {
                Vector3 f = transform.localScale;
                f.x *= Scale.x;
                transform.localScale = f;

                Vector3 f2 = transform.localScale;
                f2.y *= Scale.y;
                transform.localScale = f2;

                Vector3 f3 = transform.localScale;
                f3.z *= Scale.z;
                transform.localScale = f3;
            }
        }
    }
}
