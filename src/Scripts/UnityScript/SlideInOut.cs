/*
 * Eases an object's y toward targetY every frame; SlideIn, SlideOut and ForceOut only change the
 * target, with -1.2 as hidden and -1.4 as forced out.
 */
using System;
[System.Serializable]
public class SlideInOut : UnityEngine.MonoBehaviour
{
	public float startY;
	public bool StartHidden;
	public float damp;
	public bool ForcePositionOnCall;
	public float targetY;
	public float inY;
	public SlideInOut() 
	{
		StartHidden = true;
		damp = 0.9f;
		inY = -1000;
	}
	public virtual void  Start()
	{
		// startY is recorded before hiding, so SlideIn returns to the authored position.
		startY = transform.position.y;
		if (StartHidden) {
			UnityEngine.Vector3 pos = transform.position;
			pos.y = -1.2f;
			transform.position = pos;
			targetY = -1.2f;
		} else {
			targetY = transform.position.y;
		}
	}
	public virtual void  SlideOut()
	{
		if (ForcePositionOnCall) {
			UnityEngine.Vector3 pos = transform.position;
			pos.y = startY;
			transform.position = pos;
		}
		targetY = -1.2f;
	}
	public virtual void  SlideIn()
	{
		if (ForcePositionOnCall) {
			UnityEngine.Vector3 pos = transform.position;
			pos.y = -1.2f;
			transform.position = pos;
		}
		targetY = startY;
		// inY replaces startY only when above -100; the default of -1000 leaves startY in use.
		if ( !(inY <= 0 - 100) )
		{
			targetY = inY;
		}
	}
	public virtual void  ForceOut()
	{
		targetY = -1.4f;
		UnityEngine.Vector3 pos = transform.position;
		pos.y = -1.4f;
		transform.position = pos;
	}
	public virtual void  Update()
	{
		// Each frame moves damp * deltaTime of the remaining gap: damp 0.9 at 0.02 s moves 1.8%.
		float damptarget = 1 - damp * UnityEngine.Time.deltaTime;
		// A frame longer than 1/damp seconds clamps to 0, so the object snaps straight to the
		// target.
		if ( !(0 <= damptarget) )
		{
			damptarget = 0;
		}
		float useddamp = 1 - damptarget;
		UnityEngine.Vector3 pos = transform.position;
		pos.y = transform.position.y * damptarget + targetY * useddamp;
		transform.position = pos;
	}
}
