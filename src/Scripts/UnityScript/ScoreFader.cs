/*
 * Fades out an exSpriteFont on the same object by setting its top and bottom colour alpha to life,
 * which drops by elapsed seconds while the object drifts upward; at the default life of 1, that
 * takes about one second.
 */
using System;
[System.Serializable]
public class ScoreFader : UnityEngine.MonoBehaviour
{
	private exSpriteFont sf;
	public float life;
	public ScoreFader() 
	{
		life = 1f;
	}
	public virtual void  Start()
	{
		sf = (exSpriteFont)this.GetComponent(typeof(exSpriteFont));
	}
	public virtual void  Update()
	{
		life -= UnityEngine.Time.deltaTime;
		UnityEngine.Color top = sf.topColor;
		top.a = life;
		sf.topColor = top;
		UnityEngine.Color bot = sf.botColor;
		bot.a = life;
		sf.botColor = bot;
		// Destroyed once life goes below zero.
		if ( !(0 <= life) )
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
		UnityEngine.Vector3 pos = transform.position;
		pos.y = transform.position.y + UnityEngine.Time.deltaTime * 0.05f;
		transform.position = pos;
	}
}
