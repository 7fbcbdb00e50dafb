/*
 * Level button that, on its first accepted click, waits ActionDelay seconds and then broadcasts
 * StartGameFrom with its level value to the MainGame object.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class LevelSelectButton : MonoBehaviour
{
	public int value = 1;
	
	public bool isOver;
	
	public Vector3 targetScale;
	public Vector3 startScale;
	
	public float clickedTime;
	public float ActionDelay = 0.5f;
	public bool wasclicked = false;
	
	/// <summary>
	/// Shared by all buttons and reset in each button's Start, so one click blocks every button
	/// until a Start runs again.
	/// </summary>
	public static bool anybuttonwasclicked;
	
	public GameObject mainGame;
	
	public void Start()
	{
		mainGame = GameObject.Find("MainGame");
		startScale = transform.localScale;
		targetScale = startScale;
		anybuttonwasclicked = false;
	}
	
	public void SetValue(int i)
	{
		value = i;
	}
	
	public IEnumerator OnClicked()
	{
		if(!wasclicked && !anybuttonwasclicked)
		{
			wasclicked = true;
			anybuttonwasclicked = true;
			yield return new WaitForSeconds(ActionDelay);
			mainGame.BroadcastMessage("StartGameFrom",value);
		}
	}
	
	public void Main () { }
}
