/*
 * Holds the static reference to the purchase result dialog currently on screen.
 */
using System;
using UnityEngine;

public partial class MainGame
{
   
	[NonSerialized]
    public static GameObject ErrorObject;
}
