/*
 * Spawns a piece that spins at a random rate, grows and drifts upward and sideways. Gravity pulls
 * it back down, and its z stays at 2.
 */
using UnityEngine;

public class MatchedScript : MonoBehaviour
{

    public Vector3 force;
    public float rot = 0;
    public float inc;
    public float timer = 0;

    // Use this for initialization
    public virtual void Start()
    {
        force.x = Random.Range(-0.2f, 0.2f);
        force.y = Random.Range(0.1f, 0.2f);
        inc = Random.Range(0.1f, 1.0f);

    }

    // Update is called once per frame
    public virtual void Update()
    {
        timer += Time.deltaTime;
        // A zero rotation is drawn again, so the first Update picks a spin of up to ±400 degrees
        // per second.
        if (rot == 0)
            rot = Random.Range(-1f, 1f) * 400;
        transform.Rotate(0, 0, rot * Time.deltaTime);


        transform.position = transform.position + force * Time.deltaTime * 5;
        transform.localScale = transform.localScale * (1 + inc * Time.deltaTime);


        Vector3 f = transform.position;
        f.z = 2;
        transform.position = f;

        // Pulls the vertical drift down by 0.5 per second; a starting 0.15 turns downward after
        // 0.3 s.
        force.y = force.y - (0.5f * Time.deltaTime);

    }
}
