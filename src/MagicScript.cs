/*
 * Drives a two-part meter drawn through a shared LinkedSpriteManager. Start registers a top sprite
 * and a bottom sprite and then shows the value 0. SetValue clamps a value to 0–1 and stores it as
 * "MagicLevel". It then shifts each half's UVs and y position, turns Sparkles on only when the
 * value reaches 1, and blanks both sprites until the game starts.
 */
using System;
using UnityEngine;

[Serializable]
public class MagicScript : MonoBehaviour {
	
	public LinkedSpriteManager spriteManager;
	public GameObject topObject;
	public GameObject bottomObject;
	
	public GameObject Sparkles;
	
	public Sprite topSprite;
	public Sprite bottomSprite;
	
	[NonSerialized]
	public static float SpriteWidth = 256;
	[NonSerialized]
	public static float SpriteHeight = 256;
	
	public Vector3 startPos;
	
	public virtual void Start() {
		
		// The sprite sizes come from the static dimensions, 256/4 = 64 and 256/2 = 128.
		topSprite = spriteManager.AddSprite(topObject, 1, 1, 0, 0, (int)SpriteWidth/4, (int)SpriteHeight/2, false);
		
		bottomSprite = spriteManager.AddSprite(bottomObject, 1, 1, (int)SpriteWidth/4, 0, (int)SpriteWidth/4, (int)SpriteHeight/2, false);
		
		// startPos has to be recorded before SetValue, because SetValue positions both halves
		// relative to it.
		startPos = transform.position;
		
		SetValue(0);
		
		
	}
	
	
	public virtual void SetValue (float value) {
		
		// Sparkles are chosen before any rounding, so 0.9995 draws as full (v = 1) but keeps
		// Sparkles off.
		if (value >= 1)
		{
			value = 1;
			Sparkles.SetActiveRecursively(true);
		}
		else
			Sparkles.SetActiveRecursively(false);
		
		if (value < 0)
			value = 0;
		
		float v = value;
		
		if (value == 0)
			v = 0;
		
		if (value > 0.999f)
			v = 1;
		
		PlayerPrefs.SetFloat("MagicLevel", value);
		
		spriteManager.gameObject.transform.position = new Vector3(0,0,0);
		
		
		// For example, a value of 0.5 gives top offset 128 and moves the top half up 0.1. It gives
		// bottom offset 128 and moves the bottom half down 0.1.
		float topoffset = v*SpriteWidth;
		
		float bottomoffset = (1-v)*SpriteHeight;
		
		topSprite.SetUVs(0,(int)(SpriteHeight-topoffset),(int)(SpriteWidth/2),(int)SpriteHeight);
		
		float topY = startPos.y + v*0.2f;
		var pos = topObject.transform.position; pos.y = topY; topObject.transform.position = pos;
		

		float shiftBottom = startPos.y - (1-v)*0.2f;
		
		var pos1 = bottomObject.transform.position; pos1.y = shiftBottom; bottomObject.transform.position = pos1;
		
		bottomSprite.SetUVs((int)(SpriteWidth/2-1),(int)(SpriteHeight+bottomoffset),(int)(SpriteWidth/2),(int)SpriteHeight);
		
		// Until the game has started, both sprites get zero UVs.
		if (!GameBoard.gameStarted) {
			bottomSprite.SetUVs(0,0,0,0);
			topSprite.SetUVs(0,0,0,0);
		}
		
		spriteManager.UpdateTick();
	}
	
	public virtual void Main(){
	}
}
