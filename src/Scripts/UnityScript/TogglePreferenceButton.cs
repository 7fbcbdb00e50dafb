/*
 * Shows an on or off texture for a PlayerPrefs int, flips and stores it on click, and broadcasts
 * MainGameFunction with the new bool to the "MainGame" object.
 */
using System;
[System.Serializable]
public class TogglePreferenceButton : UnityEngine.MonoBehaviour
{
	public string preferenceName;
	public bool value;
	public UnityEngine.Texture OnTexture;
	public UnityEngine.Texture OffTexture;
	public string MainGameFunction;
	public UnityEngine.GameObject mainGame;
	public TogglePreferenceButton() 
	{
	}
	public virtual void  Start()
	{
		// Find returns null when no object has this name, and OnClicked then cannot broadcast.
		mainGame = UnityEngine.GameObject.Find("MainGame");
		int defvalue = 0;
		if (value) defvalue = 1;
		int gvalue = UnityEngine.PlayerPrefs.GetInt(preferenceName, defvalue);
		value = true;
		// Only a stored 1 reads as on; any other number reads as off.
		if (gvalue != 1) value = false;
		if (value) this.renderer.material.mainTexture = OnTexture; else this.renderer.material.mainTexture = OffTexture;
	}
	public virtual void  Update()
	{
		// Rereading the preference every frame picks up changes made elsewhere; when it is absent,
		// the current value serves as default.
		int defvalue = 0;
		if (value) defvalue = 1;
		int gvalue = UnityEngine.PlayerPrefs.GetInt(preferenceName, defvalue);
		value = true;
		if (gvalue != 1) value = false;
		if (value) this.renderer.material.mainTexture = OnTexture; else this.renderer.material.mainTexture = OffTexture;
	}
	public virtual void  OnClicked()
	{
		if (value) {
			value = false;
			this.renderer.material.mainTexture = OffTexture;
			UnityEngine.PlayerPrefs.SetInt(preferenceName, 0);
		} else {
			value = true;
			UnityEngine.PlayerPrefs.SetInt(preferenceName, 1);
			this.renderer.material.mainTexture = OnTexture;
		}
		// BroadcastMessage also reaches children of mainGame.
		mainGame.BroadcastMessage(MainGameFunction, value);
	}
}
