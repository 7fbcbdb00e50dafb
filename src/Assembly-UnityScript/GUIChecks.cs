/*
 * Each frame casts a ray from the main camera through a new touch, or else a left click, and sends
 * OnClicked to the hit object. The static FocusFree is false only on frames where such a ray hit
 * something, and EscapePressed is cleared every frame.
 */
using UnityEngine;

using System;

[System.Serializable]
public class GUIChecks : MonoBehaviour
{
	[System.NonSerialized]
	public static bool FocusFree;
	
	[System.NonSerialized]
	public static bool MouseDown0;
	
	[System.NonSerialized]
	public static bool MouseClicked0;
	
	[System.NonSerialized]
	public static bool EscapePressed;
	
	public virtual void Update ()
	{
		EscapePressed = false;
		
	var isClicked = false;
			
			foreach (Touch touch in Input.touches) {
				// Only the first new touch whose ray hits anything is acted on.
				if (touch.phase == TouchPhase.Began && !isClicked) {
					RaycastHit hit;
					var ray = Camera.main.ScreenPointToRay(touch.position);
					
					if(Physics.Raycast(ray, out hit))
				
						{
						hit.collider.gameObject.SendMessage("OnClicked", SendMessageOptions.DontRequireReceiver);
						isClicked = true;
						}
				}
			}
			
					
			// A mouse click is ignored on frames where a touch already hit something.
			if(Input.GetMouseButtonDown(0) && !isClicked)
			{
				var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					isClicked = true;
					hit.collider.gameObject.SendMessage("OnClicked",SendMessageOptions.DontRequireReceiver);
				}
			}
				
		if (isClicked) FocusFree = false;
		if (!isClicked) FocusFree = true;
	}
}
