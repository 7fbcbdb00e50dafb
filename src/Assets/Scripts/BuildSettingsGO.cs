/*
 * Holds build configuration and, in the editor, pushes its HD, demo and Kongregate flags into the
 * Globals component on GlobalsObject every Update. In play mode it copies them once and then
 * destroys itself. The getters build the bundle and product names from the base strings and the
 * flags that are set.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class BuildSettingsGO : MonoBehaviour {
	// Version
	public string AppVersion;
	public int Build = 3002;
	
	// Configuration
	public GameObject GlobalsObject;
	
	public bool BuildDemo = false;
	public bool BuildHD = false;
	public bool BuildAndroid = true;
	public bool BuildIDevice = false;
	public bool BuildKongregate = false;
	
	public string CompanyName;
	public string ProductName;
	public string BaseBundleName;
	public string TabletBundleAppend;
	public string DemoBundleAppend;
	
	// iOS
	public string iOSBaseBundleName;
	public string iOSTabletBundleAppend;
	public string iOSDemoBundleAppend;
	
	// Icons
	public Texture2D DefaultIcon;
	public Texture2D DefaultIconHD;
	public Texture2D DefaultIconDemo;
	public Texture2D DefaultIconHDDemo;
	
	public Texture2D[] iDeviceIcons = new Texture2D[3];
	public Texture2D[] iDeviceHDIcons = new Texture2D[3];
	public Texture2D[] iDeviceDemoIcons = new Texture2D[3];
	public Texture2D[] iDeviceHDDemoIcons = new Texture2D[3];
	
	public Texture2D[] AndroidIcons = new Texture2D[3];
	public Texture2D[] AndroidHDIcons = new Texture2D[3];
	public Texture2D[] AndroidDemoIcons = new Texture2D[3];
	public Texture2D[] AndroidHDDemoIcons = new Texture2D[3];
	
	public string GetBundleName() {
		string bundleName = BaseBundleName;
		// iOS builds use the iOS base and suffixes. Other builds add the tablet suffix and then
		// the demo suffix to the base, in that order.
		if (BuildIDevice) {
			bundleName = iOSBaseBundleName;
			if (BuildHD) bundleName = bundleName + iOSTabletBundleAppend;
			if (BuildDemo) bundleName = bundleName + iOSDemoBundleAppend;
		}
		else {
			if (BuildHD) bundleName = bundleName + TabletBundleAppend;
			if (BuildDemo) bundleName = bundleName + DemoBundleAppend;
		}
		
		Debug.Log("Build name: " + bundleName);
		return bundleName;
	}
	
	public string GetProductName() {
		string bundleName = ProductName;
		// Suffixes are joined with a space, and they are always the non-iOS ones, whatever the
		// target.
		if (BuildHD) bundleName = bundleName + " " + TabletBundleAppend;
		if (BuildDemo) bundleName = bundleName + " " + DemoBundleAppend;
		
		Debug.Log("Product name: " + bundleName);
		return bundleName;
	}
	
	public int GetBuildId() {
		// Increments the stored number first, so Build 3002 returns 3003 and the next call returns
		// 3004.
		Build++;
		return Build;
	}
	
	public void Update () {
		Globals g = (Globals)GlobalsObject.GetComponent(typeof(Globals));
		
		g.TabletBuild = BuildHD;
		g.DemoBuild = BuildDemo;
		g.Kongregate = BuildKongregate;
		
		if(Application.isPlaying) Destroy(gameObject);
	}
}
