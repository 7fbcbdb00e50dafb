/*
 * Watches the exSpriteFont text on the same object, and when it changes to "0", plays a sound,
 * spawns a particle, then disables itself so it fires once.
 */
using System;
[System.Serializable]
public class TargetWatcher : UnityEngine.MonoBehaviour
{
	private exSpriteFont textToWatch;
	public UnityEngine.GameObject TriggerParticle;
	public UnityEngine.AudioClip TriggerSound;
	private string oldvalue;
	public TargetWatcher() 
	{
	}
	public virtual void  Awake()
	{
		textToWatch = (exSpriteFont)this.GetComponent(typeof(exSpriteFont));
	}
	public virtual void  Update()
	{
		// oldvalue starts null, so text already "0" on the first frame also triggers.
		if (oldvalue != "0" && textToWatch.text == "0") Activate();
		oldvalue = textToWatch.text;
	}
	public virtual void  Activate()
	{
		MainGame.PlaySFX(TriggerSound);
		UnityEngine.Object.Instantiate(TriggerParticle, transform.position, UnityEngine.Quaternion.identity);
		((TargetWatcher)this.GetComponent(typeof(TargetWatcher))).enabled = false;
	}
}
