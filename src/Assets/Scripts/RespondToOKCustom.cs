/*
 * Handles a dialog's OK: it broadcasts a chosen function name on MainGame, then removes the
 * dialog, with an optional fade first.
 */
using UnityEngine;

public class RespondToOKCustom : MonoBehaviour
{

    public MainGame mainGameScript;
    public string functionCall;
    
    public bool FadeFirst;

    // Use this for initialization
    public virtual void Start()
    {
        GameObject mm = GameObject.Find("MainGame");
        if (mm)
        {
            mainGameScript = (MainGame)mm.GetComponent(typeof(MainGame));
        }

    }

    //Called by the "OK" game object.
    public virtual void OnOKClicked()
    {
        if (mainGameScript != null)
        {
            // Nothing happens when no MainGame was found, and the dialog stays.
            if (!string.IsNullOrEmpty(functionCall))
                mainGameScript.BroadcastMessage(functionCall);
            // FadeFirst keeps the dialog 0.5 s while the screen fades.
            if (FadeFirst) {
                MainGame.FadeOut();
                Destroy(gameObject, 0.5f);
            } else           
                Destroy(gameObject);
        }

    }
}
