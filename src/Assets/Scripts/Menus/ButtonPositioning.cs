/*
 * Places the object every frame, in the editor as well, at a fixed offset from its parent's world
 * position. The offset is chosen by game phase and device.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
[ExecuteInEditMode]
public class ButtonPositioning : MonoBehaviour
{
    public Vector3 MenuPosition;
    public Vector3 GamePosition;
    public Vector3 MenuPositionWeb;
    public Vector3 GamePositionHD;
    public bool pretendWeb;
    public ButtonPositioning()
    {
    }
    public void LateUpdate()
    {
        // Before the game starts, the web offset applies on the web player or when pretendWeb is
        // set. Once the game has started, tablets use GamePositionHD unless its x is 0, which
        // counts as unset and falls back to GamePosition. Offsets are added without the parent's
        // rotation or scale.
        if (!GameBoard.gameStarted)
            if (Application.isWebPlayer || pretendWeb)
                transform.position = MenuPositionWeb + transform.parent.transform.position;
            else
                transform.position = MenuPosition + transform.parent.transform.position;
        else if (Globals.isTablet)
            if (GamePositionHD.x != 0)
                transform.position = GamePositionHD + transform.parent.transform.position;
            else
                transform.position = GamePosition + transform.parent.transform.position;
        else
            transform.position = GamePosition + transform.parent.transform.position;
    }
    public void Main()
    {
    }
}
