/*
 * Button that, actionDelay seconds after a touch, sends FuncCall as a message to TargetObject (the
 * MainGame object by default), with a one-second guard against repeated clicks.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class InGameButton : MonoBehaviour
{
	public AudioClip beep;
	public int levelToLoad = 2;
	
	private Vector3 startpos;
	public GameObject TargetObject;
	public float actionDelay = 0.5f;
	public GameObject mainGame;
	public float lastClicked;
	public string FuncCall = string.Empty;
	public bool SingleClick;
	public float startz = 10;
	public bool hidden;
	
	public void Awake()
	{
		startz = transform.localPosition.z;
	}
	
	public void Start()
	{
		mainGame = GameObject.Find("MainGame");
		if(TargetObject == null)
			TargetObject = mainGame;	
			
		// Back-dated four seconds so the first click passes the one-second guard.
		lastClicked = Time.time - 4;
		
		
		Show();
	}
	
	public IEnumerator OnClicked()
	{
		yield return new WaitForSeconds(actionDelay);
		if(FuncCall != string.Empty)
		   	if(Time.time > lastClicked + 1)
			{
				TargetObject.SendMessage(FuncCall);
				lastClicked = Time.time;
				// SingleClick pushes lastClicked far ahead, so every later click fails the guard.
				if(SingleClick)
					lastClicked = Time.time + 10000;
			}
	}
	
	public void OnTouched()
	{
		StartCoroutine(OnClicked());
	}
	
	public void Show()
	{
	}
	
	public void Hide()
	{
		Vector3 v = transform.position;
		transform.position = new  Vector3 (v.x,v.y,-1000);
		
	}
	
	public void Main () { }
}
