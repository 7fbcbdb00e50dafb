using UnityEngine;

public class NookAdjust : MonoBehaviour
{

    public Vector3 Move;
    public Vector3 Scale;

    public virtual void Awake()
    {

        float aspectChange = (Globals.aspect - 1.5f) * 1.4f;

        if (Globals.aspect > 1.5f)
        {
            transform.localPosition = transform.localPosition + Move * (1 + aspectChange);

            if (Scale.x > 0.01f)
            {
                float tempy = transform.localScale.x * Scale.x;
                Vector3 f = transform.localScale;
                f.x = tempy;
                transform.localScale = f;

                tempy = transform.localScale.y * Scale.y;
                Vector3 f2 = transform.localScale;
                f2.y = tempy;
                transform.localScale = f2;

                tempy = transform.localScale.z * Scale.z;
                Vector3 f3 = transform.localScale;
                f3.z = tempy;
                transform.localScale = f3;
            }
        }
    }
}
