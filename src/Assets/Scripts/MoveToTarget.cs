/*
 * Flies the object toward the "MagicCounter" object and credits one unit of magic to the game
 * board when it arrives.
 */
using UnityEngine;

public class MoveToTarget : MonoBehaviour
{

    public GameObject targetGameObject;
    public GameBoard GameBoardScript;
    public Vector3 targetPos;
    private float dt;
    private float dist;
    private Vector3 dif;
    public bool died = false;

    // Use this for initialization
    public virtual void Start()
    {
        GameBoardScript = (GameBoard)MainGame.gameBoard.GetComponent(typeof(GameBoard));
        targetGameObject = GameObject.Find("MagicCounter");
        targetPos = targetGameObject.transform.position;
        targetPos.z = 4;
        targetPos.y -= 0.05f;
        // Removes the object after 4 s whether or not it has arrived.
        Destroy(gameObject, 4.0f);
    }

    // Update is called once per frame
    public virtual void Update()
    {

        if (!died)
        {
            // Scales the step to 60 fps, so each frame covers 20% of the gap, and the 0.35 cap
            // limits that to 0.07 units.
            dt = Time.deltaTime * 60;
            dif = (transform.position - targetPos);
            if (dif.magnitude > 0.35f)
                dif = dif.normalized * 0.35f;
            transform.position = transform.position - dif * dt * 0.2f;

            dist = Vector3.Distance(transform.position, targetPos);
            // The died flag makes AddMagic run only once; the object is then moved far below view
            // and removed 3 s later.
            if (dist < 0.05f) {
                died = true;
                GameBoardScript.AddMagic();
                Vector3 f = transform.position;
                f.y = -1000;
                transform.position = f;
                Destroy(gameObject, 3.0f);
            }

        }

    }
}
