/*
 * Runs the intro splash: a full-screen texture, tinted by GUI.color, starts opaque and clears,
 * then covers the screen again, and its transparency sets the music volume. Start optionally
 * checks the page URL, waits a second and sets started; Update then times the fade-out, and a
 * touch or click skips ahead. Once the fade-out has run for a second, Update loads the "damo"
 * level and FinishLoading removes the intro objects after a MainGame object exists, broadcasting
 * FinishedLoad to it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class IntroScreenScript : MonoBehaviour
{
	
	public  Texture2D theTexture;
	public GameObject GlobalObject;
	public static float StartTime = 0;
	public AudioClip LoadingSound;
	public static bool FadeOut;
	public static float FadeStartTime;
	
	bool MainGameLoaded;
	public  GameObject LoadingScreen;
	public  bool loaded;
	
	public GameObject  GraphicObject,Root;
	
	//Application
	public string HomeURL,serverURL,secureURL;
	public string FakeUrl;
	public bool SiteLocked = true;
	public static bool isPirated;
	public static bool started =false;
	
	public void CheckPiracy()
	{
		string url = Application.absoluteURL;
		
		if(Application.isEditor)
			url = FakeUrl;
		Debug.Log(Application.absoluteURL);
		if(Application.isWebPlayer)
			if(Application.absoluteURL == string.Empty)
				url = FakeUrl;
		if(Application.isWebPlayer || Application.isEditor)
		{
			if(!url.Contains(serverURL) && !url.Contains(HomeURL) && !url.Contains(secureURL) && !url.Contains("file:///"))
				isPirated = true;
			
			if(isPirated)
			{
				Debug.Log("Pirate!");
				Destroy(gameObject);
			}
		}
	}
	
	/// <summary>
	/// Stores the loading screen in the static load field, which FinishLoading moves and destroys.
	/// </summary>
	public void ProcessLoading()
	{
		load = LoadingScreen;
		if(!isPirated)
			Application.LoadLevel("damo");
	}
	
	/// <summary>
	/// Does nothing until a MainGame object exists; Update calls it every frame after loaded is
	/// set, so it retries until the loaded level provides one.
	/// </summary>
	public void FinishLoading()
	{
		GameObject mainGame = GameObject.Find("MainGame");
		if(mainGame!=null)
		{
			Vector3 v = load.transform.position;
			load.transform.position = new  Vector3 (v.x,1000,v.z);
			
			Destroy(GraphicObject);
			Destroy(gameObject);
			Destroy(load);
			Destroy(Root);
			mainGame.BroadcastMessage("FinishedLoad",SendMessageOptions.DontRequireReceiver);
			
			
		}
	}
	
	public static GameObject load;
	
	public void Update()
	{
		
		
		if (started)
		{
			
			// Pushing both timestamps far into the past makes the fade-out check below pass in
			// this same frame.
			if(Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				StartTime = -1000;
				FadeOut = true;
				FadeStartTime = -1000;
			}
			
			if(Time.time - StartTime > 1)
			{
				MainGameLoaded = true;
			}
			
			if(loaded)
				FinishLoading();
			
			// Example: started at t=5 gives StartTime 5.25, the fade-out begins once t passes
			// 7.25, and loading starts once t passes 8.25.
			if( Time.time - FadeStartTime > 1 && FadeOut && !loaded)
			{
				Vector3 v = GraphicObject.transform.position;
				GraphicObject.transform.position = new Vector3(v.x,1000,v.z);
				loaded = true;
				ProcessLoading();
	
				FinishLoading();
				
			}
			
			if(Time.time - StartTime > 2 && !FadeOut)
			{
				FadeOut = true;
				FadeStartTime = Time.time;
			}
		}
		
	}
	public IEnumerator Start()
	{
		
		if(SiteLocked)
			CheckPiracy();
		
		
		// Volume starts at 0; OnGUI raises it as the texture clears.
		audio.volume = 0;
		audio.Play();
		
		yield return new WaitForSeconds(1);
		started = true;
		FadeOut = false;
		// Before started, OnGUI keeps StartTime at the current time, which holds alpha at 1; the
		// extra 0.25 s keeps the texture opaque briefly before it clears over one second.
		StartTime = Time.time + 0.25f;
		
	}
	
	
	public void OnGUI()
	{
		
		if(!started)
			StartTime = Time.time;
		
		if(!loaded)
			if(!FadeOut)
			{
				GUI.color = Color.black;
				Color c = GUI.color;
				// Only alpha changes over time; the tint is fixed at (29, 75, 5)/255.
				c.r = 29 / 255f;
				GUI.color = c;
				c = GUI.color;
				c.g = 75 / 255f;
				GUI.color = c;
				c = GUI.color;
				c.b = 5 / 255f;
				GUI.color = c;
				c = GUI.color;
				c.a = Mathf.Lerp(1,0,(Time.time-StartTime)/1);
				GUI.color = c;
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),theTexture);
			}
			else
			{
				GUI.color = Color.black;
				Color c = GUI.color;
				c.r = 29 / 255f;
				GUI.color = c;
				c = GUI.color;
				c.g = 75 / 255f;
				GUI.color = c;
				c = GUI.color;
				c.b = 5 / 255f;
				GUI.color = c;
				c = GUI.color;
				c.a = Mathf.Lerp(0,1,(Time.time-FadeStartTime)/1);
				GUI.color = c;
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),theTexture);
			}
		// The volume follows the texture's transparency, scaled by MusicScript.multiplier.
		audio.volume = (1.0f - GUI.color.a) * MusicScript.multiplier;
		
	}
	public void Main () { }
}
