/*
 * Drives the game's screen flow from one MonoBehaviour: intro, main menu, level select, play,
 * pause, options, credits, level-complete and upsell screens. Each screen is reached by a
 * coroutine that fades the camera out, swaps the background scene through SetBackground and fades
 * back in. Most shared state lives in static fields, chiefly the inDialog counter that gates board
 * updates and key handling, BackgroundID, playingtrack and the level progress mirrored in
 * PlayerPrefs. Update forwards frames to the GameBoard only while no dialog is open, and
 * FixedUpdate polls PlayerPrefs flags left by purchases to show result dialogs. Camera fades and
 * pause-menu slides are requested from other objects by SendMessage and BroadcastMessage.
 */
using UnityEngine;
using System.Collections;
using System;


[System.Serializable]
public partial class MainGame : MonoBehaviour
{
	
	/// <summary>
	/// Static copy of Globals.isDemo, set in Awake.
	/// </summary>
	[System.NonSerialized]
	public static bool _DemoGame;
	public bool DemoGame;
	/// <summary>
	/// Scene names for music, indexed by the id passed to PlayTrack: 0 is used on menus, 1 to 5 by
	/// SetMusic for levels, 13 for credits and game completion, and 14 for level completion.
	/// </summary>
	public string[] musicTrackScene;
	
	[System.NonSerialized]
	public static bool TimedMode = true;
	[System.NonSerialized]
	public static int MaxLevel = 1;
		
	[System.NonSerialized]
	public static int FinalLevel = 100;
		
	[System.NonSerialized]
	public static int maximumUnlockableLevels = 50;
		
	[System.NonSerialized]
	public static int DemoMinLevel = 11;
		
	[System.NonSerialized]
	public static int DemoMaxLevel = 11;
		
	[NonSerialized]
	public static GameObject gameBoard;
	public GameBoard gameBoardScript;
	public CameraMove cameraScript;
	public GameObject CameraObject;
	public GameObject snowParticles;
	public GameObject snowParticlesPrefab;
	public GameObject Background;
	public GameObject LoadingObject;
	public GameObject Options;
	public GameObject Credits;
	public GameObject LevelComplete;
	public GameObject GameComplete;
	public GameObject HelpObject;
	public GameObject sparkles;
	public GameObject fire;
	public Timer timer;
	public GameObject PauseMenu;
	public GameObject UpsellScreen;
	public GameObject GreyIntro;
	public int startLevel = 4;
	
	public int FPS = 60;
		
	public AudioClip GlobalClickSound;
	[System.NonSerialized]
	public static AudioClip _GlobalClickSound;
	public AudioClip HoHoHo;
	public AudioClip tick;
	public GameObject PaySuccess;
	public GameObject PayFail;

	[System.NonSerialized]
	public static bool MusicEnabled;
	[System.NonSerialized]
	public static bool SFXEnabled;
	[System.NonSerialized]
	public static bool TipsEnabled;
	[System.NonSerialized]
	public static bool TabletEnabled;
	/// <summary>
	/// -100 matches no track id, so the first PlayTrack call always loads a scene.
	/// </summary>
	[System.NonSerialized]
	public static int playingtrack = -100;

	[System.NonSerialized]
	public static float pitchChange = 0;
	[System.NonSerialized]
	public static int NextLevel;
	
	[System.NonSerialized]
	public static AudioSource _audioContext;

	public GameObject WaitObject;


	[System.NonSerialized]
	public static GameObject _WaitObject;

	public GameObject US;

	/// <summary>
	/// Loaded from the DemoLevels pref in Start and normalised by GetUnlockedLevels.
	/// </summary>
	[System.NonSerialized]
	public static int UnlockedLevels;
	
	public virtual void ViewMoreGames ()
	{
		// Does nothing until at least one of the two listeners reports its more-apps content
		// cached.
		if(!ChartBoostEventListener.moreAppsCached && !ChartBoostAndroidEventListener.moreAppsCached) return;
		ChartBoostScript.ShowMoreApps();
	}

	/// <summary>
	/// Recomputes the playable level count and stores it back in UnlockedLevels. A non-demo build
	/// starts from 100. Phones are then capped at 50, while tablets keep the value and raise
	/// maximumUnlockableLevels to 100. Example: a demo on a phone with 7 stored gives 7; the full
	/// game on a phone gives 100, then 50.
	/// </summary>
	public static int GetUnlockedLevels()
	{
		int Unlevels = UnlockedLevels;
		if(!Globals.isDemo) Unlevels = 100; //only limit this if it's the full game!!
		if (Unlevels > 50 && !Globals.isTablet) Unlevels = 50;
		if(Globals.isTablet) MainGame.maximumUnlockableLevels = 100;
		UnlockedLevels = Unlevels;
		return Unlevels;
	}
		
	public ChartBoostJS ChartBoostScript;
	public Analytics analytics;
	[System.NonSerialized]
	public static Analytics _analytics;

	[System.NonSerialized]
	public static float IntroStartTime;

	[System.NonSerialized]
	public static bool DisplayUpsell;
	
	/// <summary>
	/// Shows the purchase screen (background 25) and returns to where the player came from once it
	/// closes. The old background id is saved first because SetBackground overwrites BackgroundID.
	/// After the screen closes it re-reads the unlocked level count. A saved id of 20 rebuilds the
	/// main menu; otherwise it restores the old background and goes back to the level-complete
	/// popup or to level select.
	/// </summary>
	public virtual IEnumerator ShowUpsell2()
	{
		EnterDialog();
		FadeOut();
		int musicid = playingtrack;
		yield return new WaitForSeconds(Globals.FadeOutTime);
		PlayTrack(0);
		
		int bkgid = BackgroundID;
		yield return StartCoroutine(SetBackground(25));
		
		FadeIn();
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		// Captures the background just loaded; the loop ends only when that object is destroyed,
		// which is what closes this screen.
		GameObject go = Background;
		while(go) yield return new WaitForSeconds(0.1f);
		
		GetUnlockedLevels();
		
		if (bkgid == 20)
		{
			//purchased continue game from start screen
			FadeOut();
			yield return new WaitForSeconds(Globals.FadeOutTime);
			yield return StartCoroutine(SetBackground(bkgid));
			
			StartCoroutine(restartMenu());
			
			yield return new WaitForSeconds(0.1f);	
			FadeIn();
		}
		else
		{
			//purchased unlimited levels from pause menu or level select screens
			yield return StartCoroutine(SetBackground(bkgid));
			if(LCObject != null) //paid at level success screen!
			{
				yield return new WaitForSeconds(0.1f);	
				FadeIn();
			}
			else StartCoroutine(BackToLevelSelect());
		}
		
		ExitDialog();
		
	}
	
	public virtual void ShowUpsell ()
	{
		DisplayUpsell = true;
		
		// DisplayUpsell is set just before this test, so this call starts ShowUpsell2.
		if(DisplayUpsell) StartCoroutine(ShowUpsell2());
		else OpenMarket();
	}
	
	/// <summary>
	/// With Globals.NookMarket set, it opens the store detail page through an Android intent
	/// plugin, calling InitIntent, setAction, putExtra and startIntentActivity in that order;
	/// otherwise it opens Globals.ShopURL.
	/// </summary>
	public static void OpenMarket()
	{
		if(Globals.NookMarket)
		{
		AndroidJavaClass sceneclass = new AndroidJavaClass("co.uk.quavevia.UnityIntents.SBIntentPluginActivity");
       	sceneclass.Call("InitIntent");
		sceneclass.Call("setAction","com.bn.sdk.shop.details");
		sceneclass.Call("putExtra","product_details_ean","YOUR_PRODUCT_EAN");
        sceneclass.Call("startIntentActivity");  
		Debug.Log("Success!");
		}
		else Application.OpenURL(Globals.ShopURL);
	}
	
	/// <summary>
	/// Marks the game as started so that Quit takes its in-game branch, which rebuilds the menu
	/// instead of quitting the application; Quit is skipped while the level-complete popup is up.
	/// </summary>
	public virtual void UpsellClosed ()
	{
		
		ExitDialog();
		
		GameBoard.gameStarted = true;
		if(!inLevelComplete)StartCoroutine(Quit());
		
	}
	
	public virtual void EnableMenuSparkles ()
	{
		
	}
	
	public virtual void DisableMenuSparkles ()
	{
	}
	
	public static void PlaySFX(AudioClip audioClip)
	{
		PlaySFX(audioClip,true);
	}
	
	/// <summary>
	/// Plays through the shared AudioSource cached in Awake, only when SFXEnabled is true.
	/// </summary>
	public static void PlaySFX(AudioClip audioClip,bool changepitch)
	{
		bool enableSFX = true;
		if(SFXEnabled == enableSFX)_audioContext.PlayOneShot(audioClip);
	}
	
	public virtual void PlayClick ()
	{
		bool enableSFX = true;
		if(SFXEnabled == enableSFX) GetComponent<AudioSource>().PlayOneShot(GlobalClickSound);
	}
	
	public virtual void HideContinue()
	{
	}

	public virtual void ShowContinue()
	{
	}
	
	public GameObject ContinueButton;
	public GameObject StartButton;
	public GameObject LevelSelect;
	private GameObject LevelSelectGO;
	
	public GameObject SDGameBoardPrefab;
	public GameObject HDGameBoardPrefab;
	
	/// <summary>
	/// Picks the HD prefab on tablets and the SD prefab otherwise, then caches its GameBoard
	/// component and the scene's Timer; ContinueGame calls this again after destroying the old
	/// board.
	/// </summary>
	public virtual void InitGameBoard ()
	{
	//create game board from script
		if(!Globals.isTablet)gameBoard = (GameObject)Instantiate(SDGameBoardPrefab); else gameBoard = (GameObject)Instantiate(HDGameBoardPrefab);
		gameBoardScript = (GameBoard)gameBoard.GetComponent(typeof(GameBoard));
		timer = (Timer)GameObject.Find ("Timer").GetComponent("Timer");
	}
		
	
	/// <summary>
	/// DestroyImmediate runs before the first yield. So when ContinueGame starts this coroutine and
	/// then calls InitGameBoard, the old board is gone before gameBoard is reassigned. Unloading
	/// unused assets and a GC collection follow.
	/// </summary>
	public virtual IEnumerator DestroyGameBoard ()
	{
		DestroyImmediate(gameBoard);
		yield return Resources.UnloadUnusedAssets();
    	System.GC.Collect();
	}
	
	[NonSerialized]
	public static GameObject loader;
	
	/// <summary>
	/// Caches the wait overlay (hidden), the click sound, the audio source and analytics in
	/// statics. It then reparents any leftover loading screen under the main camera at local z -9,
	/// builds the board, and sets FinalLevel to 50, or 100 on tablets.
	/// </summary>
	public virtual void Awake()
	{
		ChartBoostScript.StartCoroutine(ChartBoostScript.Init());
		_WaitObject = WaitObject; 
		_WaitObject.SetActiveRecursively(false);
		_GlobalClickSound = GlobalClickSound;
		
		loader = GameObject.Find("LoadingScreen(Clone)");
		if(loader)
		{
			loader.transform.parent = Camera.main.gameObject.transform;
			loader.transform.localPosition = new Vector3(0,0,- 9.0f);
		}
		InitGameBoard();
		
		FinalLevel = 50;
		if (Globals.isTablet) FinalLevel = 100;
		
		_audioContext = audio;
		
		_DemoGame = Globals.isDemo;
		_analytics = analytics;
		
	}
	
	/// <summary>
	/// Loads settings and plays the intro. Boolean prefs default to 1, so a missing key turns the
	/// option on, and only enabled options are written back. The intro runs at timeScale 0.95 on
	/// background 24 and waits for the StartIntro object to destroy itself. It then switches to
	/// menu background 20, restores timeScale 1 and reads LevelReached and SelectedLevel.
	/// </summary>
	public virtual IEnumerator Start()
	{
		UnlockedLevels = PlayerPrefs.GetInt("DemoLevels",0);
		
		ForceOut();
		
		
		
		Application.targetFrameRate = FPS;	
		HideContinue();
		
		analytics.StartCoroutine(analytics.GetLevelCountData());
		Debug.Log("Requested data- hopefully.");
	
		if(PlayerPrefs.GetInt("MusicEnabled",1) == 1) MusicEnabled = true;
		if(PlayerPrefs.GetInt("TimedMode",1) == 0) TimedMode = false;
		
		MusicScript.MusicEnabled = MusicEnabled;
		
		if(PlayerPrefs.GetInt("SFXEnabled",1) == 1) SFXEnabled = true;
		if(PlayerPrefs.GetInt("TipsEnabled",1) == 1) TipsEnabled = true;
		// When the key is missing, the default comes from Globals.TabletDPI, so the flag turns on
		// only if that value is 1.
		if(PlayerPrefs.GetInt("TabletEnabled", Globals.TabletDPI) == 1) TabletEnabled = true;
		
		if(TimedMode) PlayerPrefs.SetInt("TimedMode",1);
		if(SFXEnabled) PlayerPrefs.SetInt("SFXEnabled",1);
		if(TipsEnabled) PlayerPrefs.SetInt("TipsEnabled",1);
		if(TabletEnabled) PlayerPrefs.SetInt("TabletEnabled",1);
		if(MusicEnabled) PlayerPrefs.SetInt("MusicEnabled",1);

		// Only with NookForceSmallLevelset set does the stored tablet option override the detected
		// Globals.isTablet.
		if(Globals.NookForceSmallLevelset) Globals.isTablet = TabletEnabled;

		FadeOut();
		PrepareTrack(0);
		Camera.main.enabled = true;
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		Time.timeScale = 0.95f;
		MultiStageAnim.startTime = Time.time + 5;
		yield return StartCoroutine(SetBackground(24));
		
		GameObject oldcam = GameObject.Find("LoadCam");
		if(oldcam) DestroyImmediate(oldcam);
		GameObject go = GameObject.Find("StartIntro");
		cameraScript.setTarget(-5);
		go.transform.position = new Vector3(-4.5f, 0.55f, 3.0f);
		
		yield return new WaitForSeconds(0.5f);
		//going to /start/ the music loading intro here by putting it in the past! :3
		MultiStageAnim.startTime = Time.time - (0.05f +0.85f);
		MusicScript.Play();
		FadeIn();
			yield return new WaitForSeconds(Globals.FadeOutTime);
		Destroy(loader);
		yield return new WaitForSeconds(0.25f);

		//wait for countdown to finish
		 while (go != null ) yield return new WaitForSeconds(0.1f); //wait for it to kill itself
		yield return StartCoroutine(SetBackground(20));
		Time.timeScale = 1;
		
		//delete loading splash
		LoadingObject.SetActiveRecursively(false);
		LoadingObject.transform.rotation = Quaternion.identity;
		
		MaxLevel = PlayerPrefs.GetInt("LevelReached",1);
		if (MaxLevel < 1) MaxLevel = 1; //Odd bug that seems to happen on build rebuild. Using as a nasty patch.
		if(LevelSelectGO != null) clearLevelSelect();
		
		NextLevel = PlayerPrefs.GetInt("SelectedLevel",1);
		 yield return new WaitForSeconds(Globals.FadeOutTime);
		FadeIn();
		
	}
	
	public virtual void FixedUpdate ()
	{
		
		// Starts a fresh CheckPurchaseFlags coroutine every fixed step; the flags it reads are
		// reset once handled, so later runs find nothing to do.
		StartCoroutine(CheckPurchaseFlags());
		
	}
	
	/// <summary>
	/// Reads the PurchaseError and PurchaseComplete prefs. An error value of 1 spawns the failure
	/// dialog, and any positive error value is cleared and hides the wait overlay. A completion
	/// spawns the success dialog, reports the purchase to analytics, reloads the unlocked level
	/// count and clears its flag. It then waits until the dialog is closed and, on purchase
	/// backgrounds 25 or 26 after a completion of 1, fades to the menu. While restoring, both flags
	/// are cleared and no dialog is shown.
	/// </summary>
	public virtual IEnumerator CheckPurchaseFlags ()
	{
		
		if(IAP.Restoring == false)
		{
			int PE = PlayerPrefs.GetInt("PurchaseError",0);
			int PC = PlayerPrefs.GetInt("PurchaseComplete",0);
			GameObject go;

		if(PE > 0)
		{
			if(PE == 1)
			{
				go = (GameObject)Instantiate(PayFail, new Vector3(0,0,0), Quaternion.identity);
				// Placed 30 units along z from the camera.
				go.transform.position = Camera.main.transform.position + new Vector3(0,0,30);
				ErrorObject = go;
			}
			
			PlayerPrefs.SetInt("PurchaseError",0);
			_WaitObject.SetActiveRecursively(false);
		}

		if(PC > 0)
		{
			go = (GameObject)Instantiate(PaySuccess, new Vector3(0,0,0), Quaternion.identity);
			go.transform.position = Camera.main.transform.position + new Vector3(0,0,30);
			ErrorObject = go;
			
			string purchasedID = PlayerPrefs.GetString("LastPurchased");
			int UL = UnlockedLevels;
			// UL is taken before GetUnlockedLevels below recomputes UnlockedLevels.
			analytics.StartCoroutine(analytics.RegisterPurchase(purchasedID,MaxLevel,UL,maximumUnlockableLevels));
			PlayerPrefs.SetString("LastPurchased",string.Empty);
			
			
			GetUnlockedLevels();
			
			PlayerPrefs.SetInt("PurchaseComplete",0);
			_WaitObject.SetActiveRecursively(false);
			
		}
		
		if(ErrorObject)
		{
			while(ErrorObject)
			{
				yield return new WaitForSeconds(0.25f);
			}
			
			if(BackgroundID == 25 || BackgroundID == 26) //continue gameplay unlock screen
			{
				if(PC == 1)
				{
					StartCoroutine(FadeToMenu());
				}
			}
			
		}
		
		}
		else
		{
			PlayerPrefs.SetInt("PurchaseComplete",0);
			PlayerPrefs.SetInt("PurchaseError",0);
		}
		
	}
	
	/// <summary>
	/// Lets other coroutines block until the purchase dialog in ErrorObject is destroyed.
	/// </summary>
	public static IEnumerator WaitForDialogClose()
	{
		while(ErrorObject)
			{
				yield return new WaitForSeconds(0.25f);
			}
	}

	public bool firstFrame = true;
	public float touchedtime;

	public virtual void Update()
	{

		if(!inInstructions)
		{
		if(firstFrame)
		{
			firstFrame = false;
		}
		// && binds tighter than ||, so Escape acts only when no dialog is open, while the Menu key
		// acts even inside one.
		if(Input.GetKeyDown("escape") && isInDialog() == false || Input.GetKeyDown(KeyCode.Menu)) if(!inInstructions) OnMenuHit(); //backwards logic for a reason, faster exit on dialogues
		// inDialog must be exactly 0; the -100 set by ContinueGame also stops board updates, even
		// though isInDialog reports false for it.
		if(gameBoard && inDialog == 0)
		{
			gameBoardScript.GameUpdate();
		}
		}
		
	}
	
	public virtual void ExitLevelSelectPlay ()
	{
		StartCoroutine(StartGameFrom(NextLevel));
	}
	
	/// <summary>
	/// Skipped once StartGameFrom has set alreadystarted, so Escape cannot tear down level select
	/// while a level is loading.
	/// </summary>
	public virtual IEnumerator ExitLevelSelect ()
	{
		if(!alreadystarted)
		{
		FadeOut();
		yield return new WaitForSeconds(0.3f);
		if(LevelSelectGO) Destroy(LevelSelectGO);
		LevelSelectGO = null;
		StartCoroutine(restartMenu());
		yield return new WaitForSeconds(0.3f);
		FadeIn();
		}
	}
	
	/// <summary>
	/// Ignored during instructions, in any dialog and while a level is cleared. Before a game
	/// starts, it leaves level select if one is shown and otherwise runs Quit; during play it
	/// pauses. Neither coroutine changes gameStarted before its first yield, so at most one branch
	/// fires.
	/// </summary>
	public virtual void OnMenuHit ()
	{
		
		if(!inInstructions)
		{
		if(isInDialog() == false && GameBoard.levelcleared == false)
		{
			if(GameBoard.gamePaused == false)
			{
				if(GameBoard.gameStarted == false)
				{
					if(LevelSelectGO != null) 
					{
						StartCoroutine(ExitLevelSelect());
					}
					else 
					{
						StartCoroutine(Quit()); //only apply to intro/main menu
					}
				}
			}
			
			
			if(GameBoard.gamePaused == false)
			{
			if(GameBoard.gameStarted == true)
			{
				PauseGame();	
			}
			}
		}
		}
	}
	
	/// <summary>
	/// Shows the level-complete popup with time, score and match counts. LCObject keeps the popup
	/// so other screens can tell it is open. The popup sits at the camera's x with z 15 and y 0,
	/// and the dialog counter is raised only until it slides in.
	/// </summary>
	public virtual IEnumerator LevelCompleted (int level, int score, int matches)
	{
		inLevelComplete = true;
		EnterDialog();
		
		
		string timeString = Timer.TimeString(GameBoard.GameTime);
		string TimeLeft = Timer.TimeString(timer.GetTimeLeft());
		
		completedLevel = level;
		PlayTrack(14);
		//show level completed popup
		if(snowParticles == null) snowParticles = (GameObject)Instantiate(snowParticlesPrefab, new Vector3(20, 0.5f, 20), Quaternion.identity);
		GameObject options = (GameObject)Instantiate(LevelComplete, Camera.main.transform.position, Quaternion.identity);
		LCObject = options;
		Vector3 v = options.transform.position;
		v.z = 15;
		options.transform.position = v;
		v = options.transform.position;
		v.y = 0;
		options.transform.position = v;
		
		LevelCompleteManager LCM = (LevelCompleteManager)options.GetComponent(typeof(LevelCompleteManager));
		string Bonustxt = string.Empty;
		// The cast applies before the multiplication, so 12.7 s left gives 12 * 10 and a bonus of
		// +120.
		if(timer.GetTimeLeft() > 0)Bonustxt = " (+"+((int)timer.GetTimeLeft()*10)+")";
		LCM.SetData("Level "+level+" Completed",timeString,TimeLeft+Bonustxt,""+score,""+matches,""+GameBoard.match4count,""+GameBoard.match5count);
		
		yield return new WaitForSeconds(0.3f);
		LCM.SlideIn();
		ExitDialog();
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
	}

	
	public virtual IEnumerator GameCompleteClosed()
	{
		yield return StartCoroutine(ViewCredits());
	}
	
	public virtual IEnumerator GameCompleted ()
	{
		GUIChecks.FocusFree = true;
		GameBoard.gameStarted = false;
		GameBoard.cleared = false;
		inGameCompleteScreen = true;
		FadeOut();
		yield return new WaitForSeconds(Globals.FadeOutTime);
		yield return StartCoroutine(SetBackground(21));
		LeaveGameArea();
		
		PlayTrack(13);
		FadeIn();
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		GetComponent<AudioSource>().PlayOneShot(HoHoHo);
		
	}
	
	/// <summary>
	/// Decides what follows the popup. crit1 is true when more levels can be bought and the level
	/// is a multiple of 5 above 7, or otherwise when no purchases have been made; crit2 stays
	/// false. Example: level 10 with levels for sale shows the upsell, while level 3 after a
	/// purchase goes to level select, or to GameCompleted if it equals FinalLevel.
	/// </summary>
	public virtual IEnumerator LevelCompleteClosed ()
	{
		LCObject = null;
		
		MusicScript.FadeMusicOut();
		
		yield return new WaitForSeconds(0.7f);
		
		bool crit1 = IAP.MoreLevelsAvailable();
		if (crit1)
		{
			crit1 = completedLevel % 5 == 0;
		}
		if (crit1)
		{
			crit1 = completedLevel > 7;
		}
		if(!crit1) crit1 = !IAP.PurchasesHaveBeenMade();
		
		bool crit2 = false;
		
		if(crit1 || crit2)
		{
			DisplayUpsell = true;
			
			ShowUpsell();
			
			DisplayUpsell = false;
			
		}
		else if(completedLevel == FinalLevel)
		{
			StartCoroutine(GameCompleted());
			completedLevel = 1;
		}
		else 
		{
			
			StartCoroutine(BackToLevelSelect());

		}
		
		GameBoard.levelcleared = false;
		inLevelComplete = false;
		
	}
	
	/// <summary>
	/// inDialog counts nested dialogs, and each EnterDialog pairs with an ExitDialog. ExitDialog
	/// clamps at 0, so one ExitDialog after the -100 set by ContinueGame brings the count straight
	/// to 0.
	/// </summary>
	public static void EnterDialog()
	{
		inDialog ++;
	}

	public static void ExitDialog()
	{
		inDialog --;
		if(inDialog < 0) inDialog = 0; 
	}

	/// <summary>
	/// True only for a count of 1 or more, so the negative value from ContinueGame counts as no
	/// dialog.
	/// </summary>
	public static bool isInDialog()
	{
		bool returnBool;
		if (inDialog < 1) returnBool = false; else returnBool = true;
		return returnBool;
	}
	
	[NonSerialized]
	public static int completedLevel;
	[NonSerialized]
	public static GameObject LCObject;
	[NonSerialized]
	public static bool inLevelComplete;
	public bool inGameCompleteScreen;
	[NonSerialized]
	public static int inDialog;
	public bool InCredits;
	
	[NonSerialized]
	public static GameObject options;
	[NonSerialized]
	public static GameObject credits;

	[NonSerialized]
	public static bool inPauseMenu;
	[NonSerialized]
	public static bool alreadystarted = false;

	[NonSerialized]
	public static bool inInstructions;

	/// <summary>
	/// Swaps to credits background 22 and track 13, remembering the previous track and background.
	/// It polls every 0.1 s until an object named CreditsScreen appears, then until it is gone.
	/// Afterwards it restores the saved background and track, or rebuilds the main menu when
	/// reached from the game-complete screen.
	/// </summary>
	public virtual IEnumerator ViewCredits ()
	{
		
		InCredits = true;
		EnterDialog();
		int musicid = playingtrack;
		if(GameBoard.gameStarted) PauseMenu.BroadcastMessage("SlideOut");
		
		// If track 13 is already playing, it continues without a fade.
		if(playingtrack != 13) MusicScript.FadeMusicOut();
		FadeOut();
	
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		PlayTrack(13);
		
		int bkgid = BackgroundID;
		yield return StartCoroutine(SetBackground(22));
		
		while(credits == null)
		{
			credits = GameObject.Find("CreditsScreen");
			yield return new WaitForSeconds(0.1f);
		}
		
		
		FadeIn();
		
		while(credits != null) yield return new WaitForSeconds(0.1f);
		
		MusicScript.FadeMusicOut();
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		if(!inGameCompleteScreen) 
		{
			yield return StartCoroutine(SetBackground(bkgid));
			PlayTrack(musicid);
		}
		else 
		{
			
			StartCoroutine(restartMenu());
		}
		
		
		FadeIn();
		
		ExitDialog();
	
		InCredits = false;
	
	}
	
	/// <summary>
	/// Opens options on background 23 and keeps the OptionsScreen object at z 3.25 and y 0.5,
	/// re-finding and re-placing it every 0.1 s. The loop also continues while credits opened from
	/// options are showing, so the old background returns only after both close. During play it
	/// dims and slides the pause menu back rather than fading in.
	/// </summary>
	public virtual IEnumerator ViewOptions ()
	{
		
		EnterDialog();
		if(GameBoard.gameStarted) PauseMenu.BroadcastMessage("SlideOut");
		FadeOut();
	
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		int obkgid = BackgroundID;
		yield return StartCoroutine(SetBackground(23));
		
		while(options == null)
		{
			options = GameObject.Find("OptionsScreen");
			yield return new WaitForSeconds(0.1f);
		}
		
		Vector3 v = options.transform.position;
		v.z = 3.25f;
		options.transform.position = v;
		v = options.transform.position;
		v.y = 0.5f;
		options.transform.position = v;
	
		FadeIn();
	
		while(options != null || InCredits)
		{
			yield return new WaitForSeconds(0.1f);
			
			options = GameObject.Find("OptionsScreen");
			
			if(options)
			{
				v.z = 3.25f;
				options.transform.position = v;
				v = options.transform.position;
				v.y = 0.5f;
				options.transform.position = v;
							
			}
			
		}
		
		yield return StartCoroutine(SetBackground(obkgid));
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		if(GameBoard.gameStarted)
		{
			Dim();
			PauseMenu.BroadcastMessage("SlideIn");
		}
		else FadeIn();
		
		ExitDialog();
		
	}
	
	public virtual void CreditsClosed ()
	{
	}
	public virtual void OptionsClosed ()
	{
	}
	
	/// <summary>
	/// Fades out, then dims and slides the pause menu in for a running game, or fades fully in on
	/// menus.
	/// </summary>
	public virtual IEnumerator _OptionsClosed ()
	{
		FadeOut();
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		if(GameBoard.gameStarted) Dim(); else FadeIn();
	
	
		if(GameBoard.gameStarted)PauseMenu.BroadcastMessage("SlideIn");
		
	
	}
	
	/// <summary>
	/// These wrappers message the main camera, so a component there must handle ForceOut, FadeOut,
	/// Dim, Bright and FadeIn; SendMessage logs an error when no receiver exists.
	/// </summary>
	public static void ForceOut()
	{
		Camera.main.SendMessage("ForceOut");
	}
	
	public static void FadeOut()
	{
		Camera.main.SendMessage("FadeOut");
	}
	
	public static void Dim()
	{
		Camera.main.SendMessage("Dim");
	}
	
	public static void Bright()
	{
		Camera.main.SendMessage("Bright");
	}
	
	public static void FadeIn()
	{
		Camera.main.SendMessage("FadeIn");
	}
	
	/// <summary>
	/// Loads a track without starting it; Start uses this for the menu track before the intro.
	/// </summary>
	public virtual void PrepareTrack(int id)
	{
		PlayTrack(id,false);
	}
	
	public virtual void PlayTrack (int id)
	{
		PlayTrack(id, true);
	}
	
	public virtual IEnumerator EndDemo()
	{
		LoadingObject.SetActiveRecursively(false);
		MusicScript.FadeMusicOut();
		FadeOut();
		yield return new WaitForSeconds(1.0f);
		ShowUpsell();
	}
	
	/// <summary>
	/// Loads the scene for id only when it differs from playingtrack; for the same id it just
	/// resumes play when asked. With music off, it stops playback and loads silently.
	/// </summary>
	public virtual void PlayTrack (int id, bool startPlaying)
	{
		if(!MusicEnabled) MusicScript.Stop();
		if (!MusicEnabled) startPlaying = false;
		
		if(id != playingtrack)
		{
		MusicScript.Load(musicTrackScene[id],startPlaying);
		playingtrack = id;
		if(startPlaying) playingtrack = id;
		}
		else 
		{
			if (startPlaying) MusicScript.Play();
		}
	}	
	
	public virtual void ToggleTimed (bool i)
	{
		TimedMode = i;
	}
	
	public virtual void ToggleTablet (bool i)
	{
		Globals.isTablet = i;
	}
	
	public virtual void ToggleTips (bool i)
	{
		TipsEnabled = i;
	}

	public virtual void ToggleMusic (bool i)
	{
		MusicEnabled = i;
		MusicScript.MusicEnabled = MusicEnabled;
		PlayTrack(playingtrack);
	}

	public virtual void ToggleSFX (bool i)
	{
		SFXEnabled = i;
	}

	/// <summary>
	/// Cycles levels through tracks 1 to 5 with (level - 1) % 5 + 1, so level 7 gives 2 and level
	/// 10 gives 5. Level 0 gives -1 % 5 = -1 in C#, hence track 0. The track is only loaded here;
	/// LoadedLevel starts it.
	/// </summary>
	public virtual void SetMusic (int level)
	{
		int ts;
		
		int ml = (level - 1) % 5 + 1;
		
		if (ml == 5) ts = 5; else ts= ml;
		
		PlayTrack(ts,false);
	}
	
	/// <summary>
	/// Same reset as restartMenu wrapped in a fade-out and fade-in; CheckPurchaseFlags uses it
	/// after a purchase on the upsell screen.
	/// </summary>
	public virtual IEnumerator FadeToMenu ()
	{
		FadeOut();
		yield return new WaitForSeconds(Globals.FadeOutTime);
		alreadystarted = false;
		EnableMenuSparkles();
		
		gameBoardScript.EndGame();
		
		
		cameraScript.setTarget(-5);
		
		yield return StartCoroutine(SetBackground(20));
		PlayTrack(0,true);
		FadeIn();
		inDialog = 0;
	}
	
	/// <summary>
	/// Resets the game-state flags, ends the board's game, aims the camera at -5 and loads menu
	/// background 20 with track 0. It does no fading itself, so callers fade around it.
	/// </summary>
	public virtual IEnumerator restartMenu()
	{
		GUIChecks.FocusFree = true;
		GameBoard.gameStarted = false;
		GameBoard.cleared = false;
		alreadystarted = false;
		
		EnableMenuSparkles();
		
		gameBoardScript.EndGame();
		
		cameraScript.setTarget(-5);
		
		yield return StartCoroutine(SetBackground(20));
		PlayTrack(0,true);
		
		inDialog = 0; //need to force the game to be playable, or else ELBOWED
	}
	
	/// <summary>
	/// Raising the dialog counter stops GameUpdate in Update; ResumeGame undoes each step in
	/// reverse.
	/// </summary>
	public virtual void PauseGame ()
	{
		EnterDialog();
		Dim();
		gameBoard.SendMessage("onPause");

		PauseMenu.BroadcastMessage("SlideIn");
		inPauseMenu = true;
	}
	
	public virtual void ResumeGame ()
	{
		inPauseMenu = false;
		PauseMenu.BroadcastMessage("SlideOut");
		Bright();
		ExitDialog();
		gameBoard.SendMessage("onContinue");
	}
	
	/// <summary>
	/// Opens level select: it loads background 19, moves the camera target to -10 and spawns the
	/// selector at (-9.5, 0.5, 15), replacing any old selector and any level-complete popup.
	/// inDialog -100 halts board updates while still letting Escape through, and the board is
	/// rebuilt for the next level.
	/// </summary>
	public virtual IEnumerator ContinueGame()
	{
		ChartBoostScript.CacheInterstitial();
		FadeOut();
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		yield return StartCoroutine(SetBackground(19));
		
		yield return new WaitForSeconds(0.2f);
		cameraScript.setTarget(-10);
		
		if(LevelSelectGO != null) clearLevelSelect();
		if(LCObject) Destroy(LCObject);
		LevelSelectGO = (GameObject)Instantiate(LevelSelect, new Vector3(-9.5f,0.5f,15), Quaternion.identity);
		inDialog = -100;
		
		//now destroy and recreate gameboard
		
		StartCoroutine (DestroyGameBoard());
		InitGameBoard();
		FadeIn();
	}
	
	/// <summary>
	/// Resets alreadystarted only when a selector existed.
	/// </summary>
	public virtual void clearLevelSelect ()
	{
		if(LevelSelectGO != null) 
		{
			Destroy(LevelSelectGO);
			alreadystarted = false;
			LevelSelectGO = null;
		}
	}
	

	
	/// <summary>
	/// While inInstructions is set, Update and OnMenuHit do nothing; the loop polls every 0.3 s
	/// until the spawned help object is destroyed.
	/// </summary>
	public virtual IEnumerator ViewInstructions()
	{
		//spawn the help screen and show it until it is closed
		PauseMenu.BroadcastMessage("SlideOut");
		inInstructions = true;
		GameObject credits = (GameObject)Instantiate(HelpObject, Camera.main.transform.position + new Vector3(0,0,1), Quaternion.identity);
		while(credits != null) yield return new WaitForSeconds(0.3f);
		inInstructions = false;
		PauseMenu.BroadcastMessage("SlideIn");
	}
	
	
	public virtual void HelpClosed()
	{
		gameBoardScript.onContinue();
	}
	
	/// <summary>
	/// Leaves the pause menu, forces inDialog to 0 and clears the board before reloading lastLevel.
	/// </summary>
	public virtual void Restart()
	{
		gameBoard.SendMessage("onContinue");
		Bright();
		PauseMenu.BroadcastMessage("SlideOut");
		inPauseMenu = false;
		inDialog = 0;
		gameBoardScript.clearLevel();
		StartCoroutine(StartGameFrom(lastLevel));
	}
	
	public virtual void StartGame()
	{
		StartCoroutine(ContinueGame());
	}

	public int lastLevel;

	/// <summary>
	/// Loads level i behind a fade and the loading screen. Starting level 1 after a different level
	/// resets the MagicHintTold pref. Music fades only when the level changes, and an interstitial
	/// is shown while fewer than 50 levels are unlocked. The board starts after one more fade
	/// period.
	/// </summary>
	public virtual IEnumerator StartGameFrom (int i)
	{
		alreadystarted = true;
		
		if(i == 1 && lastLevel != 1) PlayerPrefs.SetInt("MagicHintTold",0);
		
		
		DisableMenuSparkles();
		FadeOut();
	
		yield return new WaitForSeconds(Globals.FadeOutTime);
		LoadingObject.SetActiveRecursively(true);
		clearLevelSelect();
		
		//music:
		if(lastLevel != i) MusicScript.FadeMusicOut();
		
		lastLevel = i;
		// Not awaited; SetBackground skips the swap if another background change happened within
		// 0.4 s.
		StartCoroutine(SetBackground(GetBackgroundId(i)));
		
		if(UnlockedLevels < 50)ChartBoostScript.ShowInterstitial ();
		
		SetMusic(i);
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		gameBoardScript.StartGame(i);
	}


	[NonSerialized]
	public static bool SettingBackground;
	[NonSerialized]
	public static GameObject BackgroundObject;
	/// <summary>
	/// Time of the last applied background change, which SetBackground uses to ignore calls within
	/// 0.4 s.
	/// </summary>
	public float lastBackgroundChange;
	/// <summary>
	/// Ids: 0 to 11 are level backgrounds from GetBackgroundId, 19 level select, 20 main menu, 21
	/// game complete, 22 credits, 23 options, 24 intro, 25 and 26 purchase screens.
	/// </summary>
	[NonSerialized]
	public static int BackgroundID = 21;
	
	[NonSerialized]
	public static float camPosX;
	/// <summary>
	/// Saves the camera's x and moves it to x 20; JoinGameArea restores the saved x, so it is
	/// meaningful only after a LeaveGameArea.
	/// </summary>
	public static void LeaveGameArea()
	{
		camPosX = Camera.main.transform.position.x;
		Vector3 v = Camera.main.transform.position;
		v.x = 20;
		Camera.main.transform.position = v;
	}
	
	public static void JoinGameArea()
	{
		Vector3 v = Camera.main.transform.position;
		v.x = camPosX;
		Camera.main.transform.position = v;
	}
	
	/// <summary>
	/// LevelReached is saved only when i beats the best so far, but i is always recorded as the
	/// selected level.
	/// </summary>
	public virtual void ReachedLevel (int i)
	{
		if(i >MaxLevel)
		{
			MaxLevel = i;
			PlayerPrefs.SetInt("LevelReached",MaxLevel);
			
			UnityEngine.Debug.Log("Saved highest level of "+MaxLevel);
		}
		PlayerPrefs.SetInt("SelectedLevel",i);
		NextLevel = i;
	}
	
	/// <summary>
	/// Finishes a level load: hides the loading screen, aims the camera at 0, starts the track
	/// loaded by SetMusic, fades in and records progress.
	/// </summary>
	public virtual IEnumerator LoadedLevel (int i)
	{
		LoadingObject.SetActiveRecursively(false);
		cameraScript.setTarget(0);
		
		MusicScript.Play();
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		FadeIn();
		
		ReachedLevel(i);
	}
	
	/// <summary>
	/// Resets the game through restartMenu, then opens level select through ContinueGame; neither
	/// is awaited.
	/// </summary>
	public virtual IEnumerator BackToLevelSelect()
	{
		FadeOut();
		yield return new WaitForSeconds(Globals.FadeOutTime);
		if(snowParticles)Destroy(snowParticles);
		StartCoroutine(restartMenu());
		StartCoroutine(ContinueGame());
		inDialog = -100;
	}
	
	/// <summary>
	/// From level select it returns to the main menu, and from the main menu it quits the
	/// application. During play it fades the music and rebuilds the menu. Every path that continues
	/// ends by fading in and playing track 0.
	/// </summary>
	public virtual IEnumerator Quit()
	{
		//go to menu
		PauseMenu.BroadcastMessage("SlideOut");
		inPauseMenu = false;
		FadeOut();
		
		yield return new WaitForSeconds (Globals.FadeOutTime);
		
		if(GameBoard.gameStarted == false)
		{
			if(LevelSelectGO != null)
			{
				FadeOut();
				StartCoroutine(restartMenu());
				yield return new WaitForSeconds(Globals.FadeOutTime);
				FadeIn();
			}
			else
			{
				MusicScript.FadeMusicOut();
				Application.Quit();
			}
		}
		else
		{
			//remove gameboard
			MusicScript.FadeMusicOut();
			yield return new WaitForSeconds (Globals.FadeOutTime);

			StartCoroutine(restartMenu());
			yield return new WaitForSeconds (Globals.FadeOutTime);
			
			FadeIn();
		}
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		FadeIn();
		PlayTrack(0);
	}

/// <summary>
/// Replaces the BKG object with the scene Background+i, loaded additively. A call within 0.4 s of
/// the last applied change does nothing and leaves BackgroundID unchanged. It destroys the old BKG,
/// frees unused assets and polls every 0.1 s for the new BKG. It then centres it on the camera,
/// scales it and parents it to the camera.
/// </summary>
public virtual IEnumerator SetBackground (int i)
    {
		
		if(Time.time - lastBackgroundChange <= 0.4f) {}
		else 
		{
		lastBackgroundChange = Time.time;
	
		BackgroundID = i;
		
        GameObject go = GameObject.Find ("BKG");
		
        if (go)
        {
            DestroyImmediate(go);
        }
		
		yield return new WaitForSeconds(0.1f);
		
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		//load new background
		
		string sceneName = "Background"+i.ToString();
		
		//Hack to make the outro thingamy work
		if(i == 25)
		{
			// Only the last matching assignment counts: Background26_androidtablet on tablets,
			// Background26_android otherwise.
			if(!Globals.isTablet) sceneName = "background26";
			
			sceneName = "Background26_android";
			
			if(Globals.isTablet) sceneName = "Background26_androidtablet";
		}
		
		
		
		
			// The loaded scene must contain an object named BKG for the wait below to finish.
			Application.LoadLevelAdditive(sceneName);
		
		
        GameObject newgo = GameObject.Find ("BKG");
		
		while(newgo == null)
		{
			yield return new WaitForSeconds(0.1f);
			newgo = GameObject.Find ("BKG");
		}
		
        Background = newgo;
        newgo.transform.position = Camera.main.transform.position;
        Vector3 v = newgo.transform.position;
		
		// Centred on the camera at z 29 and y 0.5.
		v.z = 29;
		newgo.transform.position = v;
		newgo.transform.position = v;
		
		v.y = 0.5f;
		newgo.transform.position = v;
		
		//now fix
		
		float startaspect = newgo.transform.localScale.x / newgo.transform.localScale.y;
		
		
		// Divides both axes by the same factor, so the image keeps its shape while its x scale
		// becomes its y scale times Globals.aspect. Example: a 4 by 3 scale with aspect 1.6 is
		// divided by 0.8333, giving 4.8 by 3.6.
		newgo.transform.localScale = newgo.transform.localScale / (startaspect / Globals.aspect);
		
		if (i > -1 && i < 20)
		{
		Vector3 vscale = newgo.transform.localScale;
		
		// Level backgrounds below 20 are forced to 4:3, taken from their x scale.
		vscale.y = vscale.x / 1.3333334f;
		
		newgo.transform.localScale = vscale;
		}
		
		newgo.transform.parent = Camera.main.transform;
		
		// A y scale under 1 is enlarged uniformly until it reaches 1, so 0.8 gives a zoom of 1.25;
		// larger scales are left alone.
		float zoom = 1/newgo.transform.localScale.y; 
		if(zoom > 1) newgo.transform.localScale = newgo.transform.localScale * zoom;
		
		
		
		
		
		//parent negates background zooming...
		if (BackgroundID != 26 && BackgroundID != 20 && BackgroundID != 23)
		{
		}
		else newgo.transform.parent = Camera.main.transform;
		
		if(BackgroundID == 25 || BackgroundID == 26)
		{
			
			// Purchase screens 25 and 26 sit at z 12 instead of 29.
			v.z = 12;
			newgo.transform.position = v;
			
		}
		
		
		BackgroundObject = newgo;

		}
	}
	
	/// <summary>
	/// Maps a level to background id 0 to 11 by thresholds. Phones double the level first, so their
	/// 50 levels span the same range as 100 on tablets. Example: level 5 becomes 10 and gives id 3
	/// on a phone, but id 2 on a tablet; level 0 gives id 0.
	/// </summary>
	public static int GetBackgroundId(int level)
	{
		if(!Globals.isTablet) level *= 2;
		
		int id = 0;
		if (level >= 1) id = 1; //start at 0 level for tutorial
		if (level >= 4) id = 2;
		if (level >= 9) id = 3;
		if (level >= 17) id = 4;
		if (level >= 27) id = 5;
		if (level >= 37) id = 6;
		if (level >= 47) id = 7;
		if (level >= 59) id = 8;
		if (level >= 72) id = 9;
		if (level >= 86) id = 10;
		if (level >= 100) id = 11;
		
		return id;
	}


	
}
