/*
 * Runs one match-three board. SetLevel parses a level text file into the static grid arrays (tile
 * ids, locked cells, ice, locks, extra borders) and starts the InitialiseLevel coroutine.
 * InitialiseLevel fills empty cells with random gems until the board has no ready-made match and
 * at least one move, then builds tiles, backgrounds and frame sprites and starts play. While play
 * runs, GameUpdate checks the timer and input through CheckTouches each frame and starts the
 * Update2 coroutine whenever no earlier run is suspended. Update2 animates falls and swaps,
 * accepts or reverses swaps, removes matches, refills columns, searches for moves and ends the
 * level. Bonuses mark cells with ProcessMatch and then remove them through ProcessRemovals, so
 * checkedCells doubles as the removal queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

[System.Serializable]
// Contains all game logic etc
public class GameBoardold : MonoBehaviour {
	public bool debugHintButton; //Allows debugging and testing. Displays a hint on screen when 'h' is pressed
	/// <summary>
	/// Count of entries on the level's bonus line; getRandomBonusId draws an index in 0..useTiles-1
	/// into BonusesInUse.
	/// </summary>
	public int useTiles;
	
	//The sprite manager
	// Level sprite manager
	public GameObject SpriteManagerPrefab; //Sprite Manager prefab; should have SpriteManager script as well as the spriteMangaer call script
	public GameObject SpriteManagerParent; //Sprites; Alway sit at one unit in Z
	/// <summary>
	/// Receives SlideOut and SlideIn broadcasts when a level loads, is won or ends in game over.
	/// </summary>
	public GameObject SidebarScroller;
	
	/// <summary>
	/// Local z depth of each sprite layer, indexed like spriteLayers; ReloadSpriteManagers places
	/// each new manager at this depth under the board parent.
	/// </summary>
	public float[] zorder = new float[numSpriteLayers];
	/// <summary>
	/// Gem sprites live on this layer; the constructor derives iceLayer and shadowLayer from it,
	/// and lock overlays use iconLayer+1.
	/// </summary>
	public int iconLayer = 4;
	public int iceLayer;
	public int shadowLayer;
	
	/// <summary>
	/// Only indices below numSpriteLayers are read, and ReloadSpriteManagers builds a manager only
	/// for layers whose material is set.
	/// </summary>
	public Material[] spriteMaterials = new Material[10];
	
	public static float iconSize = 66; //Pixel size of actual on-screen sprite
	
	/// <summary>
	/// Bound for every loop over sprite layers and the length of SMObjects, spriteLayers and
	/// zorder.
	/// </summary>
	public static int numSpriteLayers = 7;
	/// <summary>
	/// Unlocked bonus tiles are drawn on this layer; GameUpdate ticks it every running frame
	/// together with iconLayer.
	/// </summary>
	public static int BonusLayer = 6;
	
	/// <summary>
	/// Host objects of the layer managers; each SetLevel destroys and recreates them.
	/// </summary>
	public static GameObject[] SMObjects = new GameObject[numSpriteLayers];
	/// <summary>
	/// Copies of the level size written by calcBoardSizes.
	/// </summary>
	public static float _levelWidth, _levelHeight;
	public static LinkedSpriteManager[] spriteLayers = new LinkedSpriteManager[numSpriteLayers]; //Number sprite layers, must equal number of different material layers
	
	public float boardWidth = 0.4f; //Percentage of screen app may take up
	public float boardHeight = 0.4f; //Percentage of screen app may take up
	
	/// <summary>
	/// Overwritten with the size from each level file. The static grids below were sized when this
	/// was still 20, giving 21 columns and rows, so loops that run to levelWidth inclusive stay
	/// inside the arrays only while levels fit that grid.
	/// </summary>
	public static int levelWidth = 20; //The width of the level
	public static int levelHeight = 20; //The height of level
	
	public GameObject HintObject; //Green hint arrow prefab
	
	public Timer timerObject; //Countdown
	
	public GameObject relaxedObject;
	
	// Gameboard class
	// Handles everything about rendering and checking matches
	public GameObject boardObject;
	public GameObject mainGame; //Contains the MainGame.cs script
	public MainGame mainGameScript;
	public GameObject scoreCounter; //Score counter
	public GameObject levelCounter; //Level counter
	public GameObject timeCounter; //Time
	public GameObject BorderObject; //Border object
	public GameObject Cursor; //Sprite for border showing selected tile
	public GameObject RedBorder; //Sprite for red border showing bonus tile
	public GameObject MagicParticles; //Particles for when a tile is removed
	public GameObject MatchParticles; //Particles for when a tile is removed
	public GameObject PlayObject; //Play
	public GameObject WellDoneObject; //Well Done
	public GameObject DoubleBonusObject; //Double bonus
	public GameObject CrackerParticle; //Particles for a horizontal cracker removed
	public GameObject LightningParticle; //Particles for a lightning bolt removed
	public GameObject CloverParticle; //Particles for a clover removed
	public GameObject SunSmallParticle; //Particles for a sun small when used
	public GameObject SunLargeParticle; //Particles for a sun large when used
	public GameObject Egg;
	public GameObject GlowParticle;
	public MagicScript magicScript;
	/// <summary>
	/// Magic meter: a value of 1 or more sets BonusPower to 1 in ActionBonus, which widens bonus
	/// areas, and a powered bonus sets it back to 0. InitialiseLevel loads it from PlayerPrefs key
	/// MagicLevel.
	/// </summary>
	public static float MagicCount = 0; //how many magics
	/// <summary>
	/// Update2 shows a move hint once GameTime is more than 30 seconds past this value; every
	/// removal resets it.
	/// </summary>
	public float lastMove = 0; //Time of last move
	
	public bool moveHintPerformed = false;
	/// <summary>
	/// Set after their hint is shown in Update2, so the ice and magic hints appear at most once per
	/// instance.
	/// </summary>
	public bool iceHintPerformed = false;
	public bool magicHintPerformed = false;
	
	/// <summary>
	/// With the default iconLayer of 4 this gives iceLayer 2 and shadowLayer 3.
	/// </summary>
	public GameBoardold() {
		iceLayer = iconLayer-2;
		shadowLayer = iconLayer-1;
	}
	
	/// <summary>
	/// Ids loaded from the level file; InitialiseLevel restores gameBoardId from this copy before
	/// each attempt at generating a board.
	/// </summary>
	public static int[,] startBoardId = new int[levelWidth+1,levelHeight+1]; //Level id for each cell
	
	/// <summary>
	/// requestSwap sets this on both swapped cells, and ProcessMatchH/V set it on one cell of a run
	/// of four or more; ProcessRemovals turns a flagged cell in a long run into a bonus and then
	/// clears every flag.
	/// </summary>
	public static bool[,] GenerateBonus = new bool[levelWidth+1,levelHeight+1]; //Bonus generated in these cells
	/// <summary>
	/// Length of the run each cell was last counted in; ProcessRemovals compares it with 3, 4 and
	/// 5.
	/// </summary>
	public static int[,] MatchSize = new int[levelWidth+1,levelHeight+1]; //Size of match in that cell
	public static int matchcount = 0; //Number of match checks since last bonus
	public static int match4count = 0; //Number of matches of four
	public static int match5count = 0; //Number of matches of five
	public int Texturewidth = 64; //width of a single cell in the texture (for ice sprites)
	
	public static float[,] cellTime = new float[levelWidth+1,levelHeight+1]; //time that particle has been dead for
	
	/// <summary>
	/// 0 to LAST_GEM are gems, with COLLECT_GEM (13) as the collectable egg, and FIRST_BONUS (15)
	/// upward are bonus tiles.
	/// </summary>
	public static int[,] gameBoardId = new int[levelWidth+1,levelHeight+1]; //Id at position. -1 for no tile.
	public static GameObject[,] gameBoard = new GameObject[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Cached tile component per cell; swaps and forceSwap move objects between cells, so the cache
	/// is re-read after each move.
	/// </summary>
	public static BasicTile3D[,] gameBoardScript = new BasicTile3D[levelWidth+1,levelHeight+1];
	public static GameObject[,] gameBoardBKG = new GameObject[levelWidth+1,levelHeight+1]; //Background for tile shadow/ice
	
	public static Vector2[,] targetPosition = new Vector2[levelWidth+1,levelHeight+1]; //Target position for cell to go to
	public static Vector2[,] originalPosition = new Vector2[levelWidth+1,levelHeight+1]; //Set on creation for animation
	/// <summary>
	/// A value equal to the cell's own coordinates means the tile is not swapping; _cellIsClickable
	/// and Update2 rely on that.
	/// </summary>
	public static Vector2[,] SwitchingWith = new Vector2[levelWidth+1,levelHeight+1]; //Cell Position to switch with or -1 for no switch
	public static bool[,] cellMoving = new bool[levelWidth+1,levelHeight+1]; //Moving cell
	/// <summary>
	/// getCellID reports cells flagged here as empty (-1).
	/// </summary>
	public static bool[,] frozenCells = new bool[levelWidth+1,levelHeight+1]; //Frozen cells (ice)
	/// <summary>
	/// SetLevel first locks the whole 15x15 area and then unlocks each cell whose value in the
	/// level's cell grid is not zero.
	/// </summary>
	public static bool[,] lockedCells = new bool[levelWidth+1,levelHeight+1]; //Locked cells (don't render or move)
	/// <summary>
	/// Holds the cell-grid value minus one; generateTile uses it to choose the background sprite
	/// and its hit count, then sets it back to 0.
	/// </summary>
	public static int[,] iced = new int[levelWidth+1,levelHeight+1]; //Iced cells (draw ice)
	public static float[,] cellGravity = new float[levelWidth+1,levelHeight+1]; //gravity for dropping cell
	/// <summary>
	/// SetLevel writes only 1 here, for cells with a lock value; generateTile copies it into the
	/// tile's life and then zeroes it.
	/// </summary>
	public static int[,] cellLife = new int[levelWidth+1,levelHeight+1]; //Life of cell | 0 = normal, 1 = iced, 2 = locked cell (not rendered or moved)
	public static bool[,] hasLanded = new bool[levelWidth+1,levelHeight+1]; //If this cell has landed. false = falling
	/// <summary>
	/// Also serves as the removal mark: ProcessRemovals removes every landed tile whose flag is set
	/// and then clears all flags.
	/// </summary>
	public static bool[,] checkedCells = new bool[levelWidth+1,levelHeight+1]; //If this cell has been checked for a match. 
	public static bool[,] cellGlowing = new bool[levelWidth+1,levelHeight+1];
	public static bool[,] clearCells = new bool[levelWidth+1,levelHeight+1]; //If this cell can be cleared into two directions with 3 tiles in a row
	public static Sprite[,] sprites = new Sprite[levelWidth+1,levelHeight+1];
	public static Sprite[,] BKGsprites = new Sprite[levelWidth+1,levelHeight+1];
	
	// Our current level
	public static int level = 1;
	/// <summary>
	/// Bonus ids from the level's bonus line; only the first useTiles entries are read.
	/// </summary>
	public static int[] BonusesInUse = new int[30];
	public static int[] bonusInUse = new int[30];
	/// <summary>
	/// Gem ids from the level's gem line, each stored minus one; getRandomTileId reads the first
	/// useGems entries.
	/// </summary>
	public static int[] TilesInUse = new int[30];
	public static int useGems = 4;
	//Specified Tiles to use in level
	
	public static string[] lines = new string[60];
	/// <summary>
	/// A roll in 0..999 passes when it is at least 1000 - BonusChance*10. A value of 3 accepts
	/// 970..999, which is 30 of 1000. A value of -1 needs 1010, so no roll passes.
	/// </summary>
	public static int BonusChance = 3; //% chance of generating bonus when match made
	
	/// <summary>
	/// An x below 0 means nothing is selected; the code writes -1, -100 and -1000, and all of them
	/// fail the x &gt; -1 checks.
	/// </summary>
	public static Vector2 SelectedTile = new Vector2(-1,0);
	/// <summary>
	/// x of -1 means no bonus is held.
	/// </summary>
	public static Vector2 holdingBonusCell = new Vector2(-1,0);
	/// <summary>
	/// Lets CheckTouches skip the bonus logic when a held bonus is clicked a second time on the
	/// same cell.
	/// </summary>
	public static Vector2 LastClickedTile = new Vector2(-1,0);
	public static Vector2 LastSelectedTile;
	
	
	/// <summary>
	/// Per-column countdown: Update2 spawns a refill tile in a column only when its timer is at or
	/// below 0, then sets it to 0.28 seconds, which spaces out the dropping tiles.
	/// </summary>
	public float[] dropTimer = new float[levelWidth+1];
	
	/// <summary>
	/// Update2 sets this true when the armour goal is done and false again while egg or match goals
	/// remain. When it is true and nothing moves, the level is won. While it is false in timed
	/// mode, GameUpdate shows the clock.
	/// </summary>
	public static bool cleared = true;
	
	public Material glowMaterial;
	
	public Rect screenRect;
	
	// This, infamously, is the ZERO bonus
	public static int holdingBonus = 0;
	
	/// <summary>
	/// Incremented by ProcessRemovals and clearLevel; Update2 turns it into chain bonus and
	/// bookkeeping, then resets it to 0.
	/// </summary>
	public static int cellsremoved = 0; //Number of cells removed.
	/// <summary>
	/// anymoving from the previous Update2. Cascade matching and score commits wait for the frame
	/// on which motion has stopped.
	/// </summary>
	public static bool anymovinglastframe = false;
	
	public GameObject tile;
	public GameObject tileBackground;
	
	public GameObject NoMoreMoves;
	public GameObject TimeUpPrefab;
	
	public AudioClip NoMoreMovesSound;
	
	private float iconWidth;
	private float iconHeight;
	private float screenWidth;
	private float screenHeight;
	
	/// <summary>
	/// While set, GameUpdate starts no Update2 and game time stops advancing; it is set on win,
	/// game over and clearLevel.
	/// </summary>
	public static bool levelcleared;
	/// <summary>
	/// Seconds until GameUpdate reloads the current level with SetLevel; it only reloads if
	/// levelcleared is still set when the countdown runs out.
	/// </summary>
	private float resetIn;
	
	public static float loadedWidth;
	public static float loadedHeight;
	
	/// <summary>
	/// Set by the no-moves and time-up paths so the game-over sequence starts only once;
	/// InitialiseLevel resets it.
	/// </summary>
	public static bool GameOver;
	/// <summary>
	/// Frame countdown set to 2 when play begins; GameUpdate shows the Play banner and start sound
	/// on the frame it reaches 0.
	/// </summary>
	public static int GameInPlayIn;
	/// <summary>
	/// Cell that testMove found as a playable move, used for hints; x of -1 means none is known
	/// yet.
	/// </summary>
	private Vector2 movePosition;
	public static float thisLevelTime;
	/// <summary>
	/// True only while InitialiseLevel builds the board, so generateTile creates background and ice
	/// objects only for the first fill.
	/// </summary>
	public static bool GenerateBackground;
	public static int CellGenCount;
	
	public Vector2 clickedGrid;
	public Vector2 clickedUp;
	public Vector2 requestedSwap;
	public string timeString;
	public int glowcount;
	public static bool TimeUp;
	public string LastTimeString;
	
	/// <summary>
	/// State of the move search that Update2 spreads over frames: the cell being tested, the
	/// direction cycle and the number of moves found in the current pass.
	/// </summary>
	private int movesFound;
	private int cycle;
	private int checkingx;
	private int checkingy;
	
	/// <summary>
	/// iceBlockCount counts tiles with life above 0, and armourBlockCount counts backgrounds
	/// flagged as ice; both are counted in InitialiseLevel and decremented as cells are freed or
	/// broken.
	/// </summary>
	public static int iceBlockCount;
	public static int armourBlockCount;
	public static int lastIceCount;
	public static int lastFrozenCount;
	/// <summary>
	/// Set by the Alt+N debug key; it makes the move search treat the board as having no moves.
	/// </summary>
	public static bool NoMovesForced;
	/// <summary>
	/// Stops GameUpdate from starting a second Update2 while one is suspended at a yield.
	/// </summary>
	public static bool inUpdate;
	public bool anymoving;
	public bool swapping;
	public bool playLandSound;
	public static Vector3 oldpos;
	public static Vector3 newpos;
	public static Vector3 slidepos;
	public static Vector2 dif;
	
	/// <summary>
	/// ProcessRemovals sets this after hitting a background; Update2 then ticks the ice and lock
	/// layers once and updates the armour count.
	/// </summary>
	public bool UpdateIceLayer;
	public static bool UseLightParticles;
	public static bool removedIce;
	public static bool removedMagic;
	public static bool removedLock;
	/// <summary>
	/// Cells marked in the current batch by ProcessMatchH/V and ProcessMatch; ProcessRemovals
	/// derives the score multiplier from it and resets it to 0.
	/// </summary>
	public int CellsMatched;
	
	/// <summary>
	/// Queues the hint with no delay.
	/// </summary>
	public virtual void DisplayHint(int id)
	{
		DisplayHint(id, 0);
	}
	
	/// <summary>
	/// Nothing happens unless MainGame.TipsEnabled; otherwise a new arrow instance is passed to
	/// HintManager.QueHint with the hint id and delay.
	/// </summary>
	public virtual void DisplayHint(int id, float after) { //Creates a hint.
		
		if(MainGame.TipsEnabled == true)
		{
			GameObject arrow = (GameObject)Instantiate(HintObject);
			
			HintManager.QueHint(arrow,id,after);			
			
		}
	}

	
	// Clear all targets
	
	public virtual void ClearTargets()
	{
		// Only the three target slots that UpdateTargets can fill are cleared, so TargetText needs
		// at least three entries.
		for(var i = 0;i<3;i++)
		{
			if(TargetSprites[i] != null)
				TargetSprites[i].Destroy();
			
			TargetText[i].BroadcastMessage("OnSetString",string.Empty,SendMessageOptions.DontRequireReceiver);
		
		}
		spriteLayers[iconLayer].UpdateTick();
	}
	
	public GameObject[] TargetObjects;
	public Sprite[] TargetSprites = new Sprite[4];
	
	public GameObject[] TargetText;
	
	public int ArmourTargetID = 0;
	
	public static int GoalMatches = 0;
	public static int GoalMatchesType = 0;
	public static int GoalArmour = 0;
	public static int GoalCollect = 0;
	public static int GoalCount = 0;
	
	public int CollectTargetID = 1;
	
	public int MatchTargetID = 2;
	/// <summary>
	/// Slots are filled in the order match, armour, collect, and inactive goals are skipped. A
	/// level with only armour and collect goals therefore puts armour in slot 0 and collect in slot
	/// 1. Each ...TargetID keeps its slot or -1, and later code checks for -1 before writing a
	/// count.
	/// </summary>
	public virtual void UpdateTargets()
	{
		int j = 0;
		for(int i = 0;i<3;i++)
		{
			if(TargetSprites[i] != null)
				TargetSprites[i].Destroy();
			
			TargetText[i].BroadcastMessage("OnSetString",string.Empty,SendMessageOptions.DontRequireReceiver);
		
		}
		MatchTargetID=-1;
		ArmourTargetID=-1;
		CollectTargetID=-1;
		Rect uv;
		float iconsize;
		Sprite spr;
		
		
		if(GoalMatchesType > 0)
		{
			// The goal type counts from 1 while icon ids count from 0, so goal type 3 shows icon
			// 2.
			uv = getItemUVs(GoalMatchesType-1);
			iconsize = 0.075f;
			spr = spriteLayers[iconLayer].AddSprite(TargetObjects[j], iconsize,iconsize, (int)uv.x,(int)uv.y,(int)uv.width,(int)uv.height,false);
			TargetText[j].transform.position = TargetObjects[j].transform.position + new Vector3(0.03f,0,0.5f);
			TargetSprites[j] = spr;
			MatchTargetID = j;
			j++;
		}
		
		if(GoalArmour > 0)
		{
			iconsize = 0.04f;
			// This icon is looked up with a cell width of 66 instead of IconTexturewidth, so it is
			// cut from a different grid.
			uv = getItemUVs(3,66);
			spr = spriteLayers[iceLayer].AddSprite(TargetObjects[j], iconsize,iconsize, (int)uv.x,(int)uv.y,(int)uv.width,(int)uv.height,false);
			TargetSprites[j] = spr;
			TargetText[j].transform.position = TargetObjects[j].transform.position + new Vector3(0.03f,0,0.5f);
			ArmourTargetID = j;
			j++;
		}

		
		if(GoalCollect > 0)
		{
			iconsize = 0.085f;
			uv = getItemUVs(COLLECT_GEM);
			spr = spriteLayers[iconLayer].AddSprite(TargetObjects[j], iconsize,iconsize, (int)uv.x,(int)uv.y,(int)uv.width,(int)uv.height,false);
			TargetSprites[j] = spr;
			CollectTargetID = j;
			TargetText[j].transform.position = TargetObjects[j].transform.position + new Vector3(0.03f,0,0.5f);
			j++;
		}
	}
	
	public GameObject scoreSprite;
	
	public float IconTexturewidth = 64;
	public float BorderWidth = 66;
	
	public Vector2 firstTouch;
	public Vector2 touchDirection;
	
	public static bool gameStarted = false;
	public GameObject touchedTile = null;
	public static bool gamePaused = false;
	public static bool GoalCompleteShown = false;
	
	public static float icon3DWidth, icon3DHeight;
	
	public static int lastHintID = 0; //Last hint id, so that it is not shown twice
	
	public GameObject[] ExtraBorders = new GameObject[30];
	public Vector3[] ExtraBorderOffsets = new Vector3[30];
	
	/// <summary>
	/// The flag set here and in onContinue stops GameUpdate's play logic and silences the
	/// two-argument TriggerSFX.
	/// </summary>
	public virtual void onPause()
	{
		gamePaused = true;
	}
	
	public virtual void onContinue()
	{
		gamePaused = false;
	}
	
	public virtual void StartGame(int i)
	{
		level = i;
		Init();
	}
	
	/// <summary>
	/// Each layer's old host object is destroyed. A fresh manager is instantiated from the prefab
	/// for every layer that has a material, given that material and parented under GameBoardSlider
	/// at its zorder depth.
	/// </summary>
	public virtual void ReloadSpriteManagers()
	{
		SpriteManagerParent = GameObject.Find("GameBoardSlider");
		
		for(int i = 0;i<numSpriteLayers;i++)
		{
			if(SMObjects[i])
				Destroy(SMObjects[i]);
			
			if(spriteMaterials[i] != null)
			{
				SMObjects[i] = (GameObject)Instantiate(SpriteManagerPrefab, new Vector3(0,0,zorder[i]), Quaternion.identity);
				spriteLayers[i] = (LinkedSpriteManager)SMObjects[i].GetComponent("LinkedSpriteManager");
				spriteLayers[i].material = spriteMaterials[i];
				spriteLayers[i].renderer.material = spriteMaterials[i];
				SMObjects[i].transform.parent = SpriteManagerParent.transform;
				SMObjects[i].transform.localPosition = new Vector3(0,0,zorder[i]);
			}
		}
	}
	
	//Loads the level file and sets up the board
	public virtual void SetLevel(int i)
	{
		FindImportantGameObjects();
		match4count = 0;
		match5count = 0;
		EGG_COUNT = 0;
		TimeUp = false;
		
		string ts = Timer.TimeString(0);
		timeCounter.BroadcastMessage("OnSetString",ts);
		
		ReloadSpriteManagers();
		HintManager.ClearHints();
		
		// Destroys the previous board's tiles while levelWidth and levelHeight still hold the old
		// size.
		clearLevel();
		
		for(int k = 0;k<30;k++)
		{
			BonusesInUse[k] = 0;
			TilesInUse[k] = 0;
		}
		
		// Empties every id and extra-border entry across the whole grid, including the extra row
		// and column.
		for(int x = 0;x<levelWidth+1;x++)
		{
			for(int y = 0;y<levelHeight+1;y++)
			{
				gameBoardId[x,y] = -1;
				ExtraBorderGrid[x,y] = 0;
			}
		}
		
		// Locks every cell of the 15x15 area; the cell grid below unlocks the playable ones.
		for(int x = 0;x<15;x++)
		{
			for(int y = 0;y<15;y++)
			{
				if(gameBoard[x,y])
					Destroy(gameBoard[x,y]);
				if(gameBoardBKG[x,y])
					Destroy(gameBoardBKG[x,y]);
				
				gameBoardId[x,y] = -1;
				gameBoard[x,y] = null;
				lockedCells[x,y] = true;
				iced[x,y] = 0;
				cellLife[x,y] = 0;
			}
		}
		
		level = i;
		
		TextAsset levelFile = null;
		
		// The file name is the level number, so level 7 on a phone loads 'Small levels/7'. The
		// larger set is used on tablets, or when two or more touches are down at load time.
		if(!Globals.isTablet && Input.touchCount < 2)
		{
			Debug.Log("Loading normal small-screen levels.");
			levelFile = (TextAsset)Resources.Load("Small levels/" + i);
		}
		else
		{
			Debug.Log("Loading large-screen levels.");
			levelFile = (TextAsset)Resources.Load("Originals/" + i);
		}
		
		string levelText = levelFile.text;
		lines = levelText.Split('\n');
		
		string timeText = lines[1].Replace("time=", string.Empty);
		// The timer gets one extra second, so time=90 starts it at 91.
		timerObject.SetTimer(float.Parse(timeText) + 1);
		
		if(MainGame.TimedMode)
		{
			timerObject.gameObject.SetActiveRecursively(true);
			relaxedObject.active = false;
		}
		else
		{
			timerObject.gameObject.SetActiveRecursively(false);
			timeCounter.BroadcastMessage("OnSetString",string.Empty);
			relaxedObject.active = true;
		}
		
		lines[5] = lines[5].Replace("size=", string.Empty);
		string[] size = lines[5].Split(',');
		
		int sizeWidth = int.Parse(size[0]);
		int sizeHeight = int.Parse(size[1]);
		
		loadedWidth = sizeWidth;
		loadedHeight = sizeHeight;
		
		// From here on, every loop bound uses the size from the file.
		levelHeight = int.Parse(size[1]);
		levelWidth = int.Parse(size[0]);
		
		cellsToNewLevel = 1200;
		
		//Bonuses available in this level
		string bonusLine = lines[4];
		bonusLine = bonusLine.Replace("possible bonuses=", string.Empty);
		string[] bonuses = bonusLine.Split(',');
		
		// A line such as possible bonuses=15,16,17 gives useTiles 3.
		useTiles = bonuses.Length;
		for(int k = 0;k<bonuses.Length;k++)
		{
			BonusesInUse[k] = int.Parse(bonuses[k]);
		}
		
		//Goals of this level
		GoalCount = 0;
		string goalLine = lines[2];
		goalLine = goalLine.Replace("goals=", string.Empty);
		string[] goals = goalLine.Split(',');
		
		// Goal order: number of matches, match gem type, armour, collect. GoalCount counts the
		// nonzero goals among matches, armour and collect.
		GoalMatches = int.Parse(goals[0]);
		GoalMatchesType = int.Parse(goals[1]);
		GoalArmour = int.Parse(goals[2]);
		GoalCollect = int.Parse(goals[3]);
		
		Debug.Log("Goals: Match " + GoalMatches + " of type " + GoalMatchesType + ".");
		
		if(GoalMatches > 0)
			GoalCount++;
		
		if(GoalArmour > 0)
		{
			Debug.Log("Goals: Break " + GoalArmour + " armour.");
			GoalCount++;
		}
		
		if(GoalCollect > 0)
		{
			Debug.Log("Goals: Collect " + GoalCollect + " eggs.");
			GoalCount++;
		}
		
		//Gems available in this level
		string gemLine = lines[3];
		gemLine = gemLine.Replace("possible gems=", string.Empty);
		string[] gems = gemLine.Split(',');
		
		useGems = gems.Length;
		for(int k = 0;k<useGems;k++)
		{
			// A line such as possible gems=1,2,3,4 stores ids 0..3.
			TilesInUse[k] = int.Parse(gems[k]) - 1;
		}
		
		calcBoardSizes();
		
		Vector3 boardPos = boardObject.transform.position;
		boardPos.y = 0.5f;
		boardObject.transform.position = boardPos;
		
		// Run again after the board is moved to y 0.5, so boardStart is based on the new position.
		calcBoardSizes();
		
		//Cells, locks and tiles
		int firstRow = 8;
		for(int row = 0;row<sizeHeight;row++)
		{
			// levelHeight now equals sizeHeight, so the centring offset is 0 and ty equals row. cy
			// flips the rows: with height 9, file row 0 becomes grid row 8, which is the top
			// because render y grows with the index.
			int ty = levelHeight/2 - sizeHeight/2 + row;
			int cy = levelHeight - ty - 1;
			
			if(row + 5 < lines.Length - 1)
			{
				string[] cellLine = lines[row + firstRow].Split(',');
				string[] lockLine = lines[row + firstRow + (sizeHeight+1)].Split(',');
				string[] tileLine = lines[row + firstRow + (sizeHeight+1) + (sizeHeight+1)].Split(',');
				
				for(int col = 0;col<sizeWidth;col++)
				{
					int cx = levelWidth/2 - sizeWidth/2 + col;
					int cell = int.Parse(cellLine[col]);
					int tileId = int.Parse(tileLine[col]);
					int lockId = int.Parse(lockLine[col]);
					
					// A cell value of 0 locks the cell. Any other value unlocks it and stores
					// value-1 as its ice level: 1 gives a plain cell and 2 gives ice level 1.
					if(cell == 0)
						lockedCells[cx,cy] = true;
					else
					{
						lockedCells[cx,cy] = false;
						iced[cx,cy] = cell - 1;
					}
					
					// Positive tile values are stored minus one, so 3 becomes gem 2 and 14 becomes
					// COLLECT_GEM. Values of FIRST_BONUS or more keep their own value, so 16 stays
					// HORIZONTAL_CRACKER. A value of 0 leaves the cell -1 for random filling.
					if(tileId > 0)
						gameBoardId[cx,cy] = tileId - 1;
					
					if(tileId >= FIRST_BONUS)
						gameBoardId[cx,cy] = tileId;
					
					// Any positive lock value gives the cell life 1; generateTile then builds the
					// tile with an ice-cube overlay.
					if(lockId > 0)
						cellLife[cx,cy] = 1;
				}
			}
		}
		
		//Extra borders
		int borderStart = firstRow + (sizeHeight+1)*3;
		// Each line after the grids has the form Btype,x,y with the B removed, and y is flipped as
		// levelHeight - y. The loop stops before the last split entry, so that entry is never
		// parsed.
		if(lines.Length - 1 > 0)
		{
			for(int l = borderStart;l<lines.Length - 1;l++)
			{
				lines[l] = lines[l].Replace("B", string.Empty);
				string[] border = lines[l].Split(',');
				
				int borderType = int.Parse(border[0]);
				int bx = int.Parse(border[1]);
				int by = levelHeight - int.Parse(border[2]);
				
				// The type indexes ExtraBorders and ExtraBorderOffsets when InitialiseLevel places
				// the extra border prefabs.
				ExtraBorderGrid[bx,by] = borderType;
			}
		}
		
		MagicCount = 0;
		
		// The board is built over the following frames; this method returns before it is done.
		StartCoroutine(InitialiseLevel());
		
		SpriteManagerParent.BroadcastMessage("ForceOut");
	}
	
	public virtual void FindImportantGameObjects()
	{
		// Objects are found by scene name; both Awake and every SetLevel run this lookup.
		Cursor = GameObject.Find("Cursor");
		mainGame = GameObject.Find("MainGame");
		mainGameScript = (MainGame)mainGame.GetComponent(typeof(MainGame));
		SpriteManagerParent = GameObject.Find("GameBoardSlider");
		timeCounter = GameObject.Find("Time");
	}
	
	/// <summary>
	/// Update2 lowers this by the number of cells removed and clamps it at 0; SetLevel sets it to
	/// 1200 and a win sets it to 120.
	/// </summary>
	private int cellsToNewLevel = 20;//Cells remaining for new level
	
	public Vector2 boardStart = new Vector2(); //Start of the tile board
	public static Vector2 _boardStart = new Vector2(); //Start of the tile board
	
	// --------------------
	// OUR BONUS TILES IDS:
	// --------------------
	public static int FIRST_BONUS = 15; //First bonus tile (not part of the count!)
	
	// ----------------------
	// OUR EXTRA BORDER TYPE:
	// ----------------------
	
	public static int[,] ExtraBorderGrid = new int[levelWidth+1,levelHeight+1];
	
	public static int EXTRA_LONG_BOTTOM = 12;
	public static int EXTRA_LONG_LEFT = 13;
	public static int EXTRA_LONG_RIGHT = 14;
	public static int EXTRA_LONG_TOP = 15;
	public static int EXTRA_BOTTOM_LEFT = 16;
	public static int EXTRA_BOTTOM_RIGHT = 17;
	public static int EXTRA_TOP_LEFT = 18;
	public static int EXTRA_TOP_RIGHT = 19;
	public static int EXTRA_LEFT_BOTTOM = 20;
	public static int EXTRA_LEFT_TOP = 21;
	public static int EXTRA_RIGHT_BOTTOM = 22;
	public static int EXTRA_RIGHT_TOP = 23;
	
	/// <summary>
	/// Third index: 0 holds the edge frame built in InitialiseLevel, which is destroyed once play
	/// starts, and 1 holds an extra border prefab. ClearBackgroundCells sweeps all three slots.
	/// </summary>
	public static GameObject[,,] borderObjects = new GameObject[levelWidth+1,levelHeight+1,3];
	/// <summary>
	/// Indexed with a +1 offset, so the cell at -1 is stored at index 0.
	/// </summary>
	public static BorderData[,] borderData = new BorderData[levelWidth+1,levelHeight+1];
	
	/// <summary>
	/// Bonus ids in order: 15 bomb, 16 horizontal cracker, 17 vertical cracker, 18 star, 19
	/// snowman, 20 snowball, 21 hammer, 22 santa, 23 clover. ICEBLOCK (24) is only the sprite drawn
	/// over locked tiles.
	/// </summary>
	public static int BONUS_BOMB = FIRST_BONUS; 
	public static int HORIZONTAL_CRACKER = FIRST_BONUS+1;
	public static int VERTICAL_CRACKER = FIRST_BONUS+2;
	public static int BONUS_STAR = FIRST_BONUS+3; 
	public static int BONUS_SNOWMAN = FIRST_BONUS+4;
	
	public static int BONUS_SNOWBALL = FIRST_BONUS+5;
	public static int BONUS_HAMMER = FIRST_BONUS+6;
	public static int BONUS_SANTA = FIRST_BONUS+7;
	public static int BONUS_CLOVER = FIRST_BONUS+8; 
		
	public static int ICEBLOCK = FIRST_BONUS + 9;
	/// <summary>
	/// Match checks treat ids up to LAST_GEM as gems, except COLLECT_GEM, which never matches.
	/// </summary>
	public static int COLLECT_GEM = 13;
	public static int LAST_GEM = 14;
	
	/// <summary>
	/// Icons per row in the texture atlas used by getItemUVs.
	/// </summary>
	public static int cellsPerRow = 5;
	
	public static float _boardWidth = 0.4f, _boardHeight = 0.4f;
	
	public static float GameTime = 0; //How long the game has been running
	
	
	public static bool LevelLoading = false;
	/// <summary>
	/// The tile size comes from the board scale divided by the padded size plus one. Tablets pad to
	/// at least 13 by 11; phones pad the height to 8 when both sides are below 8. On phones, a
	/// board scale of 1 with a padded width of 9 gives 1/10 = 0.1, and 0.099 after the 0.99 factor.
	/// The smaller side is then used for both so cells stay square, and the level size is restored,
	/// so padding only shrinks tiles.
	/// </summary>
	public virtual void calcBoardSizes() {
		
		float origWidth = levelWidth;
		float origHeight = levelHeight;
		
		if(Globals.isTablet)
		{
			if(levelWidth < 13) //extend it to 13 wide
				levelWidth = 13;
			if(levelHeight < 11) //extend it to 11 high
				levelHeight = 11;
			
		}
		else
		{
			if(levelHeight < 8 && levelWidth < 8)
				levelHeight = 8;
		}
		
		
		loadedWidth = (int)levelWidth;
		loadedHeight = (int)levelHeight;
		
		levelWidth = (int)origWidth;
		levelHeight = (int)origHeight;
		
		
		icon3DWidth = boardObject.transform.localScale.x/(loadedWidth+1);
		icon3DHeight = boardObject.transform.localScale.y/(loadedHeight+1);
		
		if(Globals.isTablet)
		{
			icon3DWidth = 	0.0859375f;
			icon3DHeight =  icon3DWidth;
		}
		else
		{
			icon3DWidth = icon3DWidth*0.99f; 
			icon3DHeight = icon3DHeight*0.99f;
		}
		
		
		// These two checks together make width and height both equal to the smaller of the two.
		if(icon3DWidth<icon3DHeight)
			icon3DHeight = icon3DWidth;
		
		if(icon3DWidth>icon3DHeight)
			icon3DWidth = icon3DHeight;
		
		// Moves from the board centre to the centre of cell (0,0): back half the grid width, then
		// forward half a cell.
		boardStart.x = boardObject.transform.position.x - (icon3DWidth*levelWidth/2);
		boardStart.y = boardObject.transform.position.y - (icon3DHeight*levelHeight/2);
		
		boardStart.x = boardStart.x + (icon3DWidth/2) + 0.023f;
		boardStart.y = boardStart.y + (icon3DHeight/2);
		
		boardStart.x = boardStart.x - ((icon3DWidth/levelWidth)/2);
		
		if(!Globals.isTablet)
			boardStart.x = boardStart.x + 0.02f;
		
		_levelWidth = levelWidth;
		_levelHeight = levelHeight;
		
		_boardStart = boardStart;
		
		_boardWidth = boardWidth;
		_boardHeight = boardHeight;
		
		screenWidth = Globals.ScreenWidth;
		screenHeight = Globals.ScreenHeight;
		
		// getRenderPosition is static and reads _boardStart, so these corners are valid only after
		// the assignment above.
		gridStart = getRenderPosition(0,0);
		gridEnd = getRenderPosition(levelWidth,levelHeight);
		
		levelWidth = (int)origWidth;
		levelHeight = (int)origHeight;

		// Left at the unpadded size for later readers of loadedWidth and loadedHeight.
		loadedWidth = origWidth;
		loadedHeight = origHeight;
	}
	
	public static Vector3 gridStart;
	public static Vector3 gridEnd;
	
	// Use this for initialization
	
	public virtual void Awake () {
		// Board sizes are needed before any level loads, because getGridPosition and
		// getRenderPosition read them.
		FindImportantGameObjects();
		calcBoardSizes();
	}

	public virtual void Start () {
		gameStarted = false;
	}
	
	/// <summary>
	/// SetLevel ends by calling clearLevel, which sets levelcleared, so it is reset here
	/// afterwards.
	/// </summary>
	public virtual void Init () //Called by GUI or Level when level is ready to start
	{
		SetLevel(level);
		
		levelcleared = false;
	}
	
	/// <summary>
	/// Only sets a swap target; Update2 does the animation and the exchange.
	/// </summary>
	public virtual void SwitchTiles(int x, int y, int tx, int ty)
	{
		SwitchingWith[x,y] = new Vector2(tx,ty);
		
	}
	
	/// <summary>
	/// Points gained since the board was last at rest; Update2 adds them to score once nothing
	/// moves.
	/// </summary>
	private int currentMoveScore = 0;
	private int score;
	private int matches = 0;					//number of cells in match
	
	public static int chainBonus = 0; //Linked to the three in a row in a single drop
	
	public AudioClip SwapSound;
	public AudioClip SwapFailSound;
	public AudioClip ScoreSound;
	public AudioClip ScoreIceSound;
	public AudioClip ScoreMagicSound;

	public AudioClip LargeScoreSound;
	public AudioClip LandSound;
	public AudioClip HintSound;
	public AudioClip ClickSound;
	public AudioClip UnClickSound;
	public AudioClip FrozenClickSound;
	public AudioClip UnlockSound;
	
	public AudioClip MagicFull;
	
	public AudioClip CakeBonusSound;
	public AudioClip CrackerBonusSound;
	public AudioClip SnowmanBonusSound;
	public AudioClip SnowballBonusSound;
	public AudioClip StarBonusSound;
	public AudioClip SantaBonusSound;
	public AudioClip StartSound;
	public AudioClip GenerateBonusSound;
	public AudioClip BirdieSound;
	public AudioClip LightningSound;
	public AudioClip CollectedSound;
	
	public AudioClip SunSound;
	
	public AudioClip GoalCompleteSound;
	
	public AudioClip Beep;
	
	public Material BorderMaterial;
	
	//Returns the UV position in the texture of an icon
	
	public virtual Rect getItemUVs(int i) {
		// Uses the current IconTexturewidth as the atlas cell size.
		return getItemUVs(i, IconTexturewidth);
	}
	
	/// <summary>
	/// Icon i sits in column i%5 and row i/5 of the atlas and is inset by half BorderWidth on each
	/// side. With width 64 and BorderWidth 24, i=7 gives x=128+12=140, y=64+64-12=116 and size 40.
	/// BorderWidth is a shared field that generateTile changes between calls, so the inset depends
	/// on the last value set. A width of -1 falls back to IconTexturewidth.
	/// </summary>
	public virtual Rect getItemUVs(int i, float width) {
		if(width == -1) width = IconTexturewidth;
		
		int x = (int)((i%cellsPerRow)*width);
		int y = (int)((i/cellsPerRow)*width);
		
		Rect item = new Rect(0,0,0,0);
		item.x=   (x+1)+(BorderWidth/2);
		item.y = 			(y+width-(BorderWidth/2));
		
		item.width = 	(width-1-(BorderWidth/2));
		item.height = 	(width-1-(BorderWidth/2));
		
		item.x=   (x)+(BorderWidth/2);
		item.y = 			(y+width-(BorderWidth/2));
		
		item.width = 	(width-(BorderWidth));
		item.height = 	(width-(BorderWidth));
		return item;
	}
	
	/// <summary>
	/// Every in-bounds cell is marked and removed with kill, so locked tiles and backgrounds go in
	/// one pass.
	/// </summary>
	public virtual void EndGame() {
		for(int j = 0;j<levelWidth;j++)
		{
			for(int k = 0;k<levelHeight;k++)
			{
				ProcessMatch(j,k);
			}
		}
		ProcessRemovals(true,true); //Process all items
		ClearBackgroundCells();
		gamePaused = false;
		gameStarted = false;
	}
	
	
	/// <summary>
	/// Moves the tile in (tx,ty) into (x,y) and empties (tx,ty). Both cells are flagged as not
	/// landed, so Update2 animates the move as a fall.
	/// </summary>
	public virtual void forceSwap(int x,int y,int tx,int ty) {
		gameBoard[x,y] = gameBoard[tx,ty];
		gameBoardId[x,y] = gameBoardId[tx,ty];
		
		gameBoard[tx,ty] = null;
		gameBoardId[tx,ty] = -1;
		
		hasLanded[x,y] = false;
		hasLanded[tx,ty] = false;
		
		if(gameBoard[tx,ty])
			gameBoardScript[tx,ty] = (BasicTile3D)gameBoard[tx,ty].GetComponent(typeof(BasicTile3D));
		
		if(gameBoard[x,y])
			gameBoardScript[x,y] = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
		
	}
	
	public static float oldMagicCount = 0;
	public float EmitDoubleBonus = 0;
	
	public int EGG_COUNT = 0;
	public int LastGoalCount = 0;
	
	//Swaps the contents of two cells
	public virtual void validateSwap(int x,int y,int tx,int ty,bool validate) 
	{
		// With validate, the objects and ids of the two cells are exchanged. Either way, both
		// SwitchingWith entries are reset to their own cells and both cells are marked landed and
		// still. Calling it twice with the same cells restores the board, which testMove relies
		// on.
		if(validate)
		{
  			GameObject tempgo = null;
			int tempid;

			tempgo = gameBoard[tx,ty];
			gameBoard[tx,ty] = gameBoard[x,y];
			gameBoard[x,y] = tempgo;

			tempid = gameBoardId[tx,ty];
			gameBoardId[tx,ty] = gameBoardId[x,y];
			gameBoardId[x,y] = tempid;
			
			SwitchingWith[x,y] = new Vector2(x,y);
			SwitchingWith[tx,ty] = new Vector2(tx,ty);
		}
		else {
			SwitchingWith[x,y] = new Vector2(x,y);
			SwitchingWith[tx,ty] = new Vector2(tx,ty);
		}
		
		hasLanded[x,y] = true;
		cellMoving[x,y] = false;

		hasLanded[tx,ty] = true;
		cellMoving[tx,ty] = false;
		
		if(gameBoard[tx,ty])
			gameBoardScript[tx,ty] = (BasicTile3D)gameBoard[tx,ty].GetComponent(typeof(BasicTile3D));
		
		if(gameBoard[x,y])
			gameBoardScript[x,y] = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
	}
	
	//Returns the tile at a screen position, or null
	public virtual GameObject findTile(Vector2 pos)
	{
		// getGridPosition can return -10 on either axis, which this check rejects, so off-board
		// clicks give null.
		Vector2 gridPos = getGridPosition(pos);
		
		if(gridPos.x > -1 && gridPos.x < levelWidth && gridPos.y > -1 && gridPos.y < levelHeight)
			return gameBoard[(int)gridPos.x,(int)gridPos.y];
		else
			return null;
	}
	
	public static bool movesavail = false;
	public static bool midswap = false;
	
	/// <summary>
	/// The screen point is taken to world space at depth 10, measured from the centre of cell
	/// (0,0), divided by the cell size and rounded by adding 0.5 and truncating. An offset of 0.23
	/// with 0.1 cells gives 2.3+0.5, so cell 2. Negative results become -10 because the int cast
	/// truncates toward zero and -0.7 would otherwise give cell 0.
	/// </summary>
	public virtual UnityEngine.Vector2 getGridPosition(UnityEngine.Vector2 pos) 
	{
		Camera camera = Camera.main;
		Vector2 gridPos;
		
		Vector3 point = new Vector3(pos.x,pos.y,10);
		Vector3 worldPoint = camera.ScreenToWorldPoint(point);
		point = worldPoint - getRenderPosition(0,0);
		
		gridPos = point;
		
		int x = (int)(gridPos.x/icon3DWidth + 0.5f);
		
		if(gridPos.x/icon3DWidth + 0.5f < 0)
			x = -10;
		
		int y = (int)(gridPos.y/icon3DHeight + 0.5f);
		
		if(gridPos.y/icon3DHeight + 0.5f < 0)
			y = -10;
		
		gridPos.x = x;
		gridPos.y = y;

		return gridPos;
	}
	
	/// <summary>
	/// Gives the world centre of a cell at z 0 from the static _boardStart and tile size, so it is
	/// only meaningful after calcBoardSizes.
	/// </summary>
	public static Vector3 getRenderPosition(int x,int y) {
		
		float rx = _boardStart.x + (x * icon3DWidth);
		float ry = _boardStart.y + (y * icon3DHeight);
		
		Vector3 pos = new Vector3(rx,ry, 0);
		return pos;
	}
	
	public static Vector3 getRenderPosition(Vector2 vector) {
		
		float rx = _boardStart.x + (vector.x * icon3DWidth);
		float ry = _boardStart.y + (vector.y * icon3DHeight);
		
		Vector3 pos = new Vector3(rx,ry, 0);
		return pos;
	}
	
	/// <summary>
	/// Play stays paused and LevelLoading stays set until the sequence finishes. Meanwhile tiles
	/// appear in place, checks ignore locks and no sounds play through the two-argument TriggerSFX.
	/// </summary>
	public virtual IEnumerator InitialiseLevel() {
		SidebarScroller.BroadcastMessage("SlideOut");
		
		gamePaused = true;
		GenerateBackground = true;
		
		LevelLoading = true;
		
		Cursor.BroadcastMessage("Awake");
		Cursor.transform.localScale = Cursor.transform.localScale * 1.1f;
		
		bool ok = false;
		
		bool levelValid = false;
		
		int leveltry = 0;
		
		// The ids loaded from the file are kept so that every generation attempt starts again from
		// them.
		for(int i = 0;i<levelWidth;i++)
		{
			for(int j = 0;j<levelHeight;j++)
			{
				startBoardId[i,j] = gameBoardId[i,j];
			}
		}
		
		// The grid is widened to 21 by 20 so column 19 is in range. Three tiles of id 1 are placed
		// there, matched and removed through the normal path, and the cells are locked again
		// afterwards.
		int lw = levelWidth;
		int lh = levelHeight;
		
		levelWidth = 21;
		levelHeight = 20;
		
		int x = 0;
		int y = 0;
		
		x = 19;
		for(y = 1;y<4;y++)
		{
			lockedCells[x,y] = false;
			generateTile(x,y,1);
			hasLanded[x,y] = true;
			cellMoving[x,y] = false;
		}
		
		int goalMatches = GoalMatches, goalMatchesType = GoalMatchesType, goalCount = GoalCount;   // the forced match counts toward no goal
		findMatchesQuick();
		ProcessRemovals(true,true);
		GoalMatches = goalMatches; GoalMatchesType = goalMatchesType; GoalCount = goalCount;
		
		for(y = 1;y<4;y++)
		{
			lockedCells[x,y] = true;
			hasLanded[x,y] = false;
			cellMoving[x,y] = false;
		}
		
		levelWidth = lw;
		levelHeight = lh;
		
		
		// Each attempt restores the file ids and fills each empty cell, re-rolling until the whole
		// board has no three-in-a-row. The attempt is accepted once testMove finds a move. After
		// 100 attempts the last board is used as it is.
		while(levelValid == false && leveltry < 100)
		{
			//Stops level freezing
			
			leveltry++;
		
			for(int i = 0;i<levelWidth;i++)
			{
				for(int j = 0;j<levelHeight;j++)
				{
					gameBoardId[i,j] = startBoardId[i,j];
				}
			}
			//Generate Level
			for(int i = 0;i<levelWidth;i++)
			{
				
				for(int j = 0;j<levelHeight;j++)
				{
					ok = false;
					
					if(gameBoardId[i,j] == -1) 
					while(ok == false) {
						BonusChance = -1;
						
						gameBoardId[i,j] = getRandomTileId();
						hasLanded[i,j] = true;
						
						// Each draw rescans the whole board, not just the cell just filled.
						if(CheckIfMatchesExist() == false) ok = true;
					}
				}
				
			}
			
			for(int i = 0;i<levelWidth;i++)
			{
				
				for(int j = 0;j<levelHeight;j++)
				{
					// Direction 1 tests a swap with the cell below and 0 with the cell to the
					// left; testMove swaps back before returning.
					if(testMove(i,j,1) || testMove(i,j,0)) levelValid = true;
				}
				
				
			}
			
		}
		
		for(int i = 0;i<levelWidth;i++)
		{
			
			for(int j = 0;j<levelHeight;j++)
			{
				// Locked cells are skipped inside generateTile. Since LevelLoading is set, tiles
				// appear at their own cell instead of dropping in, and GenerateBackground adds a
				// background under each one.
				generateTile(i,j,gameBoardId[i,j]);
			}
			
		}
		
		cellsremoved = 0; //Reset removed cells
		
		levelCounter.BroadcastMessage("OnSetValue",level);
		
		thisLevelTime = 0;
		
		
		// First pass: an empty or out-of-range cell gets an edge on each side where the
		// neighbouring cell holds a tile. Running from -1 puts the frame around tiles on the
		// board's outer rows too.
		for(int i = -1;i<levelWidth+2;i++) {
			for(int j = -1;j<levelHeight+2;j++) {
				bool doup = false;
				bool dodown = false;
				bool doleft = false;
				bool doright = false;
				
				BorderData celldata = null;
				
				if(borderData[i+1,j+1] == null)
					celldata = new BorderData();
				else
					celldata = borderData[i+1,j+1];
				
				if(!getCellActive(i,j) && getCellActive(i,j-1) == true) dodown = true;
				if(!getCellActive(i,j) && getCellActive(i,j+1) == true) doup = true;
				if(!getCellActive(i,j) && getCellActive(i-1,j) == true) doleft = true;
				if(!getCellActive(i,j) && getCellActive(i+1,j) == true) doright = true;
				
				celldata.DoUpperEdge = doup;
				celldata.DoLowerEdge = dodown;
				celldata.DoLeftEdge = doleft;
				celldata.DoRightEdge = doright;
				
				borderData[i+1,j+1] = celldata;

			}
		}
		
		// Second pass: inner corners where two edges meet in the same cell, and outer corners
		// where the two neighbours each carry the matching edge. Every flag adds one sprite to
		// layer 0 on the cell's frame object.
		for(int i = -1;i<levelWidth+1;i++) {
			for(int j = -1;j<levelHeight+1;j++) {
				
				int x2 = i+1;
				int y2 = j+1;
				bool doup = borderData[i+1,j+1].DoUpperEdge;
				bool dodown = borderData[i+1,j+1].DoLowerEdge;
				bool doleft = borderData[i+1,j+1].DoLeftEdge;
				bool doright = borderData[i+1,j+1].DoRightEdge;
				
				bool dotl = false;
				bool dotr = false;
				bool dobl = false;
				bool dobr = false;
				
				bool dooutertl = false;
				bool dooutertr = false;
				bool doouterbl = false;
				bool doouterbr = false;
				
				// Outer bottom-right corner: the right neighbour has a lower edge and the
				// neighbour below has a right edge; the other three outer corners use the mirrored
				// tests.
				if(y2 > 0 && borderData[x2+1,y2  ].DoLowerEdge == true && borderData[x2,y2-1].DoRightEdge == true)	doouterbr = true;
			
				if(				borderData[x2+1,y2  ].DoUpperEdge == true && borderData[x2,y2+1].DoRightEdge == true)	dooutertr = true;
			
				if(x2 >  0 && y2 > 0 && borderData[x2-1,y2  ].DoLowerEdge == true && borderData[x2,y2-1].DoLeftEdge == true)	doouterbl = true;
				
				if(x2 >  0 && 			borderData[x2-1,y2  ].DoUpperEdge == true && borderData[x2,y2+1].DoLeftEdge == true)	dooutertl = true;
		
			
				if(doup && doleft) dotl = true;
				if(doup && doright) dotr = true;
				if(dodown && doleft) dobl = true;
				if(dodown && doright) dobr = true;
				
				borderObjects[i+1,j+1,0] = (GameObject)Instantiate(BorderObject, getRenderPosition(i,j), Quaternion.identity);
				borderObjects[i+1,j+1,0].transform.parent = transform;
				
				BasicTile3DNoAnim tilescript = (BasicTile3DNoAnim)borderObjects[i+1,j+1,0].GetComponent(typeof(BasicTile3DNoAnim));
				
				borderObjects[i+1,j+1,0].transform.localScale = borderObjects[i+1,j+1,0].transform.localScale * 1.0151515f;
				
				
				// Frame slot numbers understood by BasicTile3DNoAnim's SetSprite and SetFrame.
				int FRAME_LEFT = 1;
				int FRAME_RIGHT = 2; 
				int FRAME_UP = 3;
				int FRAME_DOWN = 4; 
				int FRAME_UPPER_LEFT = 5;
				int FRAME_UPPER_RIGHT = 6; 				
				int FRAME_LOWER_LEFT = 7;
				int FRAME_LOWER_RIGHT = 8; 
				int FRAME_OUTER_UPPER_LEFT = 9;
				int FRAME_OUTER_UPPER_RIGHT = 10; 				
				int FRAME_OUTER_LOWER_LEFT = 11;
				
				int FRAME_OUTER_LOWER_RIGHT = 12; 
				
				// Every frame sprite is created with the same 67-pixel source rect, and the
				// SetFrame slot is what tells them apart.
				int bordersize = 67;
				Sprite s;
				
				if(doup) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					
					s.SetDrawLayer(-1);
		
					tilescript.SetSprite(FRAME_UP, s);
					tilescript.SetFrame(FRAME_UP,FRAME_UP);
				}
				
				if(dodown) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(1);
					tilescript.SetSprite(FRAME_DOWN, s);
					tilescript.SetFrame(FRAME_DOWN,FRAME_DOWN);
					
				}
				
				if(doleft) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					tilescript.SetSprite(FRAME_LEFT, s);
					tilescript.SetFrame(FRAME_LEFT,FRAME_LEFT);
					
					
				}
				if(doright) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					tilescript.SetSprite(FRAME_RIGHT, s);
					tilescript.SetFrame(FRAME_RIGHT,FRAME_RIGHT);
					
				}
				
				
				if(dotl) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_UPPER_LEFT, s);
					tilescript.SetFrame(FRAME_UPPER_LEFT,FRAME_UPPER_LEFT);
				}
				
				
				if(dotr) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_UPPER_RIGHT, s);
					tilescript.SetFrame(FRAME_UPPER_RIGHT,FRAME_UPPER_RIGHT);
				}
				
				
				if(dobl) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_LOWER_LEFT, s);
					tilescript.SetFrame(FRAME_LOWER_LEFT,FRAME_LOWER_LEFT);
				}
				
				
				if(dobr) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_LOWER_RIGHT, s);
					tilescript.SetFrame(FRAME_LOWER_RIGHT,FRAME_LOWER_RIGHT);
				}
				
				
				if(dooutertl) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_OUTER_UPPER_LEFT, s);
					tilescript.SetFrame(FRAME_OUTER_UPPER_LEFT,FRAME_OUTER_UPPER_LEFT);
				}
				
				
				if(dooutertr) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_OUTER_UPPER_RIGHT, s);
					tilescript.SetFrame(FRAME_OUTER_UPPER_RIGHT,FRAME_OUTER_UPPER_RIGHT);
				}
				
				
				if(doouterbl) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_OUTER_LOWER_LEFT, s);
					tilescript.SetFrame(FRAME_OUTER_LOWER_LEFT,FRAME_OUTER_LOWER_LEFT);
				}
				
				
				if(doouterbr) {
					s = spriteLayers[0].AddSprite(borderObjects[i+1,j+1,0], 1,1,0,bordersize,bordersize,bordersize,false);
					s.SetDrawLayer(100);
					tilescript.SetSprite(FRAME_OUTER_LOWER_RIGHT, s);
					tilescript.SetFrame(FRAME_OUTER_LOWER_RIGHT,FRAME_OUTER_LOWER_RIGHT);
				}
			}
			
			// Reset on every column of the loop, so it is false once the loop ends.
			GameOver = false;
		}
		
		cycle = 0;
		
		movePosition.x = -1;
		
		GenerateBackground = false;
		
		LevelLoading = false;
		anymovinglastframe = false;
		
		matches = 0;
		score = 0;
		
		cellsremoved = 0;
		
		currentMoveScore = 0;
		levelcleared = false;
		
		scoreCounter.BroadcastMessage("OnSetValue",score);
		levelCounter.BroadcastMessage("OnSetValue",level);
		
		ClearTargets();
		
		armourBlockCount = 0;
		iceBlockCount = 0;
		
		// Places each extra border prefab at its cell plus its offset in tile units.
		// armourBlockCount counts backgrounds flagged as ice, and iceBlockCount counts tiles with
		// life above 0.
		for(int i = 0;i<levelWidth+1;i++)
		{
			for(int j = 0;j<levelHeight+1;j++)
			{
				if(ExtraBorderGrid[i,j] > 0)
				{
					
					GameObject go = (GameObject)Instantiate(ExtraBorders[ExtraBorderGrid[i,j]], getRenderPosition(i,j), Quaternion.identity);
					go.transform.parent = SpriteManagerParent.transform;
					borderObjects[i,j,1] = go;
					
					Vector3 pos = go.transform.position;
					pos.x = pos.x + ExtraBorderOffsets[ExtraBorderGrid[i,j]].x*icon3DWidth;
					pos.y = pos.y + ExtraBorderOffsets[ExtraBorderGrid[i,j]].y*icon3DHeight;
					 
					pos.z = 9.4f;
					go.transform.position = pos;
					
					Vector3 scale = go.transform.localScale;
					scale.x = 0.0013f;
					scale.y = 0.0013f;
					go.transform.localScale = scale;
					
					pos.z = 8;
					go.transform.position = pos;
				}
				
				if(gameBoardBKG[i,j] != null &&((BasicTile3DNoAnim)gameBoardBKG[i,j].GetComponent(typeof(BasicTile3DNoAnim))).isIce == true)
					armourBlockCount++;
				
				
				if(cellIsFrozen(i,j) == true)
					iceBlockCount++;
				

			}
		}
		
		UpdateSpriteLayers();
		
		mainGame.SendMessage("LoadedLevel", level);
		
		// Reveal sequence: 1.5 s, the sidebar slides in, the fade time passes, the board slides
		// in, another 1.5 s, and then goals show and play begins.
		yield return new WaitForSeconds(1.5f);
		
		SidebarScroller.BroadcastMessage("SlideIn");
		
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		SpriteManagerParent.BroadcastMessage("SlideIn");
		
		
		yield return new WaitForSeconds(1.5f);
		
		UpdateTargets();
		
		BonusChance = 3;
		
		lastMove = Time.time;
		levelcleared = false;
		GameInPlayIn = 2;
		
		removedIce = false;
		removedMagic = false;
		removedLock = false;
		cellsremoved = 0;
		checkingy = 0;
		checkingx = 0;
		cycle = 0;
		
		timeCounter.BroadcastMessage("OnSetString",string.Empty);
		
		
		
		// A nonzero armour goal is replaced by the actual number of armour backgrounds on the
		// board.
		if(GoalArmour > 0)
		GoalArmour = armourBlockCount;
		
		if(ArmourTargetID > -1)
			TargetText[ArmourTargetID].BroadcastMessage("OnSetValue", GoalArmour);
		
		if(CollectTargetID > -1)
			TargetText[CollectTargetID].BroadcastMessage("OnSetValue", GoalCollect);
		
		if(MatchTargetID > -1)
			TargetText[MatchTargetID].BroadcastMessage("OnSetValue", GoalMatches);
		
		gameStarted = true;
		gamePaused = false;
		
		UpdateSpriteLayers();
		
		// Edge frames (slot 0) are removed once play begins, while extra borders in slot 1 stay.
		for(int i = 0;i<levelWidth+1;i++)
		{
			for(int j = 0;j<levelHeight+1;j++)
			{
				cellLife[i,j] = 0;
				
				if(borderObjects[i,j,0])
					Destroy(borderObjects[i,j,0],0);
			}
		}
		
		// Fixed tutorial hints for particular level numbers.
		if(level == 1)
		{
			DisplayHint(1);
			DisplayHint(2);
		}
		
		if(level == 2)
		{
			DisplayHint(4);
			DisplayHint(2);
		}
		
		if(level == 3)
		{
			DisplayHint(7);
			DisplayHint(25);
		}
		
		if(level == 4)
		{
			DisplayHint(8);
			DisplayHint(9);
		}
		
		if(level == 5)
			DisplayHint(25);
		
		if(level == 6)
			DisplayHint(11);
		
		if(level == 7)
			DisplayHint(13);
		
		if(level == 8)
			DisplayHint(16);
		
		if(level == 9)
			DisplayHint(18);
		
		if(level == 10)
			DisplayHint(19);
		
		if(level == 11)
			DisplayHint(20);

		if(level == 14)
			DisplayHint(21);
		
		if(level == 17)
			DisplayHint(22);
		
		if(level == 20)
			DisplayHint(23);
		
		if(level == 25)
			DisplayHint(24);
		
		// Assets left from the previous level are unloaded, followed by a garbage collection,
		// after the board is running.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		

		checkingx = 0;
		checkingy = 0;
		cycle = 0;
		
		// Restores the magic meter saved under MagicLevel.
		MagicCount = PlayerPrefs.GetFloat("MagicLevel", 0);
		magicScript.SetValue(MagicCount);
		

	}
	
	/// <summary>
	/// Ticks every layer manager that exists, skipping empty slots.
	/// </summary>
	public virtual void UpdateSpriteLayers() {
		for(int i = 0;i<numSpriteLayers;i++) 
		{
			if(spriteLayers[i]) 
			{
				spriteLayers[i].UpdateTick();
			}
		}
	}
	
	private float hintTime = 0;
	
	/// <summary>
	/// Acts only when nothing moved last frame, a move is known and the 1.5 s cooldown has run out;
	/// CheckTouches counts hintTime down.
	/// </summary>
	public virtual void OnRequestHint() {
		if(anymovinglastframe == false) {
			if(movePosition.x > -1) {
				if(hintTime <= 0) {
					gameBoard[(int)movePosition.x,(int)movePosition.y].BroadcastMessage("OnReceiveHint");
					hintTime = 1.5f;
					TriggerSFX(HintSound);
				}
			}
		}
	}
	
	/// <summary>
	/// Accepts indices up to levelWidth and levelHeight inclusive, one beyond validCell.
	/// Out-of-range and empty cells both report inactive, which the border pass relies on.
	/// </summary>
	public virtual bool getCellActive(int x,int y) {
		
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight) {
			return false;
		}
		else if(gameBoard[x,y] == null) {
			return false;
		}
		else {
			return true;
		}
	}
	
	/// <summary>
	/// Locked, frozen and out-of-range cells all return -1, so CheckIfMatchesExist never centres a
	/// match on them.
	/// </summary>
	public virtual int getCellID(int x,int y) {
		
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight) {
			return -1;
		}
		else if(lockedCells[x,y] == true) {
			return -1;
		}
		else if(frozenCells[x,y] == true) {
			return -1;
		}
		else {
			return gameBoardId[x,y];
		}
	}
	
	/// <summary>
	/// Unlike cellIsClickable, a cell that is swapping is rejected here, and the landed and moving
	/// flags are ignored.
	/// </summary>
	public virtual bool _cellIsClickable(int x,int y) {
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight) 	{
			return false;
		}
		else if(lockedCells[x,y] == true) {
			return false;
		}
		
		if(LevelLoading == false)
		{
		
			if(SwitchingWith[x,y].x != x || SwitchingWith[x,y].y != y) //Not clickable if it's trading with this one
			{
				return false;
			}
		
			if(gameBoard[x,y] == null) {
				return true;
			}
		
			if(((BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D))).GetLife() > 0) {
				return false;
			}
		}
		
		return true;
		
	}
	
	/// <summary>
	/// An empty unlocked cell counts as checkable; a tile with life above 0 does not unless the
	/// level is loading.
	/// </summary>
	public virtual bool cellIsCheckable(int x,int y) {
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight) 	{
			return false;
		}
		else if(lockedCells[x,y] == true) {
			return false;
		}
		else if(gameBoard[x,y] == null) {
			return true;
		}
		
		if(LevelLoading == false && ((BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D))).GetLife() > 0) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Order of checks: bounds, lock, empty (accepted), falling, moving, then frozen unless
	/// loading. An empty unlocked cell therefore counts as clickable.
	/// </summary>
	public virtual bool cellIsClickable(int x,int y) {
		
		
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight) 	{
			return false;
		}
		else if(lockedCells[x,y] == true) {
			return false;
		}
		else if(gameBoard[x,y] == null) {
			return true;
		}
		else if(hasLanded[x,y] == false) {
			return false;
		}
		else if(cellMoving[x,y]) {
			return false;
		}
		else if(LevelLoading == false && gameBoardScript[x,y].GetLife() > 0) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// A tile is frozen when its life is above 0; empty and out-of-range cells are not frozen.
	/// </summary>
	public virtual bool cellIsFrozen(int x,int y) {
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight) 	{
			return false;
		}
		else if(gameBoard[x,y] == null) {
			return false;
		}
		
		else {
			return gameBoardScript[x,y].GetLife() > 0;
		}
	}
	
	//Generates a random bonus, using the bonuses that have been selected for this level
	public virtual int getRandomBonusId() {
		// Up to 80 draws are tried for a bonus CanBonusBeUsed allows; if none is found, the last
		// draw is kept. Past level 13, with one or two frozen tiles and few armour cells, a hammer
		// can replace it. Past level 10, with 1 to 3 armour cells and fewer frozen tiles than
		// armour, a snowball can. Each override needs Range(0,useTiles+3) above useTiles, which
		// for useTiles 3 means 4 or 5 out of 0..5, two chances in six.
		bool found = false;
		int i;
		
		int v;
		int r = 0;
		
		for(i = 0;found == false && i < 80;i++)
		{
			r = ((int)UnityEngine.Random.Range(0,useTiles));
			
			if(CanBonusBeUsed(BonusesInUse[r]))
				found = true;
		}
		
		
		bool addclear = false;
		bool addstar = false;
		
		if(level > 13)
			addclear = true;
		
		if(level > 10)
			addstar = true;

		Debug.Log("Frozen:" + iceBlockCount + ", Armour cells:" + armourBlockCount);
		
		if(addclear && (iceBlockCount == 1 || iceBlockCount ==2) && (armourBlockCount <= iceBlockCount +1 && UnityEngine.Random.Range(0,useTiles+3) > useTiles))
		{
			v = BONUS_HAMMER;
		}
		else
		{
		
			if(addstar && armourBlockCount > 0 && armourBlockCount < 4 && iceBlockCount < armourBlockCount && UnityEngine.Random.Range(0,useTiles+3) > useTiles)
			{
				v = BONUS_SNOWBALL;
			}
			else
			{
			
				v = BonusesInUse[r];
			}
		}
		
		
		
		return v;
	}
	
	//Generates a random gem.
	public virtual int getRandomTileId() {
		// The integer Range excludes its upper bound, so r is in 0..useGems-1.
		int r = 0;
		
		r = UnityEngine.Random.Range(0,useGems);
		
		if(r <= useGems)
			return TilesInUse[r];
		else
			return 0;
	}
	
	/// <summary>
	/// Running totals that ProduceBonus and ProduceEgg share to cap the share of successful rolls.
	/// </summary>
	public static int checks = 0; //Number of checks made since last bonus
	public static int generated = 0; //Number of bonuses generated since last check
	public static int bonuswasgiven;
	
	/// <summary>
	/// A success blocks the next 26 calls through bonuswasgiven. A roll also fails while loading,
	/// or when generated/checks as a percentage would exceed 1.2 times BonusChance. With
	/// BonusChance 3, a second success after 40 checks is 5% against a cap of 3.6%, so it is
	/// undone.
	/// </summary>
	public virtual bool ProduceBonus() { //returns whether level can generate a bonus
		float rand = (UnityEngine.Random.Range(0,848599394)%1000);
		
		
		
		checks++;
		
		if(bonuswasgiven > 0)
		{
			bonuswasgiven--;
			return false;
		}
		
		else if(rand >= 1000-BonusChance*10 && LevelLoading == false) {
			generated++;
			
			float checksFloat = (float)checks;
			float generatedFloat = (float)generated;
			
			float perc = (generatedFloat/checksFloat)*100;
					
			if(perc > BonusChance*1.2f)
			{
				generated--;
				return false;
			}
			
			bonuswasgiven = 26;
			
			
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Overwrites BonusChance: 15 when no egg is on the board, otherwise 2, so the roll passes for
	/// 850..999 or 980..999. It refuses outright when more than three eggs exist or there is no
	/// collect goal, and then sets a one-call cooldown. It shares the counters and cooldown with
	/// ProduceBonus.
	/// </summary>
	public virtual bool ProduceEgg() { //returns whether level can generate an egg
		BonusChance = 2; //2 % of generating an egg
		if(EGG_COUNT < 1) //There are 0 eggs on the board
		{
			BonusChance = 15;
		}
		if(EGG_COUNT > 3) //We have more than three eggs
		{
			bonuswasgiven = 1;
			return false;
		}
		
		if(GoalCollect == 0)
		{
			bonuswasgiven = 1;
			return false;
		}
		float rand = (UnityEngine.Random.Range(0,848599394)%1000);
		
		
		
		checks++;
		
		if(bonuswasgiven > 0)
		{
			bonuswasgiven--;
			return false;
		}
		
		else if(rand >= 1000-BonusChance*10 && LevelLoading == false) {
			generated++;
			
			float checksFloat = (float)checks;
			float generatedFloat = (float)generated;
			
			float perc = (generatedFloat/checksFloat)*100;
					
			if(perc > BonusChance*1.2f)
			{
				generated--;
				return false;
			}
			
			bonuswasgiven = 26;
			
			
			return true;
		}
		else {
			return false;
		}
	}
	
	//Removes a cell that is part of a match
	public virtual void RemoveCell(int x,int y) { //Removes a cell that was part of a match
		// Tells the tile it was matched, then empties the cell and flags it as moving so the fall
		// and refill logic in Update2 handles it.
		BasicTile3D s = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
		
		if(s.life > 0)
			removedLock = true;
		
		gameBoard[x,y].BroadcastMessage("OnMatched");
		
		gameBoardId[x,y] = -1;
		hasLanded[x,y] = true;
		cellMoving[x,y] = true;
		
		gameBoard[x,y] = null;
	}
	
	
	public virtual void ReplaceCell(Vector2 pos,int id) { //Changes the cell id and also the sprite
		// The old tile gets OnMatched and a new tile with the given id is built in the same cell.
		// generateTile would start it one row up, so the y is reset to the cell's own row. The
		// removal mark is cleared here.
		BasicTile3D s = (BasicTile3D)gameBoard[(int)pos.x,(int)pos.y].GetComponent(typeof(BasicTile3D));
		
		if(s.life > 0)
			removedLock = true;
		
		gameBoard[(int)pos.x,(int)pos.y].BroadcastMessage("OnMatched");
		
		checkedCells[(int)pos.x,(int)pos.y] = false;
		
		
		gameBoardId[(int)pos.x,(int)pos.y] = id;
		generateTile((int)pos.x,(int)pos.y,id);
		
		float yp = getRenderPosition((int)pos.x,(int)pos.y).y;
		
		Vector3 cellPos = gameBoard[(int)pos.x,(int)pos.y].transform.position;
		cellPos.y = yp;
		gameBoard[(int)pos.x,(int)pos.y].transform.position = cellPos;
		
	}
	
	public virtual void generateTile(int x,int y, int itemID) {
		generateTile(x,y, itemID, false);
	}
	
	/// <summary>
	/// The id is reset first, and locked cells return with it still -1. Otherwise the tile spawns
	/// one row above its cell, or in place while loading or when forced. It gets a random gem for
	/// -1, or a random bonus when forced, a background during the initial fill, a red border if it
	/// is an unlocked bonus, a possible glow, and a lock overlay when cellLife is set. It ends not
	/// landed and moving so Update2 drops it.
	/// </summary>
	public virtual void generateTile(int x,int y,int itemID,bool forceBonus) {
		
		gameBoardId[x,y] = -1;
		
		if(lockedCells[x,y] == false) {
			
			GenerateBonus[x,y] = false;
			
			
			float i2 = boardStart.x+ iconWidth*x;
			float j2 = boardStart.y + iconHeight*y;
			
			j2  = j2 + 1.2f;
			
			
			i2 = getRenderPosition(x,y).x;
			
			if(LevelLoading || forceBonus)
				j2 = getRenderPosition(x,y).y;
			else
				j2 = getRenderPosition(x,y+1).y;
			
			gameBoard[x,y] = (GameObject)Instantiate(tile, new Vector3(i2,j2,10),Quaternion.identity);
			gameBoard[x,y].transform.parent = gameObject.transform;
			
			
			if(itemID == -1) {
				if(forceBonus == false)
					itemID = getRandomTileId();
				
				if(forceBonus) {
					itemID = getRandomBonusId();
				}
				
			}
			gameBoardId[x,y] = itemID;
			
			// Counts eggs on the board; ProduceEgg limits how many can exist from this count.
			if(gameBoardId[x,y] == COLLECT_GEM) //If it's an egg
				EGG_COUNT++;
			
			SwitchingWith[x,y] = new Vector2(x,y);
			
			originalPosition[x,y] = new Vector2(i2,j2);
			targetPosition[x,y] = new Vector2(i2,j2);

			cellGravity[x,y] = 0;
			
			BasicTile3D script = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
			
			gameBoardScript[x,y] = script;
			
			Sprite spr = null;
			Sprite sprbkgice = null;
			Sprite sprlock = null;
			
			float iconsize = 1.0f;
			// Gems are cut with a 24-pixel inset, and the bonus branch below switches to no inset.
			// BorderWidth stays modified after this call.
			BorderWidth = 24;
			
			int layer = iconLayer;
			script.life = cellLife[x,y];
			
			script.id = itemID;
			
			// A locked bonus stays on the icon layer and gets no red border or bonus animation
			// until it is freed.
			if(itemID >= FIRST_BONUS) {
				if(script.life == 0)
					layer = BonusLayer;
				
				iconsize = 1.0f;
				BorderWidth = 0;
			}
			
			Rect uv = getItemUVs(itemID);
			
			spr = spriteLayers[layer].AddSprite(gameBoard[x,y], iconsize,iconsize, (int)uv.x,(int)uv.y,(int)uv.width,(int)uv.height,false);
			
			int FirstL = layer;
			
			script.SetSprite(FirstL, spr);
			
			if(itemID >= FIRST_BONUS && script.life == 0)
				gameBoard[x,y].BroadcastMessage("SetAnimationMode", 2);
			
			BorderWidth = 0;
			
			uv = getItemUVs(itemID);
			
			
			
			if(GenerateBackground)
			{
				
				gameBoardBKG[x,y] = (GameObject)Instantiate(tileBackground, getRenderPosition(x,y), Quaternion.identity);
				
				int backgroundz = 0;
				Vector3 bkgPos = gameBoardBKG[x,y].transform.position;
				bkgPos.z = backgroundz;
				gameBoardBKG[x,y].transform.position = bkgPos;
				
				gameBoardBKG[x,y].transform.parent = gameObject.transform;
				BasicTile3DNoAnim tilescript = (BasicTile3DNoAnim)gameBoardBKG[x,y].GetComponent(typeof(BasicTile3DNoAnim));
				
				
				GameObject go = gameBoardBKG[x,y];
				// The background sprite is taken from the atlas row at y=Texturewidth, column
				// iced: ice level 2 with 64-pixel cells starts at x 128.
				sprbkgice = spriteLayers[iceLayer].AddSprite(go, 1,1, iced[x,y]*Texturewidth,Texturewidth,Texturewidth,Texturewidth,false);
				tilescript.SetSprite(iceLayer, sprbkgice);
				
				
				// A plain cell has iced 0 and gets life -1; only cells with ice are flagged isIce
				// and counted as armour.
				tilescript.life = iced[x,y]-1;
				
				if(iced[x,y]>0)
					tilescript.isIce = true;
			}

			
			if(itemID >= FIRST_BONUS && script.life == 0) {
				GameObject redborder = (GameObject)Instantiate(RedBorder, getRenderPosition(x,y), Quaternion.identity);
				redborder.transform.localScale = gameBoardBKG[x,y].transform.localScale;
				
				((BasicTile3DFixedScale)redborder.GetComponent(typeof(BasicTile3DFixedScale))).Attach(gameBoard[x,y]);
				Vector3 borderPos = redborder.transform.position;
				borderPos.z = 4.2f;
				redborder.transform.position = borderPos;
				redborder.transform.parent = SpriteManagerParent.transform;
			}
			
			bool ForceGlow = false;
			// Range(0,100) gives 0..99, so a limit of 8 passes 9 times in 100 and 10 passes 11
			// times in 100. Only gems from level 3 on can glow, plus the forced cell. A glowing
			// tile is marked magical, and removing it triggers the magic effect in
			// ProcessRemovals.
			float chance = 8;
			
			if(LevelLoading)
				chance = 10;
			
			if(x == 5 && y == 6 && level == 3 && LevelLoading == true) //Forces a glow on this particular cell in level 3
				ForceGlow = true;
			
			
			if((UnityEngine.Random.Range(0,100) <= chance && itemID < FIRST_BONUS && level > 2) || ForceGlow == true) {
				GameObject Glow = (GameObject)Instantiate(GlowParticle, new Vector3(0,0,0), Quaternion.identity);
				Glow.transform.parent = gameBoard[x,y].transform;
				
				((GlowRotate)Glow.GetComponent(typeof(GlowRotate))).Attach(gameBoard[x,y]);
				
				Glow.transform.localPosition = new Vector3(0,0,-0.2f);
				
				Vector3 glowPos = Glow.transform.position;
				glowPos.z = 8;
				Glow.transform.position = glowPos;
				
				Glow.transform.localScale = new Vector3(2.3f, 2.3f, 0);
				
				script.magical = true;
				
				Glow.transform.parent = SpriteManagerParent.transform;
				
			}
			
			
			// The lock overlay goes on layer iconLayer+1 with draw layer 30. cellLife is consumed,
			// so any later tile spawned in this cell is unlocked.
			if(script.life > 0)
			{
				GameObject go = gameBoard[x,y];
				
				uv = getItemUVs(ICEBLOCK);
				sprlock = spriteLayers[iconLayer+1].AddSprite(go,1.0f/0.7333333333333334f,1.0f/0.7333333333333334f, (int)uv.x,(int)uv.y,(int)uv.width,(int)uv.height,false);
				script.SetSprite(iconLayer+1, sprlock);
				sprlock.SetDrawLayer(30);
				sprlock.zOrder.z = -0.3f; //put lock before overlay
				
				cellLife[x,y] = 0;
			}
			
			Vector3 tilePos = gameBoard[x,y].transform.position;
			tilePos.z = 0;
			gameBoard[x,y].transform.position = tilePos;
			
			iced[x,y] = 0;
			
			// A new tile always starts falling, even when placed in its own cell; Update2 then
			// lands it on the spot.
			hasLanded[x,y] = false;

			cellMoving[x,y] = true;
			
			gameBoardScript[x,y].Awake();
			
		}
	}
	
	//Requests a swap between two positions
	public virtual void requestSwap(Vector2 startPos, Vector2 swapPos) {
		
		// Both cells must be on the board; callers check that they are adjacent. The swap is only
		// scheduled here, and Update2 exchanges the cells once the tiles arrive. Flagging
		// GenerateBonus on both cells means a run of four or more through either one turns that
		// cell into a bonus.
		if(startPos.x > -1 && startPos.x < levelWidth && startPos.y > -1 && startPos.y < levelHeight && swapPos.x > -1 && swapPos.x < levelWidth && swapPos.y > -1 && swapPos.y < levelHeight) {
			if(startPos.x == HintManager.HintCell.x && startPos.y == HintManager.HintCell.y)
			{
				HintManager.DestroyHint();
			}
			
			if(swapPos.x == HintManager.HintCell.x && swapPos.y == HintManager.HintCell.y)
			{
				HintManager.DestroyHint();
			}
			
		
			SwitchingWith[(int)startPos.x,(int)startPos.y] = swapPos;
			SwitchingWith[(int)swapPos.x,(int)swapPos.y] = startPos;

			GenerateBonus[(int)swapPos.x,(int)swapPos.y] = true;
			GenerateBonus[(int)startPos.x,(int)startPos.y] = true;
			
			cellMoving[(int)startPos.x,(int)startPos.y] = true;
			cellMoving[(int)swapPos.x,(int)swapPos.y] = true;
			
			TriggerSFX(SwapSound);
		}
	}
	
	/// <summary>
	/// TimeUp is cleared every call and set again while the clock is at zero. Each such frame
	/// starts OnTimeUp, which does nothing once levelcleared is set.
	/// </summary>
	public virtual void GameUpdate() {
		
		//Player Control//
		
		TimeUp = false;
		
		//If timer is up, we need to complete the level
		if(LevelLoading == false && gameStarted)
		{
			if(MainGame.TimedMode && TimeUp == false)
			{
				if(timerObject.GetTimeLeft() < 0.01f)
				{
					TimeUp = true;
					StartCoroutine(OnTimeUp());
				}
			}
			
			
			// While the game runs, Time.timeScale is forced every frame: 0.25 while Space is held,
			// otherwise 1.
			if(Input.GetKey(KeyCode.Space)) { // SLOW MOTION
				Time.timeScale = 0.25f;
			}
			else
				Time.timeScale = 1;
			
			
			if(gamePaused)
				spriteLayers[iconLayer].UpdateTick(); //Update tick for animated sprites
			
			if(gameStarted && gamePaused == false) {
			
				// Frames longer than 0.3 s and time after a win are not added to the game clocks.
				if(Time.deltaTime < 0.3f && levelcleared == false) { //Stop updating after a level is cleared
					GameTime+=Time.deltaTime;
					thisLevelTime+=Time.deltaTime;
				}
				
				
				
				GameInPlayIn--;
				
				if(GameInPlayIn == 0)
				{
					GameObject PlayObjectGO = (GameObject)Instantiate(PlayObject, new Vector3(0.5f,0.5f,2), Quaternion.identity);
					TriggerSFX(StartSound);
				}
				
				if(cleared == false && MainGame.TimedMode)
				{
					string ts = Timer.TimeString(timerObject.GetTimeLeft() + 0.9f);
					
					timeCounter.BroadcastMessage("OnSetString",ts);
					
					// The beep plays when under 10 seconds remain and the displayed string has
					// changed, so once per displayed second.
					if(timerObject.GetTimeLeft() <= 10) //Beep if less than 10 seconds left
					if(LastTimeString != ts)
						TriggerSFX(Beep);
					
					LastTimeString = ts;
				}
				else
					timeCounter.BroadcastMessage("OnSetString",string.Empty);

				if(cleared == false) if(GUIChecks.FocusFree) //GUI focus is free
					CheckTouches();
				
				// Update2 is started only when no earlier run is suspended and the level is not
				// finished.
				if(levelcleared == false && inUpdate == false) {
					StartCoroutine(Update2());
					
				}
				
				// After a game over resetIn is 0.1, so the level reloads shortly after the
				// sequence ends; after a win it is 0 and this does nothing.
				if(resetIn > 0)
				{
					resetIn -= Time.deltaTime;
					if(resetIn <= 0)
						if(levelcleared)
							SetLevel(level);
				}
				
				spriteLayers[iconLayer].UpdateTick(); //Update tick for animated sprites
				spriteLayers[BonusLayer].UpdateTick(); //Update tick for animated sprites
				
				// glowcount alternates 0 and 1, so the shadow layer tick and the border tint run
				// every second frame. With a full meter, each colour channel cycles between 0.25
				// and 1.25; otherwise the tint is red at half alpha.
				glowcount = (glowcount+1)%2;
				if(glowcount == 0) {
					spriteLayers[iconLayer-1].UpdateTick();
					
					Color tintCol;
					
					if(MagicCount > 0.99999f)
					{
					
						float r = (Mathf.Sin (GameTime*3)/2 + 0.75f);
						float g = (Mathf.Sin (GameTime*5)/2 + 0.75f);
						float b = (Mathf.Cos (GameTime*7)/2 + 0.75f);
					
						tintCol = new Color(r,g,b, 0.5f);
					}
					else
					{
						tintCol = new Color(1,0,0, 0.5f);
					}
					
					BorderMaterial.SetColor ("_TintColor", tintCol);

				}
				
			}
		}
	}
	
	//Game touch controls
	public virtual void CheckTouches() {
		// The first part handles click-to-select and click-to-swap, the second part drag-to-swap.
		// Bonus use and the cursor follow.
		Vector2 gridpos = new Vector2();
		
		if(Input.GetMouseButtonDown(0)) {
			Vector2 newTile = getGridPosition(Input.mousePosition);
			Vector2 curGridPos;
			
			// The difference has magnitude 1 only for a direct horizontal or vertical neighbour of
			// the selected cell.
			curGridPos = newTile - SelectedTile;
			
			if(getCellActive((int)newTile.x,(int)newTile.y))
			{
				// Holding a bonus, or clicking a bonus tile, zeroes the difference, so the click
				// is never read as a swap.
				if(holdingBonus >= FIRST_BONUS || gameBoardId[(int)newTile.x,(int)newTile.y] >= FIRST_BONUS)
					curGridPos = new Vector2(0,0);
				
				// Alt-click debug: removes the clicked cell directly.
				if(Input.GetKey(KeyCode.LeftAlt))
				{
					ProcessMatch((int)newTile.x,(int)newTile.y);
					ProcessRemovals(false,true);
				
				}
			}
			
			
			gridpos = newTile;
			if(curGridPos.magnitude == 1 && SelectedTile.x > -1) {
				
				if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsFrozen((int)newTile.x,(int)newTile.y))
					TriggerSFX(FrozenClickSound);
				
				if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsClickable((int)newTile.x,(int)newTile.y)) { //if it's a valid move, switch and nill 
					requestSwap(SelectedTile,newTile);
					SelectedTile.x = -1000;
				}
				else {
					SelectedTile = getGridPosition( Input.mousePosition);
					
				}
			}
			else { 
				SelectedTile = getGridPosition( Input.mousePosition);
			}
			
			// An unclickable selection is dropped, with the frozen sound when the cell holds a
			// frozen tile and no bonus is held.
			if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) == false) {
				if(getCellActive((int)SelectedTile.x,(int)SelectedTile.y) && cellIsFrozen((int)SelectedTile.x,(int)SelectedTile.y) && holdingBonus==0)
					TriggerSFX(FrozenClickSound);
				
				SelectedTile.x = -1;
			}
			
			// Clicking the selected tile again deselects it; an empty cell gives x -1000.
			if(SelectedTile.x > -1)
				if(SelectedTile != LastSelectedTile) {
					if(gameBoard[(int)SelectedTile.x,(int)SelectedTile.y] == null) {
						SelectedTile.x = -1000;
					}
					else
						TriggerSFX(ClickSound);
				}
				else {
					TriggerSFX(UnClickSound);
					SelectedTile.x = -1;
				}
			
			
			// different bonus?
			if(gridpos != LastClickedTile || holdingBonus < FIRST_BONUS) {
				if(holdingBonus >= FIRST_BONUS) {
					ActionBonus((int)gridpos.x,(int)gridpos.y,holdingBonus);
					holdingBonus = 0;
					holdingBonusCell.x = -1;
					curGridPos = new Vector2(0,0);
					SelectedTile.x = -1000;
					return;
				}
				
				ProcessBonuses(gridpos);
				LastClickedTile = gridpos;
			}
		}
		
		// Any cleared selection also drops the held bonus.
		if(SelectedTile.x < 0) {
			holdingBonus = 0;
			holdingBonusCell.x = -1;
		}
		
		// Drag: the offset is cut to its larger axis and scaled down to one step. Dragging from
		// (3,4) to (5,4) gives (1,0) and a swap with (4,4).
		if(Input.GetMouseButton(0)) {
			Vector2 newTile = getGridPosition(Input.mousePosition);
			Vector2 curGridPos;
			
			curGridPos = newTile - SelectedTile;
			
			if(Mathf.Abs(curGridPos.x) > Mathf.Abs(curGridPos.y))
				curGridPos.y = 0;
			
			if(Mathf.Abs(curGridPos.y) > Mathf.Abs(curGridPos.x))
				curGridPos.x = 0;
			
			if(!(curGridPos.magnitude <= 1))
				curGridPos.Normalize();
			
			newTile = SelectedTile+curGridPos;
			
			if(curGridPos.magnitude == 1 && SelectedTile.x > -1) {
				if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsFrozen((int)newTile.x,(int)newTile.y)) {
					TriggerSFX(FrozenClickSound);
					SelectedTile.x = -1;
				}
				if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsClickable((int)newTile.x,(int)newTile.y)) {
					requestSwap(SelectedTile,newTile);
					SelectedTile.x = -1;
				}
			}
		}
	
		// Any removal this frame clears the selection.
		if(cellsremoved > 0) {
			SelectedTile.x = -1000;
			
		}
		
		hintTime-=Time.deltaTime;
		
		// The cursor sits on the selected cell if it is clickable and is otherwise moved far
		// off-screen.
		if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y))
			Cursor.transform.position = getRenderPosition(SelectedTile);
		else {
			Vector3 cursorPos = Cursor.transform.position;
			cursorPos.x = -10000;
			Cursor.transform.position = cursorPos;
		}
		
		// Debug mode moves the cursor to the known move, or to the cell the move search is
		// testing.
		if(debugHintButton)
			if(movePosition.x > -1)
				Cursor.transform.position = getRenderPosition(movePosition);
			else
				Cursor.transform.position = getRenderPosition(checkingx,checkingy);
		
		
		Vector3 cursorZ = Cursor.transform.position;
		cursorZ.z = 7.1f;
		Cursor.transform.position = cursorZ;
		
		// A selected bonus above FIRST_BONUS is scaled to 2 and other tiles to 1.4.
		if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && gameBoardScript[(int)SelectedTile.x,(int)SelectedTile.y])
			if(gameBoardId[(int)SelectedTile.x,(int)SelectedTile.y] > FIRST_BONUS)
				gameBoardScript[(int)SelectedTile.x,(int)SelectedTile.y].SetSelected(2);
			else
				gameBoardScript[(int)SelectedTile.x,(int)SelectedTile.y].SetSelected(1.4f);
		
		// Stored so the next click can tell a re-click of the same cell.
		LastSelectedTile = SelectedTile;
		
	}
	
	
	// ------------------
	//OUR GAME UPDATE
	
	public virtual bool validCell(int x,int y) {
		// Strict bounds 0..levelWidth-1, one narrower than getCellActive and cellIsClickable.
		if(x > -1 && y > -1 && x < levelWidth && y < levelHeight)
			return true;
		else
			return false;
	}
	public virtual bool validCell(Vector2 v) {
		if(v.x > -1 && v.y > -1 && v.x < levelWidth && v.y < levelHeight)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Pulls the tile above down into an empty cell; a cell on the top row gets a new random tile
	/// instead.
	/// </summary>
	public virtual void processEmptyCell(int x, int y) { //Used to process falling cells
		if(y < levelHeight-1) {
			if(gameBoard[x,y+1] != null)
				forceSwap(x,y,x,y+1);
		}
		else{ 
			generateTile(x,levelHeight-1,-1);
		}
	}
	
	//Removes an egg
	public virtual void RemoveEgg(int x,int y) {
		// The Egg effect gets OnCollected while a collect goal is active, otherwise OnMatched.
		// When this egg meets the goal (GoalCollect was 1), GoalCount drops and every other egg on
		// the board is removed by recursive calls. With GoalCollect now 0, those calls take the
		// else branch and stay clamped at 0.
		RemoveCell(x,y);
		GameObject go = (GameObject)Instantiate(Egg, getRenderPosition(x,y), Quaternion.identity);
		
		if(GoalCollect < 1)
			go.SendMessage("OnMatched");
		else
			go.SendMessage("OnCollected");
		
		gameBoard[x,y] = null;
	
		gameBoardId[x,y] = -1;
		
		EGG_COUNT--;
		
		if(GoalCollect == 1)
		{
			GoalCount--;
			GoalCollect=0;
			
			for(int i = 0;i<levelWidth;i++)
			{
				for(int j = 0;j<levelHeight;j++)
				{
					if(gameBoardId[i,j] == COLLECT_GEM)
						RemoveEgg(i,j);
				}
			}
			
		}
		else
		{
			GoalCollect--;
			
			if(GoalCollect < 0)
				GoalCollect = 0;
		}
		
		TriggerSFX(CollectedSound);
		
		// Level 7 shows a hint when one egg remains.
		if(level == 7 && GoalCollect == 1)
			DisplayHint(15);
		
		TargetText[CollectTargetID].BroadcastMessage("OnSetValue",GoalCollect);
	}

	
	//******************
	// OUR UPDATE 2 *
	//******************
	
	
	public virtual IEnumerator Update2()
	{
		// Phases in order: the magic banner, the incremental move search with game over, per-cell
		// falls and swaps with swap checks, cascade matches once motion stops, score commit,
		// hints, move bookkeeping, debug keys, ice and lock updates, then the win check. The
		// yields in the game-over and win sequences keep inUpdate set until they finish.
		LastGoalCount = GoalCount;
		
		inUpdate = true;
		
		int moving = 0;
		// dt is frame time in 60 fps frames and damp is the fraction of a swap step applied this
		// frame, capped at 0.99; at 30 fps dt is 2 and damp is 0.56. dt is capped at 18 only after
		// damp is computed, so the cap affects falls.
		float dt = Time.deltaTime*60; float damp = 0.28f*(dt);
		
		if(damp > 0.99f)
			damp = 0.99f;

		
		bool ok = false;
		int x = 0;
		int y = 0;
		
		// When the meter crosses 1, the counter is set to 2 and drops to 1 here. The DoubleBonus
		// banner appears on the next run, when the counter reaches 0.
		if(MagicCount >= 1 && oldMagicCount < 1)
			EmitDoubleBonus = 2;
		
		if(EmitDoubleBonus > 0)
		{
			EmitDoubleBonus-=1;
			
			if(EmitDoubleBonus == 0)
			{
				GameObject GO = (GameObject)Instantiate(DoubleBonusObject, new Vector3(0.5f,0.65f,2), Quaternion.identity);
					TriggerSFX(MagicFull, false);
			}
		}
		
		anymoving = false;
		swapping = false;

		playLandSound = false;
		
		cleared = false;
		
	
		// cleared starts true when the armour goal is met or absent; open egg and match goals set
		// it false further down.
		if(armourBlockCount == 0 || GoalArmour == 0)
			cleared = true;
		
		if(dt > 18)
			dt = 18;
		
		
		if(NoMovesForced)
			movePosition.x = -1;
		
		// The search runs only when no move is known, the hint cooldown has expired and the board
		// was still last frame. An even cycle tests a swap to the left and an odd cycle a swap
		// downward; after both, checkingx advances. An unclickable cell resets the cycle and is
		// passed in one step. At six steps a frame, a 10 by 10 scan of clickable cells takes about
		// 34 frames.
		if(movePosition.x == -1 && hintTime <= 0 && anymovinglastframe == false) {
			int speedcyc = 0;
			
			while(speedcyc < 6) {
				if(cellIsClickable(checkingx, checkingy) == false) {
					cycle = 0;
				}
				else {
					movesavail = testMove(checkingx, checkingy, cycle%2);
					cycle++;
					if(movesavail == true) movesFound++;
				}
				
				if(cycle%2 == 0) {
					checkingx++;
					
					if(checkingx > levelWidth) {
						checkingy++;
						checkingx = 0;
						
						// At the end of a full scan with no moves found, or with NoMovesForced,
						// any unfrozen bonus counts as a move and becomes movePosition. Otherwise
						// the no-moves sequence runs. When moves were found, the counter resets
						// for the next scan.
						if(checkingy > levelHeight) {
							if(NoMovesForced)
							movesFound = 0;
							
							if(movesFound == 0 && GameOver == false) { //Shuffling
								bool bonusesExist = false;
								for(int checkx = 0;checkx < levelWidth; checkx++) {
									for(int checky = 0;checky < levelHeight; checky++) {
										if(gameBoardId[checkx,checky] >= FIRST_BONUS && cellIsFrozen(checkx,checky) == false) {
											movesFound = 1;
											bonusesExist = true;
											movePosition = new Vector2(checkx,checky);
										}
									}
								}
								
								if(NoMovesForced)
									bonusesExist = false;
								
								if(!bonusesExist) {
									GameOver = true;
									NoMovesForced = false;
									TriggerSFX(NoMoreMovesSound);
									
									levelcleared = true;
									
									// The waits here keep inUpdate set, so GameUpdate starts no
									// other Update2 during the game-over sequence.
									yield return new WaitForSeconds(0.59f);
									
									clearLevel(true);
									
									spriteLayers[iconLayer].UpdateTick();
									spriteLayers[iconLayer+1].UpdateTick();
									spriteLayers[iconLayer+2].UpdateTick();
									
									SelectedTile.x = -100;
									
									Vector3 cursorPosition = Cursor.transform.position;
									cursorPosition.x = -1000;
									Cursor.transform.position = cursorPosition;
									
									
									GameObject go = null;
									
									if(TimeUp)
										go = (GameObject)Instantiate(TimeUpPrefab, Camera.main.transform.position, Quaternion.identity);
									else
										go = (GameObject)Instantiate(NoMoreMoves, Camera.main.transform.position, Quaternion.identity);
									
									Vector3 messagePosition = go.transform.position;
									messagePosition.z = 1;
									go.transform.position = messagePosition;
									
									
									
									yield return new WaitForSeconds(2);
									ClearTargets();
									
									SidebarScroller.BroadcastMessage("SlideOut");
									
									MainGame.FadeOut();
									
									yield return new WaitForSeconds(Globals.FadeOutTime);
									
									Destroy(go);

									// The short resetIn makes GameUpdate reload the level. The
									// 600-second timer keeps the time-up check from firing again
									// meanwhile.
									resetIn = 0.1f;
									timerObject.SetTimer(600);
								}
							}
							else
								movesFound = 0;
							
						}
					}
				}
				speedcyc++;
			}
		}
		
		ok = false;
		
		midswap = false;
		Vector3 position = new Vector3(0,0,0);
		
		// Cells are processed column by column from the bottom row upward.
		for(x = 0;x<levelWidth;x++) {
			dropTimer[x] = dropTimer[x]-Time.deltaTime;
			
			for(y = 0;y < levelHeight;y++) {
				
				//Processes the earliest falling row
				
				if(y == 0 && gameBoardId[x,y] == COLLECT_GEM && hasLanded[x,y] == true && cellIsFrozen(x,y) == false)
				{
					// An egg is collected when it has landed on the bottom row, or, in the
					// following check, when it sits on a locked cell, as long as it is not frozen.
					RemoveEgg(x,y);
				}
				
				if(y > 0) {
					if(lockedCells[x,y-1] && gameBoardId[x,y] == COLLECT_GEM && cellIsFrozen(x,y) == false) {
						RemoveEgg(x,y);
					}
					// Gravity step: y-1 is the cell below. When it is open and empty and this tile
					// is not frozen, the tile moves into it through forceSwap, and both cells
					// restart with zero fall speed.
					if(lockedCells[x,y] == false && lockedCells[x,y-1] == false && gameBoardId[x,y-1] == -1 && cellIsFrozen(x,y) == false) {
						
						if(x == HintManager.HintCell.x && y == HintManager.HintCell.y)
						{
							HintManager.DestroyHint();
						}
						
						forceSwap(x,y-1,x,y);
						
						SwitchingWith[x,y] = new Vector2(x,y);
						hasLanded[x,y-1] = false;
						hasLanded[x,y] = false;
						cellGravity[x,y] = 0;
						cellGravity[x,y-1] = 0;
					}
				}
				
				checkedCells[x,y] = false;
				if(lockedCells[x,y] == false) {
					if(cellMoving[x,y] || hasLanded[x,y] == false) {
						
						// Refill: an empty cell on the top row, or under a locked cell, spawns a
						// random tile once its column's drop timer has run out.
						if(gameBoard[x,y] == null && lockedCells[x,y] == false) {
							if(lockedCells[x,y+1] || y == levelHeight-1) {
								if(!levelcleared) { 
									anymoving = true;
									
									
									if(dropTimer[x]<= 0) {
										generateTile(x,y,-1);
										dropTimer[x] = 0.28f;
									}
								}
							}
						}
						
						bool thisswapping = false;
						
						if(gameBoard[x,y] != null) {
							
							position = gameBoard[x,y].transform.position;
							
							// A landed tile moves toward its SwitchingWith cell by at most 0.05
							// per step, blended by damp, and snaps into place once within 0.001.
							// At 0.2 away, the target becomes 0.05 closer, and at 60 fps the tile
							// covers 0.28 of that.
							if(hasLanded[x,y]) {
								
								oldpos = gameBoard[x,y].transform.position;
								newpos = getRenderPosition((int)SwitchingWith[x,y].x, (int)SwitchingWith[x,y].y);
								
								dif = oldpos-newpos;
								
								if(dif.magnitude > 0.05f || hasLanded[x,y] == false)
									newpos = oldpos-(Vector3)(dif.normalized*0.05f); 
								
								
								if(dif.magnitude > 0.001f) {
									position = newpos*damp + oldpos*(1-damp);
									thisswapping = true;
									swapping = true;
									
									cellMoving[x,y] = true;
									
									anymoving = true;
								}
								else {
									position = newpos;
									
									cellMoving[x,y] = false;
									hasLanded[x,y] = true;
									thisswapping = true;
									
								}
								
							}
							else {
								anymoving = true;
								
								// Falling: the speed falls by 0.0003*dt per frame down to -0.006,
								// and the tile moves speed*dt*1.8. At 60 fps the cap is reached
								// after 20 frames, moving 0.0108 a frame. A tile at or below its
								// target snaps there and plays the land sound.
								newpos = getRenderPosition((int)SwitchingWith[x,y].x, (int)SwitchingWith[x,y].y);
								// fall
								position.y += cellGravity[x,y]*dt*1.8f;
								
								cellGravity[x,y] -=  0.0003f*dt;
								
								if(cellGravity[x,y] < -0.006f)
									cellGravity[x,y] = -0.006f;
								
								thisswapping = false;
								if(!(position.y > newpos.y)) {
									if(hasLanded[x,y] == false)
										playLandSound = true;
									hasLanded[x,y] = true;
									thisswapping = true;
									position = getRenderPosition((int)SwitchingWith[x,y].x, (int)SwitchingWith[x,y].y);
								}
							}
						}
						
						// When a swapping tile comes within 0.005 of its target, the two cells are
						// exchanged and matches are marked. The swap stands only if one of the two
						// swapped cells was marked. Otherwise the cells are exchanged back, and
						// since both targets now point at their own cells, the tiles slide home
						// with the fail sound.
						if(thisswapping)
						if(SwitchingWith[x,y].x != x || SwitchingWith[x,y].y != y) {
							
							cellMoving[x,y] = true;
							
							anymoving = true;
							
							moving++;
							
							midswap = true;
							
							dif = position-newpos;
							
							if(dif.magnitude < 0.005f) {
								
								int nx = (int)SwitchingWith[x,y].x;
								int ny = (int)SwitchingWith[x,y].y;
									
								validateSwap(x,y,(int)SwitchingWith[x,y].x,(int)SwitchingWith[x,y].y,true);
								ok = findMatchesQuick();
								
								if(checkedCells[x,y] == true || checkedCells[nx,ny] == true) ok = true;
								
								if(checkedCells[nx,ny] == false && checkedCells[x,y] == false) ok = false;
								
								if(ok == false)
								{
									validateSwap(nx,ny,x,y,true);
									cellMoving[nx,ny] = true;
									hasLanded[nx,ny] = true;
									
									cellMoving[x,y] = true;
									hasLanded[x,y] = true;
									TriggerSFX(SwapFailSound);
								}
								else
								{
									// An accepted swap removes its matches at once, and both cells
									// fall again so gravity closes the gaps.
									ProcessRemovals(false,true);
									anymoving = true;
									
									cellMoving[nx,ny] = true;
									hasLanded[nx,ny] = false;
									
									cellMoving[x,y] = true;
									hasLanded[x,y] = false;
									
									if(gameBoard[nx,ny])
										position = getRenderPosition(nx,ny);
									if(gameBoard[x,y])
										position = getRenderPosition(x,y);
									
								}
								
							}
							
						}
						
						if(gameBoard[x,y])
							gameBoard[x,y].transform.position = position;
					}
					
					
				}
			}
		}
		
		if(swapping)
			anymoving = true;
		
		
		
		// On the first frame that motion stops, the whole board is scanned for matches made by
		// falling tiles, and any found are removed.
		if(anymoving == false && anymovinglastframe && swapping == false) {
			ok = findMatchesQuick();
			
			
			if(ok) {
				ProcessRemovals(false,true); //Process removals that weren't due to swaps
				anymoving = true;
			}
		}
			
		
		// Points are committed only after two still runs in a row, so a cascade adds up into one
		// total.
		if(anymovinglastframe == false && anymoving == false && currentMoveScore > 0) {
			score += currentMoveScore;
			scoreCounter.BroadcastMessage("OnSetValue",score);
			currentMoveScore = 0;
			
			chainBonus = 0;
			
		}
		
		if(playLandSound)
			TriggerSFX(LandSound);
		
		
		if(!levelcleared) {
			
			// After 30 seconds of game time without a removal, a hint is requested and the clock
			// restarts.
			if(GameTime-lastMove > 30 && moveHintPerformed == false && lastMove > 0) {
				OnRequestHint();
				lastMove = GameTime;
			}
			
			if(level == 4 || level == 5)
			{
				if(iceHintPerformed == false && armourBlockCount < 4)
				{
					if(level == 4)
						DisplayHint(10);
					else
						DisplayHint(26);
					
					iceHintPerformed = true;
				}
			}
			
			// The magic hint appears once per install through PlayerPrefs, except on level 3,
			// where it shows each time. It only shows on levels 3 and 4 and also triggers the
			// DoubleBonus banner.
			if(MagicCount > 0.999f && magicHintPerformed == false)
			{
				if(PlayerPrefs.GetInt("MagicHintTold", 0) == 0 || level == 3) //First time this has been told
				{
					if(level == 3 || level == 4)
					{
						magicHintPerformed = true;
						
						DisplayHint(0);
						
						EmitDoubleBonus = 3;
						
						PlayerPrefs.SetInt("MagicHintTold", 1);
					}
				}
			}
			
			
			if(level < 3)
			{
				if(GoalMatches < 6)
				if(HintManager.HintDisplayed(3) == false)
					DisplayHint(3);
			}
		}

		
		// After removals, the move search restarts, the idle timer resets and the chain grows by
		// (removed-1)/3+1: 7 cells add 3.
		if(cellsremoved > 0) {
			
			spriteLayers[iconLayer+1].UpdateTick(); //Locks should be synced with the lastIcecount
			
			checkingx = 0;
			checkingy = 0;
			cycle = 0;
			
			lastMove = GameTime;
			
			movesFound = 1;
			
			hintTime = 0;
			movePosition.x = -1;
			
			matches = matches + cellsremoved;
			
			int exsc = (cellsremoved-1)/3;
			chainBonus+=exsc+1;
			
			TriggerSFX(ScoreSound);
			
			cellsToNewLevel = cellsToNewLevel - cellsremoved;
			if(cellsToNewLevel < 0) cellsToNewLevel = 0;
			
			cellsremoved = 0;
			
			if(MatchTargetID > -1)
				TargetText[MatchTargetID].BroadcastMessage("OnSetValue",GoalMatches);
		}
		
		// Overrides whatever ProduceEgg left: 6 percent with few armour cells and frozen tiles,
		// otherwise 3.
		if(armourBlockCount < 4 && iceBlockCount < 3)
		BonusChance = 6;
		else
		BonusChance = 3;
		
		if(GoalCollect > 0)
		cleared = false;
		
		if(GoalMatches > 0)
		cleared = false;
		
		if(MagicCount != oldMagicCount)
		{
			magicScript.SetValue(MagicCount);
		}
		
		oldMagicCount = MagicCount;
		
		// Debug keys with LeftAlt: J wins the level, M fills the meter, N forces no moves, T sets
		// the timer to 10.
		if(Input.GetKey(KeyCode.J) && Input.GetKey(KeyCode.LeftAlt))
		{
			cleared = true;
		}
		
		if(Input.GetKey(KeyCode.M) && Input.GetKey(KeyCode.LeftAlt))
		{
			MagicCount = 1;
		}
		
		if(Input.GetKey(KeyCode.N) && Input.GetKey(KeyCode.LeftAlt))
		{
			NoMovesForced = true;
		}
		
		if(Input.GetKey(KeyCode.T) && Input.GetKey(KeyCode.LeftAlt))
		{
			timerObject.SetTimer(10);
		}

		if(UpdateIceLayer) {
			
			spriteLayers[iceLayer].UpdateTick();
			UpdateIceLayer = false;
			
			spriteLayers[iconLayer+1].UpdateTick(); //Locks should be synced with the lastIcecount
			
			if(removedIce)
			{
				if(ArmourTargetID >= 0)
					TargetText[ArmourTargetID].BroadcastMessage("OnSetValue",armourBlockCount);
				
				TriggerSFX(ScoreIceSound);
				removedIce = false;
				
				
				// The armour goal counts as done when the last armour block breaks, but only if an
				// armour slot is shown.
				if(armourBlockCount == 0)
				if(ArmourTargetID >= 0)
					GoalCount--;
				
			}
			
		}
		
		if(removedMagic) {
			TriggerSFX(ScoreMagicSound, false);
			removedMagic = false;
		}
		
		
		if(removedLock) {
			TriggerSFX(UnlockSound);
			removedLock = false;
			
			spriteLayers[iconLayer+1].UpdateTick();
			
		}
		
		
		// Win: goals are met, the level is not already finished, and nothing moved this run or the
		// previous one. The time bonus casts before multiplying, so 42.7 seconds left adds 420.
		if(cleared && levelcleared == false && anymoving == false && anymovinglastframe == false) {
			
			
			Vector3 cursorPosition = Cursor.transform.position;
			cursorPosition.x = -10000;
			Cursor.transform.position = cursorPosition;
			
			
			SelectedTile.x = -1000;
			
			MusicScript.SetVolume(0);
			
			GameObject GO;
			
			TriggerSFX(LargeScoreSound);
			
			cellsToNewLevel = 120;
			
			levelcleared = true;
			
			
			resetIn = 0;
			
			mainGame.BroadcastMessage("ReachedLevel", (level+1));
			
			score = score + (int)timerObject.GetTimeLeft()*10;
			
			LevelWonClear();
			
			HintManager.DestroyHints();
			
			ClearTargets();
			yield return new WaitForSeconds(0.5f);
			
			GO = (GameObject)Instantiate(WellDoneObject, new Vector3(0.5f,0.5f,2), Quaternion.identity);
			
			yield return new WaitForSeconds(1);
			
			SidebarScroller.BroadcastMessage("SlideOut");
			SpriteManagerParent.BroadcastMessage("SlideOut");
			
			yield return new WaitForSeconds(3);
			
			// Results are passed to MainGame, which continues from the level-complete sequence.
			mainGameScript.StartCoroutine(mainGameScript.LevelCompleted(level,score, matches));
		}
		
		// On levels 6 and 8 a hint appears when the goal count has just dropped to one.
		if(level == 6 || level == 8)
			if(GoalCount == 1 && GoalCount != LastGoalCount)
				DisplayHint(12);

		
		anymovinglastframe = anymoving;
		
		// Forgets the known move if that cell has been emptied.
		if(movePosition.x > -1 && gameBoard[(int)movePosition.x,(int)movePosition.y] == null) 
			movePosition.x = -1;
		
		inUpdate = false;
	}
	
	// Went to Menu
	public virtual void OnRequestMenu() { //called by button
		mainGameScript.OnMenuHit();
	}
	
	// Clear the play field because the level is won
	public virtual void LevelWonClear() {
		
		// UseLightParticles is set only for the duration of these OnMatched calls. Every cell is
		// unlocked and emptied.
		UseLightParticles = true;
		
		HintManager.DestroyHint();
		
		for(int i = 0; i < levelWidth; i++) {
			for(int j = 0; j < levelHeight; j++) {
				if(gameBoardId[i,j] > -1) {
					gameBoard[i,j].BroadcastMessage("OnMatched");
					gameBoard[i,j] = null;
					gameBoardId[i,j] = -1;
				}
				gameBoardId[i,j] = -1;
				lockedCells[i,j] = false;
			}
		}
		
		ClearBackgroundCells();
		
		UseLightParticles = false;
		
	}
	
	public virtual void clearLevel() {
		clearLevel(false);
	}
	
	/// <summary>
	/// The parameter hides the static GameOver field. On game over, tiles get OnGameOver with their
	/// grid position and their backgrounds are destroyed; otherwise tiles are destroyed. Each
	/// occupied cell adds to cellsremoved. A normal clear also removes backgrounds with a 5-second
	/// delay, hides the goals and slides the board out. Game over moves layers 0 and 1 to y -100
	/// and removes backgrounds at once.
	/// </summary>
	public virtual void clearLevel(bool GameOver) { //Clears level for some reason
		
		levelcleared = true;
		
		for(int i = 0;i<levelWidth;i++)
		{
			for(int j = 0;j<levelHeight;j++)
			{
				if(gameBoard[i,j]) {
					if(GameOver) {
						gameBoardScript[i,j].position.x = i;
						gameBoardScript[i,j].position.y = j;
						gameBoard[i,j].BroadcastMessage("OnGameOver");
						Destroy(gameBoardBKG[i,j],0);
					}
					else
						Destroy(gameBoard[i,j],0);
					
					gameBoard[i,j] = null;
					gameBoardId[i,j] = -1;
					cellsremoved++;
					
				}
				
				for(int j2 = 0;j2 < 2;j2++)
					if(borderObjects[i,j,j2])
						Destroy(borderObjects[i,j,j2],0);
				
				gameBoardId[i,j] = -1;
				
				lockedCells[i,j] = false;
			}
		}
		
		if(GameOver == false)
		{
			ClearBackgroundCells(); 
			ClearTargets();
			
			SpriteManagerParent.BroadcastMessage("SlideOut");
		}
		else
		{
			Vector3 layerPosition = spriteLayers[0].transform.position;
			layerPosition.y = -100;
			spriteLayers[0].transform.position = layerPosition;
			
			Vector3 layer1Position = spriteLayers[1].transform.position;
			layer1Position.y = -100;
			spriteLayers[1].transform.position = layer1Position;
			
			ClearBackgroundCells(0); 
			
			UpdateSpriteLayers();
		}
		
		HintManager.DestroyHints();
	}

	//****************************************
	//*        MATCHING ALOGORITHM           *
	//****************************************
	public virtual bool CheckIfMatchesExist() { return CheckIfMatchesExist(0,0,levelWidth,levelHeight); }
	
	// Checks if matches exist - for level gen
	public virtual bool CheckIfMatchesExist(int fromx, int fromy, int tox, int toy) {
		// Returns on the first cell that is the middle of three equal ids in a row or column, and
		// marks that cell in checkedCells. The centre goes through getCellID, so locked, frozen,
		// egg and bonus cells never count, while the neighbours are read raw from gameBoardId. A
		// gem 2 at (4,5) with gem 2 at (3,5) and (5,5) returns true at x=4.
		int b = 0; //cell type
		
		// range check to start
		if(fromx < 0) fromx = 0;
		if(fromy < 0) fromy = 0;
		if(tox > levelWidth) tox = levelWidth;
		if(toy > levelHeight) toy = levelHeight;
		
		int x = 0;
		int y = 0;
		
		x = fromx;
		for( ; x < tox; x++) {
			
			y = fromy;
			for( ; y < toy; y++) {
				b = getCellID(x,y);
				if(b > LAST_GEM || b == COLLECT_GEM) b = -1;
				
				if(b > -1) {
					// check horizontal - we're using x left and right
					if(x > 0 && x < levelWidth && gameBoardId[x-1,y] == b && gameBoardId[x+1,y] == b) {
						checkedCells[x,y] = true;
						return true;
					}
					
					// check vertical - we're using y up and down
					if(y > 0 && y < levelHeight && gameBoardId[x,y-1] == b && gameBoardId[x,y+1] == b) {
						checkedCells[x,y] = true;
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans the whole board.
	/// </summary>
	public virtual bool findMatchesQuick() { return findMatchesQuick(0,0,levelWidth,levelHeight); }
	
	/// <summary>
	/// Each landed, unmarked gem that is the middle of a triple has its whole run marked by
	/// ProcessMatchH/V. The return value tells whether anything was marked. The local matches hides
	/// the field of the same name.
	/// </summary>
	public virtual bool findMatchesQuick(int fromx,int fromy,int tox,int toy) {
		int matches = 0;
		int b;
		
		if(fromx < 0) fromx = 0;
		if(fromy < 0) fromy = 0;
		if(tox > levelWidth) tox = levelWidth;
		if(toy > levelHeight) toy = levelHeight;
		
		int x = 0;
		int y = 0;
		
		int amount = 0;
		
		x = fromx;
		for( ; x < tox; x++) {
			
			y = fromy;
			for( ; y < toy; y++) {
				b = gameBoardId[x,y];
				if(!hasLanded[x,y] || b > LAST_GEM || b == COLLECT_GEM || checkedCells[x,y]) b = -1;
				
				if(b > -1) {
					// check horizontal - we're using x left and right
					if(x > 0 && x < levelWidth && gameBoardId[x-1,y] == b && gameBoardId[x+1,y] == b) {
						amount = ProcessMatchH(x,y);
						matches += amount;
					}
					
					// check vertical - we're using y up and down
					if(y > 0 && y < levelHeight && gameBoardId[x,y-1] == b && gameBoardId[x,y+1] == b) {
						amount = ProcessMatchV(x,y);
						matches += amount;
					}
				}
			}
		}
		return (matches > 0);
	}
	
	/// <summary>
	/// Walks left to the start of the run, then right while the id repeats, marking and counting
	/// each cell. A run of four or more with no flagged cell flags x-2, one short of the right end:
	/// a run over 2..5 stops at x=6 and flags cell 4. A centre already marked returns 0, so a run
	/// is counted once.
	/// </summary>
	public virtual int ProcessMatchH(int x,int y) {
		int num = 0;
		int itemId = 0;
		int cx = 0;
		bool b = true;
		bool hasbonus = false;
		int i = 0;
		
		if(!checkedCells[x,y]) {
			itemId = gameBoardId[x,y];
			
			while(x > 0 && b == true) {
				if(gameBoardId[x-1,y] != itemId)
					b = false;
				else
					x--;
			}
			
			cx = x;
			for( ; x < levelWidth; x++) {
				if(gameBoardId[x,y] == itemId) {
					num++;
					checkedCells[x,y] = true;
					if(GenerateBonus[x,y])
						hasbonus = true;
				}
				else {
					break;
				}
			}
			
			for(i = 0; i < num; i++) {
				MatchSize[cx+i,y] = num;
			}
			
			if(num > 3 && hasbonus == false)
				GenerateBonus[x-2,y] = true;
			
			CellsMatched += num;
			return num;
		}
		return 0;
	}
	
	/// <summary>
	/// Same as ProcessMatchH along the column: it walks down to the run start and counts upward,
	/// and a long run flags y-2.
	/// </summary>
	public virtual int ProcessMatchV(int x,int y) {
		int num = 0;
		int itemId = 0;
		int cy = 0;
		bool b = true;
		bool hasbonus = false;
		int i = 0;
		
		if(!checkedCells[x,y]) {
			itemId = gameBoardId[x,y];
			
			while(y > 0 && b == true) {
				if(gameBoardId[x,y-1] != itemId)
					b = false;
				else
					y--;
			}
			
			cy = y;
			
			for( ; y < levelHeight; y++) {
				if(gameBoardId[x,y] == itemId) {
					num++;
					checkedCells[x,y] = true;
					if(GenerateBonus[x,y])
						hasbonus = true;
				}
				else
					break;
				
			}
			
			for(i = 0; i < num; i++) {
				MatchSize[x,cy+i] = num;
			}
			
			if(num > 3 && hasbonus == false)
				GenerateBonus[x,y-2] = true;
			
			CellsMatched += num;
			return num;
		}
		return 0;
		
	}
	
	/// <summary>
	/// Marks one cell for removal. Out-of-range and already marked cells are skipped, so bonus
	/// loops can reach past the board edges.
	/// </summary>
	public virtual void ProcessMatch(int x,int y) {
		
		if(x > -1 && x < levelWidth && y > -1 && y < levelHeight && !checkedCells[x,y]) {
			checkedCells[x,y] = true;
			CellsMatched++;
		}
	}
	
	public virtual void ClearBackgroundCells() { //Clears borders and ice blocks
		ClearBackgroundCells(5);
	}
	
	/// <summary>
	/// Border objects across the whole 21x21 grid get OnMatched and are destroyed after the given
	/// delay, while backgrounds are destroyed at once and their entries nulled.
	/// </summary>
	public virtual void ClearBackgroundCells(float time) { //Clears borders and ice blocks
		for(int i = 0;i<21;i++) {
			for(int j = 0;j<21;j++) {
				for(int k = 0; k < 3; k++) {
					if(borderObjects[i,j,k] != null) {
						borderObjects[i,j,k].BroadcastMessage("OnMatched",SendMessageOptions.DontRequireReceiver);
						Destroy(borderObjects[i,j,k],time);
					}
				}
			}
		}
		
		for(int i = 0;i<levelWidth+1;i++) {
			for(int j = 0;j<levelHeight+1;j++) {
				if(gameBoardBKG[i,j] != null) {
					Destroy(gameBoardBKG[i,j],0);
					gameBoardBKG[i,j] = null;
				}
			}
		}
	}
	
	public virtual void EmitMagic(int x,int y) {
		
		if(LevelLoading == false)
		{
			GameObject go = (GameObject)Instantiate(MagicParticles, getRenderPosition(x,y), Quaternion.identity);
		}
	}
	
	public virtual void AddMagic() {
		
		MagicCount += 0.1f;
		
	}
	
	//Process the removals in the cellsToRemove queue
	public virtual void ProcessRemovals(bool kill,bool removeIce) { //kill removes ice and gems, removeIce removes only ice unless kill is true;
		
		
		
		// For each marked landed tile: kill hits it for 100 and otherwise for 1, so a locked tile
		// may only lose its lock. A tile that is removed clears any hint, may trigger magic,
		// counts toward the match goal, is emptied and, with removeIce, hits its background. It
		// may then spawn an egg or a bonus. Every marked cell scores, and all marks and bonus
		// flags are cleared at the end.
		int mult = CellsMatched - 3;
		if(mult < 1) mult = 1;
		
		BasicTile3D script = null;
		BasicTile3DNoAnim script2 = null;
		
		bool removed;
		bool iceremoved;
		
		float life = 0;
		bool iced;
		
		for(int i = 0;i<levelWidth;i++) {
			
			for(int j = 0;j<levelHeight;j++) {
				if(gameBoard[i,j] != null && hasLanded[i,j] && checkedCells[i,j]) {
					
					bool GoalToCompute = false;
					
					script = (BasicTile3D)gameBoard[i,j].GetComponent(typeof (BasicTile3D));
					
					removed = false;
					iceremoved = false;
					
					life = script.life;
					
					iced = false;
					
					int mulm = 1;
					
					// The goal type counts from 1, so type 3 means id 2. Once the goal is met the
					// type becomes -1, and -2 matches no cell.
					if(gameBoardId[i,j] == GoalMatchesType-1)
						mulm = 10;
					
					if(	kill == false)
						removed = script.Hit(1);
					
					if(kill)
						removed = script.Hit(100);
					
					// life is read before the hit, so a tile that was locked counts as freed even
					// if it survives the hit.
					if(life > 0)
						iced = true;
					
					if(removed) {
						
						if(i == HintManager.HintCell.x && j == HintManager.HintCell.y)
						{
							HintManager.DestroyHint();
						}
						
						// -----------------
						// OUR MAGIC TILE:
						// -----------------
						
						if(script.magical) {
							removedMagic = true;
							
							EmitMagic(i,j);
							
						}
						
					 	// -----------------
						// OUR REMOVE TILE BEING COLLECTED:
						// -----------------
						
						if(gameBoardId[i,j] == GoalMatchesType-1)
						{
							GoalMatches--;
							
							if(script.magical)
								GoalToCompute = true;
							
							if(GoalMatches == 0)
							{
								GoalMatchesType = -1;
								
								GoalMatches = 0;
							
								GoalCount--;
							}

						}
						

						gameBoard[i,j].BroadcastMessage("OnMatched");
						
						gameBoard[i,j] = null;
						
						gameBoardId[i,j] = -1;
						cellTime[i,j] = 1;
	
						cellsremoved++;
						
						hasLanded[i,j] = false;
						// Backgrounds are hit only under removed tiles and only when removeIce is
						// set; a broken one lowers the armour count.
						if(gameBoardBKG[i,j] != null) if(removeIce) {
							script2 = (BasicTile3DNoAnim)gameBoardBKG[i,j].GetComponent(typeof(BasicTile3DNoAnim));
							
							if(kill == false)
								iceremoved = script2.Hit(1);
							
							if(kill)
								iceremoved = script2.Hit(100);
							
							
							UpdateIceLayer = true;
							if(iceremoved) {
								removedIce = true;
								script2.OnMatched();
								
								armourBlockCount--;
								Debug.Log(armourBlockCount.ToString() + " blocks left on ice or snow");
								Debug.Log("Frozen:" + iceBlockCount + ", Armour cells:" + armourBlockCount);
							}
						}
						
						
						// ---------------
						// OUR EGG SPAWN:
						// ---------------
		
						
						if(ProduceEgg() && GenerateBonus[i,j] == false && (Input.GetKey(KeyCode.LeftAlt) == false)) {
							generateTile(i,j,COLLECT_GEM,true);
						}
						
						// -------------------------
						// OUR CHECKS FOR MORE THAN 3
						// -------------------------
						
						if((GenerateBonus[i,j] && MatchSize[i,j] > 3) || Input.GetKey(KeyCode.LeftAlt)) //Bonus required and match is 4 or more
						{
						
							if(MatchSize[i,j] == 4)
								match4count++;
							
							if(MatchSize[i,j] == 5)
								match5count++;
							
							if((CellsMatched > 3 && level > 1) || Input.GetKey(KeyCode.RightAlt) == true) {
								generateTile(i,j,-1,true);
								TriggerSFX(GenerateBonusSound);
							}
						}
						
						
					}
					
					if(iced)
					{
						removedLock = true;
						
						iceBlockCount--;
						Debug.Log("Freed item. " + iceBlockCount + " items in icecubes now.");
						Debug.Log("Frozen:" + iceBlockCount + ", Armour cells:" + armourBlockCount);

						// A bonus freed from its lock is rebuilt unlocked, animated and given a
						// red border attached to the tile.
						if(gameBoardId[i,j] >= FIRST_BONUS)
						{
							ReplaceCell(new Vector2(i,j), gameBoardId[i,j]);
							gameBoard[i,j].BroadcastMessage("SetAnimationMode", 2);
							cellMoving[i,j] = true;
							
							GameObject redborder = (GameObject)Instantiate(RedBorder, getRenderPosition(i,j), Quaternion.identity);
							redborder.transform.localScale = gameBoardBKG[i,j].transform.localScale;
							
							((BasicTile3D)gameBoard[i,j].GetComponent(typeof(BasicTile3D))).AttachBorder(redborder);
						}
					}
					
					
					// Multiplier: the batch size minus 2, at least 1, times 10 for a goal-type
					// gem. A five-cell run gives 3 per cell, or 30 for goal gems. A magical goal
					// gem scores a flat 100.
					mult = CellsMatched-2;
					if(mult < 1) mult = 1;
					
					if(GoalToCompute)
					{
						mult = 1;
						mulm = 100;
					}
					
					AddScore(i,j,(mulm)*mult);
				}
				checkedCells[i,j] = false;
				GenerateBonus[i,j] = false;
			}
		}
		CellsMatched = 0;
	}
	
	/// <summary>
	/// Adds to the pending move score and spawns a floating number at the cell.
	/// </summary>
	public virtual void AddScore(int x,int y,int value) { //adds score to the tally
		currentMoveScore += value;
		GameObject go = (GameObject)Instantiate(scoreSprite, getRenderPosition(x,y)+new Vector3(0,0,-0.5f), Quaternion.identity); 
		
		exSpriteFont script = (exSpriteFont)go.GetComponent(typeof(exSpriteFont));
		
		script.text = string.Empty + value;
	}
	
	/// <summary>
	/// True if the cell is the left, middle or right of a horizontal triple, or the same
	/// vertically; an egg is never part of a match.
	/// </summary>
	public virtual bool IsPartOfMatch(int x,int y) { //tests if the cell is part of a three in a row
		if(gameBoardId[x,y] == COLLECT_GEM) return false;
		
		if(HorizontalThree(x,y) || HorizontalThree(x+1,y) || HorizontalThree(x-1,y)) {
			return true;
		}
		else if(VerticalThree(x,y) || VerticalThree(x,y+1) || VerticalThree(x,y-1)) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// The centre must lie in 1..levelWidth-2 so both neighbours exist.
	/// </summary>
	public virtual bool HorizontalThree(int x,int y) {
		if(x > 0 && x < levelWidth-1) if(gameBoardId[x,y] == gameBoardId[x-1,y] && gameBoardId[x,y] == gameBoardId[x+1,y])
			return true;
		
		return false;
	}
	
	public virtual bool VerticalThree(int x,int y) {
		if(y > 0 && y < levelHeight-1) if(gameBoardId[x,y] == gameBoardId[x,y-1] && gameBoardId[x,y] == gameBoardId[x,y+1])
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Direction 0 tries the cell to the left and 1 the cell below; both cells must be clickable.
	/// The cells are swapped, both tested and swapped back. A hit stores in movePosition the cell
	/// whose tile would have to move. Afterwards both cells are left landed and still, pointing at
	/// themselves.
	/// </summary>
	public virtual bool testMove(int x,int y,int i) {
		int newx = 0;
		int newy = 0;
		
		if(i == 0)
			newx = -1;
		
		if(i == 1)
			newy = -1;
		
		if(x > -1 && x < levelWidth+1 && y > -1 && y < levelHeight+1 && (x+newx)> -1 && (x+newx)< levelWidth+1 && (y+newy)> -1 && (y+newy) < levelHeight+1 && cellIsClickable(x,y) && cellIsClickable(x+newx,y+newy)) {
			validateSwap (x,y,x+newx,y+newy,true);
			
			bool successful = false;
			
			if(IsPartOfMatch(x,y)) {
				successful = true;
				movePosition.x = x+newx;
				movePosition.y = y+newy;
			}
			
			if(IsPartOfMatch(x+newx,y+newy)) {
				successful = true;
				movePosition.x = x;
				movePosition.y = y;
			}
			
			validateSwap (x,y,x+newx,y+newy,true);
			return successful;
			
		}
		
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Same sequence as the no-moves branch in Update2, guarded by levelcleared so repeated starts
	/// from GameUpdate do nothing.
	/// </summary>
	public virtual IEnumerator OnTimeUp() {
		if(levelcleared == false)
		{
			GameOver = true;
			NoMovesForced = false;
			TriggerSFX(NoMoreMovesSound);
			
			levelcleared = true;
			
			yield return new WaitForSeconds(0.59f);
			
			clearLevel(true);
			
			spriteLayers[iconLayer].UpdateTick();
			spriteLayers[iconLayer+1].UpdateTick();
			
			SelectedTile.x = -100;
			
			Vector3 cursorPosition = Cursor.transform.position;
			cursorPosition.x = -1000;
			Cursor.transform.position = cursorPosition;
			
			
			GameObject go = null;
			
			if(TimeUp == true)
				go = (GameObject)Instantiate(TimeUpPrefab, Camera.main.transform.position, Quaternion.identity);
			else
				go = (GameObject)Instantiate(NoMoreMoves, Camera.main.transform.position, Quaternion.identity);
			
			Vector3 messagePosition = go.transform.position;
			messagePosition.z = 1;
			go.transform.position = messagePosition;
			
			
			
			yield return new WaitForSeconds(2);
			ClearTargets();
			
			SidebarScroller.BroadcastMessage("SlideOut");
			
			MainGame.FadeOut();
			
			yield return new WaitForSeconds(Globals.FadeOutTime);
			
			Destroy(go);

			resetIn = 0.1f;
			timerObject.SetTimer(600);
		}
	}
	
	//Removes ice from a grid position.
	
	public virtual void RemoveIce(int x, int y, bool DoRemoveIcecube) {
		{
			
			// With DoRemoveIcecube (snowman), the tile is hit once and its background is hit only
			// when that returns true. Without it (snowball), the background is hit only under an
			// unfrozen tile. A background that breaks lowers the armour count and sets removedIce.
			if(validCell(x,y)) {

				BasicTile3DNoAnim script2 = null;
				
				
				if(gameBoard[x,y])
				{
					BasicTile3D script = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
					bool iceremoved = false;
					
					
					if(DoRemoveIcecube) {
						iceremoved = script.Hit(1);
						removedLock = true;
					}
					else if(!cellIsFrozen(x,y)) {
						iceremoved = true;
					}
					
					if(iceremoved && gameBoardBKG[x,y] != null) {
						script2 = (BasicTile3DNoAnim)gameBoardBKG[x,y].GetComponent(typeof(BasicTile3DNoAnim));
						
						if(script2.Hit(1)) {
							script2.OnMatched();
							
							armourBlockCount--;
							
							
							Debug.Log(armourBlockCount.ToString() + " frozen blocks left!");
							
							removedIce = true;
						}
						
					}
					
					
				}
			}
		}
	}
	
	/// <summary>
	/// Clicks on frozen tiles are ignored. Santa is rolled into a random usable bonus from bomb to
	/// clover. Bomb, crackers, snowman and clover fire at once. Any other bonus, such as star,
	/// snowball or hammer, becomes held and selected and fires on the next click through
	/// CheckTouches; a santa cell is first rebuilt as the rolled bonus. Anything else drops the
	/// held state.
	/// </summary>
	public virtual bool ProcessBonuses(Vector2 pos) { // checks if a bonus should happen
		HintManager.DestroyHint();
		
		int i = 0;
		bool bonusUsed = false;
		bool lastWasBonus = false;
		
		int last = 0;
		
		if(cellIsFrozen((int)pos.x,(int)pos.y))
			return false;
		
		if(validCell(pos)) {
			i = gameBoardId[(int)pos.x,(int)pos.y];
			
			last = i;
			
			if(i == BONUS_SANTA) 
			while(i == BONUS_SANTA) {
				i = UnityEngine.Random.Range(BONUS_BOMB,BONUS_CLOVER+1);
				
				if(CanBonusBeUsed(i) == false)
					i = BONUS_SANTA;
			}
			
			if(i == BONUS_BOMB || i == HORIZONTAL_CRACKER || i == VERTICAL_CRACKER || i == BONUS_SNOWMAN || i == BONUS_CLOVER) {
				holdingBonusCell = pos;
				holdingBonus = i;
				bonusUsed = ActionBonus((int)pos.x,(int)pos.y,i);
				lastWasBonus = true;
			}
		}
		
		
		
		if(lastWasBonus == false && i >= BONUS_BOMB) {
			
			Debug.Log("Clicked a holding bonus");
			
			if(last == BONUS_SANTA)
			{
				ReplaceCell(pos,i);
				hasLanded[(int)pos.x,(int)pos.y] = true;
			}
			
			holdingBonusCell = pos;
			holdingBonus = i;
			SelectedTile = pos;
		}
		else {
			holdingBonus = 0;
			holdingBonusCell.x = -1;
			LastClickedTile.x = -1;
		}
		return lastWasBonus;
	}
	
	public static int BonusPower = 0;
	
	public static bool EggKillAllowed = false;
	
	/// <summary>
	/// BonusPower becomes 1 when the meter is full and widens each area. Each effect marks cells
	/// with ProcessMatch, marks the held bonus's own cell and calls ProcessRemovals, and a powered
	/// use empties the meter. The bomb covers 3x3, or 5x5 without its corners (21 cells). The star
	/// covers its own cell, or 3x3 when powered.
	/// </summary>
	public virtual bool ActionBonus(int cellx,int celly,int bonus) {
		
		BonusPower = 0;
		
		if(MagicCount >= 1)
			BonusPower = 1;
		
		int bx = -1;
		int by = -1;
		bool actionUsed = false;
		
		//BONUS_BOMB
		if(bonus == BONUS_BOMB) {
			bx = -(1+BonusPower);
			for(;bx < 2+BonusPower;bx++) {
				by = -(1+BonusPower);
				for(;by < 2+BonusPower;by++) {
					{
						if(Mathf.Abs(bx) != 2 || Mathf.Abs(by) != 2)
							ProcessMatch(cellx+bx,celly+by);
					}
					}
			}
			actionUsed = true;
			
			ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(CakeBonusSound);
			if(BonusPower > 0)
				MagicCount = 0;
		}
		
		
		EggKillAllowed = true;
		
		//BONUS_STAR
		if(bonus == BONUS_STAR) {
			
			GameObject go;
			BasicTile3D script;
			
			bx = -(0+BonusPower);
			for(;bx < 1+BonusPower;bx++) {
				by = -(0+BonusPower);
				for(;by < 1+BonusPower;by++) {
					
					
					ProcessMatch(cellx+bx,celly+by);
					
					if(validCell(cellx+bx,celly+by))
					if(gameBoard[cellx+bx,celly+by] != null) {
						go = (GameObject)Instantiate(MatchParticles, gameBoard[cellx+bx,celly+by].transform.position + new Vector3(0,0,-0.1f), Quaternion.identity);
						script = (BasicTile3D)gameBoard[cellx+bx,celly+by].GetComponent(typeof(BasicTile3D));
					}
					}
			}
			actionUsed = true;
			
			ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(StarBonusSound);
			if(BonusPower > 0)
				MagicCount = 0;
		}
		
		EggKillAllowed = false;
		
		//BONUS_SNOWMAN BONUS_SNOWBALL
		if((bonus == BONUS_SNOWMAN || bonus == BONUS_SNOWBALL) ) { // This is an ice bonus
			
			
			// Snowman and snowball act only on a clickable target. Snowball lowers BonusPower
			// first, so unpowered it reaches only the target and powered it reaches a plus of 5
			// cells, removing ice only. Snowman covers 3x3, or 5x5 without corners, and also hits
			// tiles.
			if(cellIsClickable(cellx, celly)) {
				ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y);
				
				
				if(BonusPower > 0)
				MagicCount = 0;
				
				GameObject SunGO = SunSmallParticle;
				if(BonusPower > 0)
					SunGO = SunLargeParticle;
				
				if(bonus == BONUS_SNOWBALL)
					BonusPower--;
				
				if(bonus == BONUS_SNOWMAN) {
					GameObject go = (GameObject)Instantiate(SunGO, gameBoard[cellx,celly].transform.position, Quaternion.identity);
					Destroy(go,3);
				}
				
				bx = -(1+BonusPower);
				for(;bx < 2+BonusPower;bx++) {
					by = -(1+BonusPower);
					for(;by < 2+BonusPower;by++) {
						if(bonus == BONUS_SNOWBALL && bx != 0 && by != 0) continue;
						
						if(Mathf.Abs(bx) != 2 || Mathf.Abs(by) != 2) {
							if(bonus == BONUS_SNOWBALL) RemoveIce(cellx+bx,celly+by,false);
							if(bonus != BONUS_SNOWBALL) RemoveIce(cellx+bx,celly+by,true);
						}
					}
				}
				ProcessRemovals(true, true);
				actionUsed = true;
				
				if(bonus == BONUS_SNOWBALL) TriggerSFX(SnowballBonusSound);
				if(bonus == BONUS_SNOWMAN) TriggerSFX(SunSound);
				
				}
				else actionUsed = false;
		}
		
		//BONUS_HORIZ
		if(bonus == HORIZONTAL_CRACKER) {
			
			by = -(0+BonusPower);
			// Each row runs from offset -10 to 19; ProcessMatch skips cells off the board, so
			// whole rows are covered. Powered, the rows above and below are cleared too.
			for(;by < 1+BonusPower;by++) {
				bx = -10;
				for(;bx < 20;bx++) {
					ProcessMatch(cellx+bx,celly+by);
					
				}
				
				GameObject crackerGO = (GameObject)Instantiate(CrackerParticle, getRenderPosition(cellx,by+celly), Quaternion.identity);
				
				Vector3 crackerPosition = crackerGO.transform.position;
				crackerPosition.z = 3;
				crackerGO.transform.position = crackerPosition;
				
				
				Destroy(crackerGO,1.25f);
			}
			
			actionUsed = true;
			
			ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y); //Add effect for bonus type
			ProcessRemovals(true,false);
			TriggerSFX(BirdieSound);
			
			if(BonusPower > 0)
				MagicCount = 0;
		}
		
		//BONUS_CLOVER
		if(bonus == BONUS_CLOVER) {
			
			
			
			// bx runs negative as well, so each diagonal is covered in both directions; powered,
			// the cell's row and column are added.
			for(bx = -10; bx < 20; bx += 1) {
				ProcessMatch(cellx + bx, celly + (bx));
				ProcessMatch(cellx - bx, celly + (bx));
				ProcessMatch(cellx + bx, celly - (bx));
				ProcessMatch(cellx - bx, celly - (bx));
				
				if(BonusPower > 0) {
					ProcessMatch(cellx + bx, celly);
					ProcessMatch(cellx - bx, celly);
					ProcessMatch(cellx, celly + (bx));
					ProcessMatch(cellx, celly + (bx));
				}
			}
			
			GameObject CloverGO = (GameObject)Instantiate(CloverParticle, getRenderPosition(cellx,celly), Quaternion.identity);

			Vector3 cloverPosition = CloverGO.transform.position;
			cloverPosition.z = 3;
			CloverGO.transform.position = cloverPosition;
			
			Destroy(CloverGO,1.5f);
			
			if(BonusPower > 0)
			{
				CloverGO = (GameObject)Instantiate(CloverParticle, getRenderPosition(cellx,celly), Quaternion.identity);
				CloverGO.transform.Rotate(new Vector3(0,0,45));
			
				Vector3 rotatedCloverPosition = CloverGO.transform.position;
				rotatedCloverPosition.z = 3;
				CloverGO.transform.position = rotatedCloverPosition;
				
				Destroy(CloverGO,1.5f);
			}
			
			actionUsed = true;
			
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y); //Add effect for bonus type
			ProcessRemovals(true,false);
			
			TriggerSFX(CrackerBonusSound);
			
			if(BonusPower > 0)
				MagicCount = 0;
		}
		
		//BONUS_VERT
		if(bonus == VERTICAL_CRACKER) {
			
			// Clears the cell's column, plus the columns on each side when powered, in the same
			// way as the horizontal cracker.
			bx = -(0+BonusPower);
			for(;bx < 1+BonusPower;bx++) {
				by = -10;
			
				for(;by < 20;by++) {	
					
					ProcessMatch(cellx+bx,celly+by);
					
				}
				GameObject CrackerGO = (GameObject)Instantiate(LightningParticle, getRenderPosition(cellx+bx,celly), Quaternion.identity);
				
				Vector3 crackerPosition = CrackerGO.transform.position;
				crackerPosition.z = 3;
				CrackerGO.transform.position = crackerPosition;
				
				Destroy(CrackerGO,0.75f);
				
			}
			
			actionUsed = true;
			
			ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y); //Add effect for bonus type
			ProcessRemovals(true,false);
			TriggerSFX(LightningSound);
			if(BonusPower > 0)
				MagicCount = 0;
		}
		
		//BONUS_HAMMER
		if(bonus == BONUS_HAMMER) { // This is an ice bonus
			
			actionUsed = true;
			
			if(BonusPower > 0)
			MagicCount = 0;
			
			
			
			// After this decrement the hammer reaches only its target unpowered, or a plus of 5
			// cells powered. Only locked tiles are marked and hit once without kill, which strips
			// their locks, before the hammer's own cell is removed.
			BonusPower--;
			
			bx = -(1+BonusPower);
			for(;bx < 2+BonusPower;bx++) {
				by = -(1+BonusPower);
				for(;by < 2+BonusPower;by++) {
					if(validCell(cellx+bx,celly+by)) 
					{
						if(bx == 0 || by == 0) {
							if(gameBoard[cellx+bx,celly+by] != null) {
								GameObject go = (GameObject)Instantiate(MatchParticles, gameBoard[cellx+bx,celly+by].transform.position + new Vector3(0,0,-0.1f), Quaternion.identity);
								
								BasicTile3D script = (BasicTile3D)gameBoard[cellx+bx,celly+by].GetComponent(typeof(BasicTile3D));
								
								if(script.life > 0)
									ProcessMatch(cellx+bx,celly+by);
							}
						}
					}
				}
			}
			
			ProcessRemovals(false, false);
			
			ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y); //Add effect for bonus type
			ProcessRemovals(true, false);
			
		}
		
		// Snowball and hammer lower BonusPower before this point, which is why they empty the
		// meter in their own branches.
		if(actionUsed) if(BonusPower > 0)
			MagicCount = 0;
		
		return actionUsed;
	}
	
	//'Bonus Check' method
	public virtual bool CanBonusBeUsed(int bonus) {
		
		// The hammer needs frozen tiles, and the snowman and snowball need armour cells.
		if(iceBlockCount == 0 && bonus == BONUS_HAMMER)
			return false;

		if(armourBlockCount == 0)
		if(bonus == BONUS_SNOWMAN || bonus == BONUS_SNOWBALL) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Plays even while paused or loading, unlike the two-argument form.
	/// </summary>
	public virtual void TriggerSFX(AudioClip clip)
	{
		MainGame.PlaySFX(clip);
	}
	
	
	public virtual void TriggerSFX(AudioClip clip,bool changepitch)
	{
		if(gamePaused == false && LevelLoading == false)
		MainGame.PlaySFX(clip,changepitch);
	}
	
	public virtual void Main () {
	
		
	}
}
