/*
 * After StartDelay, fades a tinted material in, holds it, then fades it out and destroys the
 * object, while growing its scale each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
[System.Serializable]
public class Textgrowfade : UnityEngine.MonoBehaviour
{
	public bool fading;
	public float a = 2.0f;
	public float Growsize;
	public bool LimitGrowth;
	public float LimitTime;
	public float FadeInSpeed;
	public float FadeOutSpeed;
	public float SolidStageTime;
	public float StartDelay;
	public bool started;
	public Textgrowfade() 
	{
		Growsize = 1.01f;
		LimitTime = 1;
		FadeInSpeed = 3;
		FadeOutSpeed = 1.5f;
		SolidStageTime = 1.5f;
	}
	public virtual IEnumerator  Start()
	{
		fading = false;
		// Starting below zero delays visible fade-in: at speed 3, alpha stays clamped to 0 for
		// about 0.17 s.
		a = -0.5f;
		yield return new WaitForSeconds(StartDelay);
		started = true;
	}
	public virtual void  Awake()
	{
		// Alpha 0 keeps the object invisible during the delay.
		this.renderer.material.SetColor("_TintColor", new Color(0.5F, 0.5F, 0.5F, 0));
	}
	public virtual void  Update()
	{
		if (started == true) {
			float usedTime = UnityEngine.Time.deltaTime;
			// A frame longer than 0.1 s counts as zero, so hitches cause no jump.
			if ( !(usedTime <= 0.1f) )
			{
				usedTime = 0;
			}
			if (fading) {
				a -= FadeOutSpeed * usedTime;
				if ( !(0 <= a) )
				{
					UnityEngine.Object.Destroy(this.gameObject, 0);
				}
			} else {
				a += FadeInSpeed * usedTime;
				// a climbs to SolidStageTime, but shown alpha is capped at 1, so it holds full
				// between 1 and 1.5.
				if ( !(a <= SolidStageTime) ) {
					a = SolidStageTime;
					fading = true;
				}
			}
			LimitTime -= usedTime;
			if ( !(LimitGrowth) || !(LimitTime <= 0) )
			{
				// Growth is normalised to 60 fps: Growsize 1.01 gives 1% per frame at 1/60 s and
				// 2% at 1/30 s.
				float usedmod = (Growsize - 1) * usedTime * 60;
				transform.localScale = transform.localScale * (1 + usedmod);
			}
			float colora = a;
			if ( !(colora <= 1) )
			{
				colora = 1;
			}
			if ( !(0 <= colora) )
			{
				colora = 0;
			}
			this.renderer.material.SetColor("_TintColor", new Color(0.5F, 0.5F, 0.5F, colora * 0.5f));
		}
	}
}
