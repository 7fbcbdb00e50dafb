/*
 * Tracks which of four in-app products count as owned, and drives the wait and restore-result
 * dialogs from integer flags kept in PlayerPrefs. Start fills the static ID and name tables and
 * then calls Login, which fills productOwned from ProductOwned; that answer depends only on
 * Globals.LiteVersion. Each LateUpdate turns the inspector toggles into PlayerPrefs flags, then
 * polls the restore flags and shows the matching dialog. RestorePurchases and PurchaseProduct show
 * MainGame._WaitObject, and the restore handlers hide it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]//IAP used in in-app purchasing - for iPhone!!
public class IAP : MonoBehaviour
{
	public MainGame mainGame;
	/// <summary>
	/// Test toggles: SimPass, SimFail and SimRestoreFail each write their PlayerPrefs flag once and
	/// are switched off in the same LateUpdate.
	/// </summary>
	public  bool SimFail;
	public  bool SimPass;
	public bool SimRestoreFail;
	/// <summary>
	/// Clear marks every product unowned in memory and writes 0 under each product ID key, so it
	/// needs the IDs from Start; ClearAllPrefs wipes all PlayerPrefs, including the purchase and
	/// restore flags.
	/// </summary>
	public  bool Clear;
	public  bool ClearAllPrefs;
	
	/// <summary>
	/// Size of the three parallel tables; index 0 matches IPHONE_UNLOCK and 1 to 3 match the IPAD_
	/// constants.
	/// </summary>
	public static int maxProducts = 4;
	public static string[] productIDs = new string[maxProducts];
	public static string[] productNames = new string[maxProducts];
	public static bool[] productOwned = new bool[maxProducts];
	
	public GameObject RestoreSuccess,RestoreFail;
	
	static public int productReceivedCount = 0;
	
	public static int IPAD_FIRST_50 = 1;
	public static int IPAD_SECOND_50 = 2;
	public static int IPAD_UNLOCK_ALL = 3;
	
	public static bool Inited = false;
	public static IAP _IAP;
	
	public void Awake() {
		_IAP = this;
	}
	public void LateUpdate() 
	{
		if(SimPass) {
			PlayerPrefs.SetInt("PurchaseComplete",1);

		}
		if(SimFail) {
			PlayerPrefs.SetInt("PurchaseError",1);
		}
		if(SimRestoreFail){
			PlayerPrefs.SetInt("RestoreFailed",1);
		}
		SimRestoreFail = false;
		if(Clear){
			for(int i = 0;i<maxProducts;i++){
				productOwned[i] = false;
				PlayerPrefs.SetInt(productIDs[i],0);
			}
			Clear=false;
		}
		if(ClearAllPrefs){
			PlayerPrefs.DeleteAll();
			ClearAllPrefs = false;
		}
		SimFail = false;
		SimPass = false;
		
		// The restore flags are read every frame, and each handler writes its flag back to 0
		// before its first yield, so each setting of a flag spawns one dialog.
		int RestoreFailed = PlayerPrefs.GetInt("RestoreFailed",0);
		int RestoreComplete = PlayerPrefs.GetInt("RestoreComplete",0);
		
		
		if( RestoreFailed == 1){
			onRestoreFailed();
		}
	
		if( RestoreComplete == 1 ){
			StartCoroutine(onRestoreFinished());
		}
		
	}
	
	public static bool Restoring = false;
	/// <summary>
	/// Hides the wait dialog, clears the flag and places the failure dialog 30 units along z from
	/// the main camera.
	/// </summary>
	public void onRestoreFailed(){
		
		Debug.Log("Failed to restore.");
		Restoring = false;
		
			MainGame._WaitObject.SetActiveRecursively(false);
		PlayerPrefs.SetInt("RestoreFailed",0);
		GameObject go = (GameObject)Instantiate(RestoreFail,new Vector3(0,0,0),Quaternion.identity);
		go.transform.position = Camera.main.transform.position + new Vector3(0,0,30);
		MainGame.ErrorObject = go;
	}
	
	/// <summary>
	/// Like the failure path, but it then polls every 0.25 s until the dialog object is destroyed
	/// and only then asks MainGame to fade back to the menu.
	/// </summary>
	public IEnumerator onRestoreFinished(){
		Debug.Log("Restore Completed.");
		Restoring = false;
		MainGame._WaitObject.SetActiveRecursively(false);
		PlayerPrefs.SetInt("RestoreComplete",0);
			GameObject go = (GameObject)Instantiate(RestoreSuccess,new Vector3(0,0,0),Quaternion.identity);
		go.transform.position = Camera.main.transform.position + new Vector3(0,0,30);
		MainGame.ErrorObject = go;
		while(go)
			yield return new WaitForSeconds(0.25f);
		mainGame.StartCoroutine(mainGame.FadeToMenu());
			
	}
	
	public static int IPHONE_UNLOCK = 0;
	/// <summary>
	/// Fills the tables at the indices of IPHONE_UNLOCK and the IPAD_ constants, then calls Login.
	/// </summary>
	public void Start() 
	{
	
			productIDs[0] = "com.welbeno.springbonusuniversal.pack4";
		
		productNames[0] = "iphone all levels";
		productIDs[1] = "com.welbeno.springbonusuniversal.pack1";
		productNames[1] = "ipad 1st 50 levels";
		productIDs[2] = "com.welbeno.springbonusuniversal.pack2";
		productNames[2] = "ipad 2nd 50 levels";
	
		productIDs[3] = "com.welbeno.springbonusuniversal.pack3";
		productNames[3] = "ipad all 100 levels";
		
	Login();
}

  public static void  Login ()
  {
    int i = 0;
     Inited = true;
   
    for (i = 0; i < maxProducts; i++)
    {
      productOwned[i]= ProductOwned(i);

    }
	 	  
     Debug.Log("Logged in IAP.");
    
  }
  
  /// <summary>
  /// The ID is ignored: every product reads as owned in the full version and none in the lite
  /// version.
  /// </summary>
  public static bool ProductOwned(int ID)
  {
	if(Globals.LiteVersion)
		return false;
	else
		return true;
  }

  /// <summary>
  /// Marks a restore as running and shows the wait dialog; both restore handlers clear Restoring
  /// and hide it.
  /// </summary>
  public void RestorePurchases() 
{
	IAP.Restoring = true;
	Debug.Log("Showing wait dialog.");
	MainGame._WaitObject.SetActiveRecursively(true);
}  

	public static void InitIAP()
	{
	}
	
  /// <summary>
  /// Waits 0.1 s, then polls PurchaseError and PurchaseComplete every Globals.FadeOutTime seconds
  /// and ends once either is non-zero; it does not reset them.
  /// </summary>
  public static IEnumerator WaitForPurchaseFlag() 
{
	int PurchaseError = PlayerPrefs.GetInt("PurchaseError",0);
	int PurchaseComplete = PlayerPrefs.GetInt("PurchaseComplete",0);
	yield return new WaitForSeconds(0.1f);
	while(PurchaseError == 0 && PurchaseComplete == 0)
	{
		yield return new WaitForSeconds(Globals.FadeOutTime);
		PurchaseError = PlayerPrefs.GetInt("PurchaseError",0);
		PurchaseComplete = PlayerPrefs.GetInt("PurchaseComplete",0);
	}
}

  public static void PurchaseProduct(int ID)
{
	bool TRUE = true;
	if(ID == IPAD_SECOND_50 && ProductOwned(4) == TRUE)
		ID = 4;
	Debug.Log("Showing wait dialog.");
	MainGame._WaitObject.SetActiveRecursively(true);
	Debug.Log("Exiting...");
}

  /// <summary>
  /// Because ProductOwned ignores its argument, this is true in the full version and false in the
  /// lite one.
  /// </summary>
  public static bool PurchasesHaveBeenMade() {
    int i = 0;
   
    for(i = 0;i<maxProducts;i++)
    {
      if(ProductOwned(i)) return true;
    }
    
    return false;
  }

  public static bool MoreLevelsAvailable() {
    
    if(Globals.LiteVersion) 
      return true;
    
    return false;
  }

	public void Main () { }
}
