/*
 * Writes the given string into this object's TextMesh component.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelFinishText : MonoBehaviour
{
	public void SetText(string text)
	{
		((TextMesh)GetComponent(typeof(TextMesh))).text = text;
	}
	
	public void Main () { }
}
