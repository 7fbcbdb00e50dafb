using UnityEngine;
using System;

[System.Serializable]
public class LevelSelectButtonText : MonoBehaviour
{
	public void SetText(int i)
	{
		exSpriteFont fonRep;
		fonRep = (exSpriteFont)GetComponent("exSpriteFont");
		if(fonRep)
			fonRep.text = i.ToString();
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
