using UnityEngine;

public class AutoScaleToRatio : MonoBehaviour
{
	public float defaultHeight = 480;
	public float defaultWidth = 800;

	/// <summary>
	/// Because of the underscore, Unity never calls this as Start. It runs only when called
	/// explicitly.
	/// </summary>
	public void _Start () 
	{
		//this scales the gam so that 4:3 ratio phones don't have 16x9 sized buttons on the side.
		float baseRatio = defaultWidth / defaultHeight;//desired ratio of width to height.
		float screenWidth = Globals.ScreenWidth;//current values for if you didn't change resolution
		float screenHeight = Globals.ScreenHeight;
		float screenRatio = screenWidth / screenHeight;//current wdith to height
		// On a 4:3 screen this is 1.333 / 1.667 = 0.8, so the object shrinks by 20%.
		float changeRatio = screenRatio / baseRatio;//the scale to multiply width by to bring it into line with the goal
		transform.localScale *= changeRatio;//apply the change
	}
}
