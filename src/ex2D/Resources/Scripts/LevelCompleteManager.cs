/*
 * Fills the seven sprite-font fields of the level-complete panel from strings the caller has
 * already formatted, and slides the panel in through its SlideInOut. SetData does no formatting or
 * null checks, so every font reference must be assigned.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelCompleteManager : MonoBehaviour
{
	public SlideInOut Slider;
	public exSpriteFont Title,TimeTaken,Remaining,LevelScore,ItemsMatched,Matched4,Matched5;
	
	public void SetData(string TitleTxt, string PlayTimeTxt, string RemainingTxt, string ScoreTxt, string MatchedTxt, string Matched4Txt, string Matched5Txt)
	{
		Title.text = TitleTxt;
		TimeTaken.text = PlayTimeTxt;
		Remaining.text = RemainingTxt;
		LevelScore.text = ScoreTxt;
		ItemsMatched.text = MatchedTxt;
		Matched4.text = Matched4Txt;
		Matched5.text = Matched5Txt;
	}
	
	public void SlideIn()
	{
		Slider.SlideIn();
	}
	
	public void Main () { }
}
