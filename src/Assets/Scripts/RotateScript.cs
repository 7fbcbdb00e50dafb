using UnityEngine;

/// <summary>
/// Also runs in the editor, so the spin can be previewed.
/// </summary>
[ExecuteInEditMode]
public class RotateScript : MonoBehaviour
{

    public Vector3 rotateSpeed;

    // Update is called once per frame
    public virtual void Update()
    {
        // rotateSpeed is in degrees per second on each axis.
        transform.Rotate(rotateSpeed * Time.deltaTime);
    }
}
