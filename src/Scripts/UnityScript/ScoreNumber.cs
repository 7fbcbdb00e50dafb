/*
 * Writes a value into the exSpriteFont on the same object; when format is set, OnSetValue pads it
 * to six digits, so 42 becomes "000042".
 */
using System;
[System.Serializable]
public class ScoreNumber : UnityEngine.MonoBehaviour
{
	public float currentValue;
	public float targetValue;
	public float smooth;
	public bool format;
	public ScoreNumber() 
	{
	}
	public virtual void  OnSetString(string @string)
	{
		if (format) ((exSpriteFont)this.GetComponent(typeof(exSpriteFont))).text = System.String.Format("{0:000000}", @string); else ((exSpriteFont)this.GetComponent(typeof(exSpriteFont))).text = @string;
	}
	public virtual void  OnSetValue(int value)
	{
		targetValue = value;
		if (format) ((exSpriteFont)this.GetComponent(typeof(exSpriteFont))).text = value.ToString("000000"); else ((exSpriteFont)this.GetComponent(typeof(exSpriteFont))).text = value.ToString();
	}
}
