using UnityEngine;

public class PlayButtonBob : MonoBehaviour
{

    public Vector3 startScale;
    // Use this for initialization
    public virtual void Start()
    {
        startScale = transform.localScale;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // Pulses between 1.04 and 1.06 of the starting scale, about once per second.
        transform.localScale = startScale * (1.05f + Mathf.Sin(Time.time * 6) * 0.01f);
    }

    public virtual void OnClicked()
    {

    }
}
