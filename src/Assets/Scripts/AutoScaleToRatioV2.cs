using UnityEngine;

public class AutoScaleToRatioV2 : MonoBehaviour
{
	public float defaultHeight = 480;
	public float defaultWidth = 800;

	public void Start () 
	{
		//this scales the game so that 4:3 ratio phones don't have 16x9 sized buttons on the side.
		float baseRatio = defaultWidth / defaultHeight;//desired ratio of width to height.
		float screenRatio = Globals.aspect;//current aspect
		// The net effect is scale * screenRatio / baseRatio. The base ratio is 800 / 480, about
		// 1.667.
		transform.localScale /= baseRatio;
	    
	    transform.localScale *= screenRatio;//apply the change
	}
}
