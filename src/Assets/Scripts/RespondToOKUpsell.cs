using UnityEngine;

public class RespondToOKUpsell : MonoBehaviour
{

    public MainGame mainGameScript;

    // Use this for initialization
    public virtual void Start()
    {
        // Requires an object named "MainGame" at start.
        mainGameScript = (MainGame)GameObject.Find("MainGame").GetComponent(typeof(MainGame));
    }

    //Called by the "OK" game object.
    public virtual void OnOKClicked()
    {
        // Reached through OKButton's OnOKClicked broadcast.
        mainGameScript.UpsellClosed();
        Destroy(gameObject);

    }
}
