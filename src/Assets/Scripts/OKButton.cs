/*
 * OK button logic. A click or Escape waits `delay`, with an optional screen fade, then messages
 * either a named target or the parent hierarchy.
 */
using UnityEngine;
using System.Collections;

public class OKButton : MonoBehaviour
{

    public float delay = 0.25f;
    public bool fade = false;
    public bool allowscale = true;

	public string @event;

    public GameObject SendMessageTo;

    public bool FadeIn = true;

    public virtual void Awake()
    {

        // Shrinks to 80% on tablets unless allowscale is off.
        if (Globals.isTablet && allowscale) {
            transform.localScale = transform.localScale * 0.8f;
        }

    }

    public virtual void Update()
    {
        // Escape takes the same path as a click, and GUIChecks.EscapePressed records it.
        if (Input.GetKeyDown("escape"))
        {
            StartCoroutine(OnClicked());
            GUIChecks.EscapePressed = true;
        }

    }

    public virtual IEnumerator OnClicked()
    {
        Debug.Log("Clicked.");
        if (fade)
            MainGame.FadeOut();
        yield return new WaitForSeconds(delay);
		// With an event name, the message goes to SendMessageTo, or to the parent when that is
		// null; with none, OnOKClicked is broadcast instead.
		if (@event != string.Empty)
            if (SendMessageTo == null)
            {
                Debug.Log("Sendmsg part 1.");
                transform.parent.gameObject.SendMessage(@event, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                Debug.Log("Sendmsg part 2.");
                SendMessageTo.SendMessage(@event, SendMessageOptions.DontRequireReceiver);
            }

        else
        {
            Debug.Log("Sendmsg part 3.");
            // Reaches the parent and all its children, such as the RespondToOK handlers that close
            // the dialog.
            transform.parent.gameObject.BroadcastMessage("OnOKClicked", SendMessageOptions.DontRequireReceiver);
        }

        if(fade && FadeIn)
            MainGame.FadeIn();

        Debug.Log("Clicked Over.");

    }
}
