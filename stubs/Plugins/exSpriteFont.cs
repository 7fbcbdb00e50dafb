// Stand-in for the ex2D plug-in's exSpriteFont (a bitmap-font text component): nothing is drawn; it keeps
// the text and its two gradient colours.
using UnityEngine;

public class exSpriteFont : MonoBehaviour
{
    public string text = "";
    public Color topColor = new Color(1, 1, 1, 1);
    public Color botColor = new Color(1, 1, 1, 1);
}
