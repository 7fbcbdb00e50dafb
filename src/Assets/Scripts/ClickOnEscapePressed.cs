/*
 * While the pause menu is open, the escape key acts as a click on this object if it sits above y =
 * 0. OnClicked goes to the object and its children, and GUIChecks.EscapePressed is set.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ClickOnEscapePressed : MonoBehaviour
{
    public void Start()
    {
    }
    public void Update()
    {
        if (MainGame.inPauseMenu)
            if (Input.GetKeyDown("escape"))
                if (!(transform.position.y <= 0))
                {
                    gameObject.BroadcastMessage("OnClicked", SendMessageOptions.DontRequireReceiver);
                    GUIChecks.EscapePressed = true;
                }
    }
    public void Main()
    {
    }
}
