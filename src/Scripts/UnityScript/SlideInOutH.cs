/*
 * Eases an object's x toward targetx each frame, like the vertical slider, but hides at x -1 in
 * Start and SlideIn, while SlideOut and ForceOut aim at -1.4.
 */
using System;
[System.Serializable]
public class SlideInOutH : UnityEngine.MonoBehaviour
{
	public float startx;
	public bool StartHidden;
	public float damp;
	public bool ForcePositionOnCall;
	public float targetx;
	public SlideInOutH() 
	{
		StartHidden = true;
		damp = 0.9f;
	}
	public virtual void  Start()
	{
		// startx is taken before hiding, so it keeps the authored x for SlideIn.
		startx = transform.position.x;
		if (StartHidden) {
			UnityEngine.Vector3 pos = transform.position;
			pos.x = -1;
			transform.position = pos;
			targetx = -1;
		} else {
			targetx = transform.position.x;
		}
	}
	public virtual void  SlideOut()
	{
		if (ForcePositionOnCall) {
			UnityEngine.Vector3 pos = transform.position;
			pos.x = startx;
			transform.position = pos;
		}
		targetx = -1.4f;
	}
	public virtual void  SlideIn()
	{
		if (ForcePositionOnCall) {
			UnityEngine.Vector3 pos = transform.position;
			pos.x = -1;
			transform.position = pos;
		}
		targetx = startx;
	}
	public virtual void  ForceOut()
	{
		targetx = -1.4f;
		UnityEngine.Vector3 pos = transform.position;
		pos.x = -1.4f;
		transform.position = pos;
	}
	public virtual void  Update()
	{
		// The share of the remaining gap closed this frame is damp * deltaTime, clamped so a long
		// frame lands exactly on the target.
		float damptarget = 1 - damp * UnityEngine.Time.deltaTime;
		if ( !(0 <= damptarget) )
		{
			damptarget = 0;
		}
		float useddamp = 1 - damptarget;
		UnityEngine.Vector3 pos = transform.position;
		pos.x = transform.position.x * damptarget + targetx * useddamp;
		transform.position = pos;
	}
}
