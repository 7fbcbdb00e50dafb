/*
 * Fetches a demo level range from a server and reports purchases, each through a GET request built
 * by appending a query string to the static _AnalyticURL. Awake copies the inspector URL into that
 * static and sets instance, so the coroutines depend on Awake having run first. GetLevelCountData
 * asks for the minimum, then the maximum, may pick a new MainGame.UnlockedLevels, and always saves
 * the result to PlayerPrefs under "DemoLevels". RegisterPurchase sends one request and only logs
 * the reply.
 */
using System;
[System.Serializable]
public class Analytics : UnityEngine.MonoBehaviour
{
	public static string _AnalyticURL;
	public string AnalyticURL;
	public string InEditorURL;
	public static Analytics instance;
	public ChartBoostJS ChartBoostScript;
	public Analytics() 
	{
		AnalyticURL = "http://games.example/Test/GetDemoLevels.php?";
		InEditorURL = "http://games.example/Test/GetDemoLevels.php?";
	}
	public virtual void  Awake()
	{
		_AnalyticURL = AnalyticURL;
		instance = (Analytics)this.GetComponent(typeof(Analytics));
	}
	public virtual System.Collections.IEnumerator GetLevelCountData()
	{
		int minLevel = default(int);
		int maxLevel = default(int);
		UnityEngine.Debug.Log("Requesting data.");
		// Nothing is inserted between base and parameters, so the base URL must already end with
		// '?' or '&'.
		var url = _AnalyticURL + "Type=Min";
		var www = new UnityEngine.WWW(url);
		yield return www;
		if (www.error == null) {
			UnityEngine.Debug.Log("Min Levels given by server:" + www.text);
			// int.Parse throws on a non-numeric reply, which ends the coroutine before the max
			// request; after a failed request minLevel stays 0.
			minLevel = int.Parse(www.text);
		} else {
			UnityEngine.Debug.Log("WWW Error: " + www.error);
		}
		// Now ask for the Max.
		url = _AnalyticURL + "Type=Max";
		www = new UnityEngine.WWW(url);
		yield return www;
		if (www.error == null) {
			UnityEngine.Debug.Log("Max Levels given by server:" + www.text);
			maxLevel = int.Parse(www.text);
			// The cap is exclusive in Random.Range, so min 3 and max 20 give a count from 3 to 10;
			// a new count is picked only when the current one is below min.
			if (maxLevel > 11) {
				maxLevel = 11;
			}
			if (MainGame.UnlockedLevels < minLevel) {
				MainGame.UnlockedLevels = UnityEngine.Random.Range(minLevel, maxLevel);
				UnityEngine.Debug.Log("Set Demo level count to " + MainGame.UnlockedLevels);
			}
		} else {
			// If the max request fails, the count becomes 7 whether or not the min request worked.
			MainGame.UnlockedLevels = 7;
			UnityEngine.Debug.Log("WWW Error: " + www.error);
		}
		UnityEngine.PlayerPrefs.SetInt("DemoLevels", MainGame.UnlockedLevels);
	}
	public static void GetDemoLevelRange()
	{
	}
	public virtual System.Collections.IEnumerator RegisterPurchase(string id, int ReachedLevel, int DemoLevels, int MaximumLevels)
	{
		var url = _AnalyticURL + "Type=IAP_Purchase&ID=" + id + "&ReachedLevel=" + ReachedLevel + "&LevelsUnlocked=" + DemoLevels + "&MaximumLevels=" + MaximumLevels;
		UnityEngine.Debug.Log(url);
		var www = new UnityEngine.WWW(url);
		yield return www;
		if (www.error == null) UnityEngine.Debug.Log("Response: " + www.text); else UnityEngine.Debug.Log("WWW Error: " + www.error);
	}
}
