/*
 * Closes the level-complete panel when OK is pressed. It slides the panel out if a slider is set,
 * fades MainGame and waits Globals.FadeOutTime. It then destroys this object and broadcasts
 * FuncCall to the MainGame object.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class LevelCompletedScript : MonoBehaviour
{
	public MainGame mainGameScript;
	public string FuncCall = "LevelCompleteClosed";
	
	public SlideInOut Slider;
	
	public void Start()
	{
		mainGameScript = (MainGame)GameObject.Find("MainGame").GetComponent(typeof(MainGame));
	}
	
	public IEnumerator OnOKClicked()
	{
		if(Slider)
			Slider.SlideOut();
		MainGame.FadeOut();
		yield return new WaitForSeconds(Globals.FadeOutTime);
		Destroy(gameObject);
		GameObject.Find("MainGame").BroadcastMessage(FuncCall);
	}
	
	public void Main () { }
}
