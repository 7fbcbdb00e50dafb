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
	
	public void ProcessLoading()
	{
		load = LoadingScreen;
		if(!isPirated)
			Application.LoadLevel("damo");
	}
	
	public void FinishLoading()
	{
		GameObject mainGame = GameObject.Find("MainGame");
		if(mainGame!=null)
		{
			int Hide = 1000;
			Vector3 v = load.transform.position;
			load.transform.position = v = new  Vector3 (v.x,Hide,v.z);
			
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
		bool TRUE = true ;
		bool FALSE = false ;
		
		
		if (started)
		{
			
			if(Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				StartTime = -1000;
				FadeOut = TRUE;
				FadeStartTime = -1000;
			}
			
			if(Time.time - StartTime > 1)
			{
				MainGameLoaded = TRUE;
			}
			
			if(loaded==TRUE)
				FinishLoading();
			
			if( Time.time - FadeStartTime > 1 && FadeOut == TRUE && loaded == FALSE)
			{
				int WIDTH = 1000;
				Vector3 v = GraphicObject.transform.position;
				GraphicObject.transform.position = v = new Vector3(v.x,WIDTH,v.z);
				loaded = true;
				ProcessLoading();
	
				FinishLoading();
				
			}
			
			if(Time.time - StartTime > 2 && FadeOut == FALSE)
			{
				FadeOut = TRUE;
				FadeStartTime = Time.time;
			}
		}
		
	}
	public IEnumerator Start()
	{
		
		if(SiteLocked)
			CheckPiracy();
		
		
		audio.volume = 0;
		audio.Play();
		
		yield return new WaitForSeconds(1);
		started = true;
		FadeOut = false;
		StartTime = Time.time + 0.25f;
		
	}
	
	
	public void OnGUI()
	{
		bool FALSE = false;
		
		if(!started)
			StartTime = Time.time;
		
		if(loaded == FALSE)
			if(FadeOut == FALSE)
			{
				GUI.color = Color.black;
				int r = 29;
				Color c = GUI.color;
				c.r = r / 255f;
				GUI.color = c;
				int g = 75;
				c = GUI.color;
				c.g = g / 255f;
				GUI.color = c;
				int b = 5;
				c = GUI.color;
				c.b = b / 255f;
				GUI.color = c;
				float a = Mathf.Lerp(1,0,(Time.time-StartTime)/1);
				c = GUI.color;
				c.a = a;
				GUI.color = c;
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),theTexture);
			}
			else
			{
				GUI.color = Color.black;
				int r = 29;
				Color c = GUI.color;
				c.r = r / 255f;
				GUI.color = c;
				int g = 75;
				c = GUI.color;
				c.g = g / 255f;
				GUI.color = c;
				int b = 5;
				c = GUI.color;
				c.b = b / 255f;
				GUI.color = c;
				float a = Mathf.Lerp(0,1,(Time.time-FadeStartTime)/1);
				c = GUI.color;
				c.a = a;
				GUI.color = c;
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),theTexture);
			}
		audio.volume = (1.0f - GUI.color.a) * MusicScript.multiplier;
		
	}
	public void Main () { }
}
