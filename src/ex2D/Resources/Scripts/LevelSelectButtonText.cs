/*
 * Shows a level number in this object's exSpriteFont. SetValue lets it take the same message as
 * the level buttons, and a missing font is ignored.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelSelectButtonText : MonoBehaviour
{
	public void SetText(int i)
	{
		exSpriteFont font = (exSpriteFont)GetComponent("exSpriteFont");
		if(font)
			font.text = i.ToString();
	}
	
	//the level buttons are sent SetValue
	public void SetValue(int i)
	{
		SetText(i);
	}
	
	public void Update()
	{
	}
	public void Main () { }
}
