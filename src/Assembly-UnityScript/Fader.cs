/*
 * Fades a full-screen overlay each late frame by moving alpha toward TargetAlpha, tinting
 * FaderGO's material with it, and showing a load sign at half that alpha. FadeIn, FadeOut and Dim
 * only set the target, while ForceIn and ForceOut jump alpha straight to 0 or 1. Below 0.02 alpha,
 * the overlay and sign are moved to y -100.
 */
using UnityEngine;

using System;

[System.Serializable]
public class Fader : MonoBehaviour
{
	public Texture2D fadeOutTexture;
	public int fadeSpeed = 2;
	public bool StartFaded;
	public int drawDepth = -1000;
	public GameObject LoadSign;
	private float alpha = 1f;
	private int fadeDir = -1;
	public GameObject FaderGO;
	public float TargetAlpha;
	
	public virtual void LateUpdate ()
	{
		// The int cast truncates, so a FadeOutTime of 0.8 gives a speed of 2 alpha per second.
		fadeSpeed = (int)(2/Globals.FadeOutTime);
		fadeDir = 0;
		if (TargetAlpha < alpha) fadeDir = -1;
		if (TargetAlpha > alpha) fadeDir = 1;
		
		
		if(fadeDir != 0 && LoadSign)
		{
			// A target near 0.25 is the Dim level, where the sign is hidden.
			if(TargetAlpha >= 0.24f && TargetAlpha <= 0.26f)
				{
					LoadSign.active = false;
				}
			else
			{
				LoadSign.active = true;
				LoadSign.renderer.material.SetColor("_TintColor", new Color(0.5f,0.5f,0.5f,alpha/2));
			}
			
		Vector3 signPosition = LoadSign.transform.position; signPosition.y = 0.5f; LoadSign.transform.position = signPosition;
		}
		
		
		
		
		var localFadeDir = 0;
		
		alpha += (fadeDir * fadeSpeed * Time.deltaTime);
		alpha = Mathf.Clamp01(alpha);
		
		if (TargetAlpha < alpha) localFadeDir = -1;
		if (TargetAlpha > alpha) localFadeDir = 1;
		
		// If a step passed the target, alpha snaps to it: with alpha 0.9, target 1 and a step of
		// 0.2, alpha clamps to 1, localFadeDir becomes 0 and alpha is set to 1.
		if (localFadeDir != fadeDir) alpha = TargetAlpha;
				
		if(alpha < 0.02f)
			{
				Vector3 faderPosition = FaderGO.transform.localPosition; faderPosition.y = -100; FaderGO.transform.localPosition = faderPosition;
				if(LoadSign)
					{ Vector3 signPosition = LoadSign.transform.localPosition; signPosition.y = -100; LoadSign.transform.localPosition = signPosition; }
			}
		else
			{
				Vector3 faderPosition = FaderGO.transform.localPosition; faderPosition.y = 0; FaderGO.transform.localPosition = faderPosition;
				FaderGO.renderer.materials[0].SetColor("_TintColor", new Color(0.5f,0.5f,0.5f,alpha));
			}
	}
	
	public virtual void FadeIn ()
	{
		TargetAlpha = 0;
	}
	
	public virtual void FadeOut ()
	{
		TargetAlpha = 1;
	}
	
	public virtual void Dim ()
	{
		TargetAlpha = 0.25f;
	}
	
	public virtual void Bright ()
	{
		FadeIn();
	}
	
	public virtual void ForceOut ()
	{
		fadeDir = 1;
		alpha = 1;
	}
	
	public virtual void ForceIn ()
	{
		fadeDir = 0;
		alpha = 0;
	}
	
	public virtual void Awake ()
	{
		alpha = 1;
		FadeIn();
		// FadeIn has set the target to 0, so without StartFaded the screen starts opaque and fades
		// in.
		if (!StartFaded) ForceOut();
		else ForceIn();
	}
}
