/*
 * Sizes a sidebar from the screen aspect ratio, pins its left edge at x = 0.5 - aspect/2, and
 * publishes the play area's width and centre in statics, which read 1 until Awake runs.
 */
using System;
[System.Serializable]
public class SideBar : UnityEngine.MonoBehaviour
{
	public static float GameAreaWidth = 1.0f;
	public static float GameAreaCentreX = 1.0f;
	public float width;
	public float height;
	public float widthRatio;
	public float aspectRatio;
	public SideBar() 
	{
		width = 1;
		height = 1;
	}
	public virtual void  Awake()
	{
		float w = Globals.ScreenWidth;
		float h = Globals.ScreenHeight;
		aspectRatio = w / h;
		// Width comes from height times widthRatio when that is set, otherwise from aspect times
		// width.
		if (widthRatio != 0) {
			UnityEngine.Vector3 scale = transform.localScale;
			scale.x = transform.localScale.y * widthRatio;
			transform.localScale = scale;
		} else {
			UnityEngine.Vector3 scale = transform.localScale;
			scale.x = aspectRatio * width;
			transform.localScale = scale;
		}
		UnityEngine.Vector3 position = transform.position;
		position.x = 0.5f - (aspectRatio / 2) + (transform.localScale.x / 2);
		transform.position = position;
		// Example with aspect 1.5, widthRatio 0 and width 0.2: scale.x 0.3, position.x -0.1,
		// GameAreaWidth (1.5 - 0.15) * 0.98 = 1.323, GameAreaCentreX 0.59.
		GameAreaWidth = (aspectRatio - transform.localScale.x / 2) * 0.98f;
		GameAreaCentreX = 0.44f + (transform.localScale.x / 2);
		if (widthRatio != 0) {
			UnityEngine.Vector3 scale = transform.localScale;
			scale.x = transform.localScale.y * widthRatio;
			transform.localScale = scale;
		} else {
			UnityEngine.Vector3 scale = transform.localScale;
			scale.x = aspectRatio * width;
			transform.localScale = scale;
		}
		position = transform.position;
		position.x = 0.5f - (aspectRatio / 2) + (transform.localScale.x / 2);
		transform.position = position;
	}
}
