/*
 * Runs a match-three board. SetLevel parses a level text asset into static grids of item ids,
 * locked cells, armour, locks and extra borders, then starts InitialiseLevel. InitialiseLevel
 * fills the empty cells with random gems, redrawing any draw that forms a line of three, until
 * enough swaps are available; it then creates tiles, frames and backgrounds and unpauses play
 * after its slide-in waits. Each GameUpdate call handles time, input through CheckTouches and
 * pending reloads, and starts an Update2 run when none is active. Update2 animates falls and
 * swaps, spawns tiles, keeps or reverts swaps, scans for hint moves, and ends the level on a win
 * or when no move is left. Matches are marked in checkedCells by ProcessMatchH, ProcessMatchV and
 * ProcessMatch, and ProcessRemovals consumes and clears those marks.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Almost all board state is kept in static fields, so coroutines, helper methods and other scripts
/// share one board. The static grids are allocated once from the initial levelWidth and levelHeight
/// of 20. That gives 21 by 21 cells indexed [x,y], with y = 0 at the bottom row. Later changes to
/// those sizes do not reallocate the grids, so a loaded level and its border ring must fit within
/// that range.
/// </summary>
[System.Serializable] public class GameBoard : MonoBehaviour {
	
	/// <summary>
	/// When true, CheckTouches parks the cursor on the current hint cell, or on the cell the
	/// Update2 hint scan is testing, instead of on the selected tile.
	/// </summary>
	public bool debugHintButton = false;
	
	//**************************************************************************
	//**** GAME VARIABLES ******************************************************
	//**************************************************************************
	public int useTiles;
	
	//**************************************************************************
	//*********** SPRITE MANAGER VARIABLES *************************************
	//**************************************************************************
	public static float iconSize = 66;
	/// <summary>
	/// Sets the length of SMObjects, spriteLayers and zorder, and so the number of sprite managers
	/// ReloadSpriteManagers can build.
	/// </summary>
	public static int numSpriteLayers = 7;
	public GameObject SpriteManagerPrefab;
	public GameObject SpriteManagerParent;
	public GameObject SidebarScroller;
	/// <summary>
	/// Per-layer GameObjects holding the sprite managers; ReloadSpriteManagers destroys and
	/// recreates them on every SetLevel.
	/// </summary>
	public static GameObject[] SMObjects = new GameObject[numSpriteLayers];
	public static LinkedSpriteManager[] spriteLayers = new LinkedSpriteManager[numSpriteLayers];
	/// <summary>
	/// Local z of each layer under the GameBoardSlider parent; ReloadSpriteManagers places layer i
	/// at (0, 0, zorder[i]).
	/// </summary>
	public float[] zorder = new float[numSpriteLayers];
	
	public int iconLayer = 4; //which layer the item icons are rendered on
	public int iceLayer = 2; //which layer we're drawing the icecube sprites on
	public int shadowLayer = 3;
	public static int BonusLayer = 6; //which layer the bonuses are rendered on
	
	//dimensions of our game space
	public static int levelWidth = 20;
	/// <summary>
	/// Replaced with the loaded level size in SetLevel, and swapped temporarily by calcBoardSizes
	/// and InitialiseLevel. Almost every board loop is bounded by these two values rather than by
	/// the array lengths.
	/// </summary>
	public static int levelHeight = 20;
	public float boardWidth = 0.4f;
	public float boardHeight = 0.4f;
	/// <summary>
	/// ReloadSpriteManagers builds a sprite manager for a layer only when that layer's slot here
	/// holds a material.
	/// </summary>
	public UnityEngine.Material[] spriteMaterials = new UnityEngine.Material[10];
	/// <summary>
	/// Icon cells per atlas row; getItemUVs turns an item id into a column with id % 5 and a row
	/// with id / 5.
	/// </summary>
	[System.NonSerialized] public static int cellsPerRow = 5;
	
	/// <summary>
	/// Static copies written at the end of calcBoardSizes, so the static getRenderPosition can map
	/// cells to world space without an instance.
	/// </summary>
	[System.NonSerialized] public static float _levelWidth, _levelHeight, _boardWidth = 0.4f, _boardHeight = 0.4f;
	
	//Hint Prefab
	public GameObject HintObject;
	
	//everything for the clock
	public Timer timerObject;
	public GameObject relaxedObject;
	/// <summary>
	/// Its localScale sets the world size of each cell and its position sets where the grid is
	/// centred; calcBoardSizes reads both.
	/// </summary>
	public GameObject boardObject;

	//Score/level data
	public GameObject mainGame;
	/// <summary>
	/// Fetched by FindImportantGameObjects from the object named MainGame; Update2 starts its
	/// LevelCompleted coroutine after a win.
	/// </summary>
	public MainGame mainGameScript;
	/// <summary>
	/// Display objects updated only through BroadcastMessage with OnSetValue or OnSetString.
	/// </summary>
	public GameObject scoreCounter,levelCounter,timeCounter;
	
	//**** GRAPHIC ADDITIONS ********************************
	public GameObject BorderObject,Cursor,RedBorder,MagicParticles,MatchParticles,PlayObject,WellDoneObject,DoubleBonusObject,CrackerParticle,LightningParticle,CloverParticle,SunSmallParticle,SunLargeParticle,Egg,GlowParticle;
	/// <summary>
	/// Receives the magic meter through SetValue whenever Update2 sees MagicCount change, and once
	/// at the end of InitialiseLevel.
	/// </summary>
	public MagicScript magicScript;
	
	//*************************************************
	//*** CLASS VARIABLES *****************************
	//*************************************************
	
	// LAST_GEM is the last match-able gem
	public static int LAST_GEM = 14;
	/// <summary>
	/// Egg item id. The matching code skips it, ProduceEgg spawns it, and Update2 collects an egg
	/// once it rests on the bottom row or on a locked cell.
	/// </summary>
	public static int COLLECT_GEM = 13;
	/// <summary>
	/// Ids at or above this value are bonuses. They take no part in line matches, render on
	/// BonusLayer when not frozen, and fire through ProcessBonuses and ActionBonus.
	/// </summary>
	public static int FIRST_BONUS = 15;
	
	//Bonuses and lock
	public static int BONUS_BOMB = FIRST_BONUS;
	/// <summary>
	/// Bonus ids run consecutively from FIRST_BONUS. ProcessBonuses draws a Santa replacement from
	/// BONUS_BOMB to BONUS_CLOVER inclusive, so reordering these changes what Santa can become.
	/// </summary>
	public static int HORIZONTAL_CRACKER = FIRST_BONUS+1;
	public static int VERTICAL_CRACKER = FIRST_BONUS+2;
	public static int BONUS_STAR = FIRST_BONUS+3;
	public static int BONUS_SNOWMAN = FIRST_BONUS+4;
	public static int BONUS_SNOWBALL = FIRST_BONUS+5;
	public static int BONUS_HAMMER = FIRST_BONUS+6;
	public static int BONUS_SANTA = FIRST_BONUS+7;
	public static int BONUS_CLOVER = FIRST_BONUS+8;
	/// <summary>
	/// Not a board item here: generateTile uses it as the atlas cell for the overlay sprite drawn
	/// over frozen tiles.
	/// </summary>
	public static int ICEBLOCK = FIRST_BONUS+9;
	
	/// <summary>
	/// Magic meter, full at 1. AddMagic adds 0.1 per call. While the meter is at least 1,
	/// ActionBonus widens the next bonus and then sets the meter back to 0. InitialiseLevel reloads
	/// it from the MagicLevel player preference.
	/// </summary>
	[System.NonSerialized] public static float MagicCount;
	
	/// <summary>
	/// Update2 fires an automatic hint once GameTime runs more than 30 past this value, and moves
	/// it forward after each hint and each removal.
	/// </summary>
	public float lastMove;			// Player's last move for hints
	public bool moveHintPerformed;	// whether we've hinted or not
	public bool iceHintPerformed;	// whether we've hinted or not
	public bool magicHintPerformed;	// whether we've hinted or not
	
	/// <summary>
	/// Counted in ProcessRemovals for each removed cell that carries a bonus flag in a run of 4 or
	/// 5 (or any cell while LeftAlt is held), and reset by SetLevel.
	/// </summary>
	[System.NonSerialized] public static int match4count;
	[System.NonSerialized] public static int match5count;
	
	/// <summary>
	/// Pixel width of one cell of the armour background atlas; generateTile starts the sprite iced
	/// * Texturewidth pixels across.
	/// </summary>
	public int Texturewidth = 64;
	
	/// <summary>
	/// Extra border prefab index per cell, read from the B lines at the end of a level file, with 0
	/// for none. InitialiseLevel instantiates ExtraBorders at that index and shifts it by the
	/// matching ExtraBorderOffsets entry.
	/// </summary>
	[System.NonSerialized] public static int[,] ExtraBorderGrid = new int[21, 21];		// What tile type each cell has
	public GameObject[] ExtraBorders = new GameObject[30];			// Array of prefabs
	public Vector3[] ExtraBorderOffsets = new Vector3[30];			// Offsets of the prefabs
	
	[System.NonSerialized] public static int EXTRA_LONG_BOTTOM = 12,EXTRA_LONG_LEFT = 13,EXTRA_LONG_RIGHT = 14,EXTRA_LONG_TOP = 15,EXTRA_BOTTOM_LEFT = 16,EXTRA_BOTTOM_RIGHT = 17,EXTRA_TOP_LEFT = 18,EXTRA_TOP_RIGHT = 19,EXTRA_LEFT_BOTTOM = 20,EXTRA_LEFT_TOP = 21,EXTRA_RIGHT_BOTTOM = 22,EXTRA_RIGHT_TOP = 23;
	/// <summary>
	/// Slot 0 holds the frame piece InitialiseLevel builds for a cell, stored at x+1, y+1 so the
	/// ring outside the board fits. Slot 1 holds an extra border prefab at [x,y].
	/// ClearBackgroundCells destroys every slot.
	/// </summary>
	[System.NonSerialized] public static GameObject[,,] borderObjects = new GameObject[levelWidth+1,levelHeight+1,3];//Border and BKG
	
	public Vector2 boardStart; //Bottom left position of the board
	[System.NonSerialized] public static Vector2 _boardStart; //Bottom left position of the board
	
	/// <summary>
	/// Edge flags for each board cell plus a one-cell ring, offset by one like borderObjects. The
	/// first border pass in InitialiseLevel fills them and the second reads them to pick frame
	/// sprites.
	/// </summary>
	[System.NonSerialized] public static BorderData[,] borderData = new BorderData[levelWidth+1,levelHeight+1];
	//cell space
	[System.NonSerialized] public static GameObject[,] gameBoard = new GameObject[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Cached BasicTile3D of each tile. forceSwap, validateSwap and generateTile refresh entries
	/// after moving or creating objects, and cellIsClickable and cellIsFrozen read it directly.
	/// </summary>
	[System.NonSerialized] public static BasicTile3D[,] gameBoardScript = new BasicTile3D[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Background tile under each cell, created only while GenerateBackground is set; its
	/// BasicTile3DNoAnim carries the armour life and the isIce flag.
	/// </summary>
	[System.NonSerialized] public static GameObject[,] gameBoardBKG = new GameObject[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Snapshot of the ids preset by the level file, taken before the random fill so each fill
	/// attempt in InitialiseLevel starts from the same layout.
	/// </summary>
	[System.NonSerialized] public static int[,] startBoardId = new int[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Set on both cells of a requested swap, and on one cell of each run longer than 3 that holds
	/// no swap flag. ProcessRemovals spawns a bonus where a flag meets a run length above 3, then
	/// clears every flag.
	/// </summary>
	[System.NonSerialized] public static bool[,] GenerateBonus = new bool[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Length of the run each cell was last marked in. ProcessMatchH and ProcessMatchV write it,
	/// and ProcessRemovals reads it for bonus spawning and the 4- and 5-match counters.
	/// </summary>
	[System.NonSerialized] public static int[,] MatchSize = new int[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static float[,] cellTime = new float[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Item id per cell: -1 for empty, 0 up to LAST_GEM for gems with COLLECT_GEM as the egg, and
	/// FIRST_BONUS and above for bonuses. All matching works on these ids, not on the GameObjects.
	/// </summary>
	[System.NonSerialized] public static int[,] gameBoardId = new int[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static Vector2[,] targetPosition = new Vector2[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static Vector2[,] originalPosition = new Vector2[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Destination cell of each tile. An entry equal to the tile's own cell means it rests. A
	/// different entry means a swap animation toward that cell is running, and Update2 tests for a
	/// match when the tile arrives.
	/// </summary>
	[System.NonSerialized] public static Vector2[,] SwitchingWith = new Vector2[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static bool[,] frozenCells = new bool[levelWidth+1,levelHeight+1];
	/// <summary>
	/// True for cells outside the level's shape. generateTile creates no tile there, and such cells
	/// block falling, are skipped by the hint scan and count as inactive for border drawing.
	/// </summary>
	[System.NonSerialized] public static bool[,] lockedCells = new bool[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Armour level per cell from the level file; generateTile uses it for the background tile and
	/// then resets it to 0.
	/// </summary>
	[System.NonSerialized] public static int[,] iced = new int[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Match marks. ProcessMatchH, ProcessMatchV and ProcessMatch set them, and CheckIfMatchesExist
	/// sets one on the cell it finds. ProcessRemovals removes every marked, landed tile and clears
	/// all marks.
	/// </summary>
	[System.NonSerialized] public static bool[,] checkedCells = new bool[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static bool[,] clearCells = new bool[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static bool[,] cellMoving = new bool[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Vertical speed of a falling tile in world units per 60 Hz frame; negative means down, and
	/// Update2 caps it at -0.006.
	/// </summary>
	[System.NonSerialized] public static float[,] cellGravity = new float[levelWidth+1,levelHeight+1];
	/// <summary>
	/// Lock count from the level file. generateTile copies it into the tile's life, which makes the
	/// tile frozen, and then sets this entry back to 0.
	/// </summary>
	[System.NonSerialized] public static int[,] cellLife = new int[levelWidth+1,levelHeight+1];
	/// <summary>
	/// False while a tile falls or after it is removed; findMatchesQuick and ProcessRemovals pass
	/// over tiles that have not landed.
	/// </summary>
	[System.NonSerialized] public static bool[,] hasLanded = new bool[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static bool[,] cellGlowing = new bool[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static Sprite[,] sprites = new Sprite[levelWidth+1,levelHeight+1];
	[System.NonSerialized] public static Sprite[,] BKGsprites = new Sprite[levelWidth+1,levelHeight+1];
	
	//icon space
	[System.NonSerialized] public static int level = 1;

	/// <summary>
	/// Bonus ids listed by the level file; getRandomBonusId draws an index below useTiles into this
	/// array.
	/// </summary>
	[System.NonSerialized] public static int[] BonusesInUse = new int[30];
	[System.NonSerialized] public static int[] bonusInUse = new int[30];
	/// <summary>
	/// Gem ids listed by the level file, zero based; getRandomTileId draws one of the first useGems
	/// entries.
	/// </summary>
	[System.NonSerialized] public static int[] TilesInUse = new int[30];
	[System.NonSerialized] public static int useGems = 4; //list of tiles in use
	
	//these are used for board setup from strings mostly
	[System.NonSerialized] public static string[] lines = new string[60];
	
	//used for hints
	private int cellsToNewLevel = 20;
	
	//used for controlling the chance of bonuses spawning
	[System.NonSerialized] public static int BonusChance = 3;
	
	//**************************************************************************
	//*********** MAIN GAME VARIABLES ******************************************
	//**************************************************************************
	public float IconTexturewidth = 64;
	/// <summary>
	/// Margin trimmed from each atlas cell by getItemUVs. generateTile sets it to 24 for gems and 0
	/// for bonuses and leaves it at 0, so other getItemUVs calls see whatever value the last tile
	/// left.
	/// </summary>
	public float BorderWidth = 66;
	
	/// <summary>
	/// Goal slots shown in the sidebar; UpdateTargets fills them in order: match goal first, then
	/// armour, then collect.
	/// </summary>
	public GameObject[] TargetObjects;
	public Sprite[] TargetSprites = new Sprite[4];
	public GameObject[] TargetText;
	/// <summary>
	/// Slot index of each goal's display, or -1 when that goal is absent; the counter updates in
	/// InitialiseLevel and Update2 check for -1 first.
	/// </summary>
	public int ArmourTargetID = 0,CollectTargetID = 1,MatchTargetID = 2;
	
	public Vector2 firstTouch;		// save this to compare where we started
	public Vector2 touchDirection = new Vector2(0,0);			// A vector for swiping directions


	/// <summary>
	/// Selected cell. An x below 0 means no selection; -1000 is written after a swap, a removal or
	/// a fired bonus so the same press cannot act twice.
	/// </summary>
	[System.NonSerialized] public static UnityEngine.Vector2 SelectedTile = new UnityEngine.Vector2(-1,0);
	/// <summary>
	/// Cell and id of a bonus waiting for a target. A holdingBonus at or above FIRST_BONUS makes
	/// the next press fire it through ActionBonus, and CheckTouches clears both while nothing is
	/// selected.
	/// </summary>
	[System.NonSerialized] public static Vector2 holdingBonusCell = new Vector2(-1,0);
	[System.NonSerialized] public static int holdingBonus;

	public GameObject touchedTile;

	/// <summary>
	/// Last pressed cell; CheckTouches compares against it so a held bonus is not fired on the cell
	/// that picked it up.
	/// </summary>
	[System.NonSerialized] public static UnityEngine.Vector2 LastClickedTile = new UnityEngine.Vector2(-1,0);
	[System.NonSerialized] public static UnityEngine.Vector2 LastSelectedTile;
	
	/// <summary>
	/// Recomputed by every Update2 run. It starts true when no armour is left or no armour goal
	/// exists, and turns false while collect or match goals remain. A true value on a still board
	/// wins the level.
	/// </summary>
	[System.NonSerialized] public static bool cleared = true; //level is cleared
	/// <summary>
	/// Set when the level ends by a win, a loss or clearLevel. It stops Update2 from being started,
	/// stops tile spawning and freezes level time.
	/// </summary>
	[System.NonSerialized] public static bool levelcleared;

	/// <summary>
	/// Countdown in GameUpdate. When it falls to 0 or below while levelcleared is set, SetLevel
	/// reloads the current level; the losing paths set it to 0.1.
	/// </summary>
	private float resetIn;
	/// <summary>
	/// gamePaused stops tile updates and input in GameUpdate; InitialiseLevel holds it true until
	/// the board has slid in.
	/// </summary>
	[System.NonSerialized] public static bool gameStarted=false,gamePaused=false,GoalCompleteShown=false;
	[System.NonSerialized] public static int lastHintID = 0;
	//Game Goals
	[System.NonSerialized] public static float loadedWidth,loadedHeight;
	/// <summary>
	/// Goal counters from the level file. GoalMatchesType is one above the gem id to match, and
	/// GoalCount is the number of goals still open. Each counter is decremented as play meets it.
	/// </summary>
	[System.NonSerialized] public static int GoalMatches = 0,GoalMatchesType = 0,GoalArmour = 0,GoalCollect = 0,GoalCount = 0;

	//*************************************************
	//*** CLASS VARIABLES *****************************
	//*************************************************
	[System.NonSerialized] public static float icon3DWidth,icon3DHeight; //in world units
	/// <summary>
	/// Play time summed by GameUpdate while a level runs; it drives hint timing and the colour
	/// cycle of the border tint.
	/// </summary>
	[System.NonSerialized] public static float GameTime;
	
	//**************************************************
	//*** AUDIO CLIPS **********************************
	//**************************************************
	public AudioClip SwapSound,SwapFailSound,ScoreSound,ScoreIceSound,ScoreMagicSound,LargeScoreSound,LandSound,HintSound,ClickSound,UnClickSound,FrozenClickSound,UnlockSound,MagicFull;
	public AudioClip CakeBonusSound,CrackerBonusSound,SnowmanBonusSound,SnowballBonusSound,StarBonusSound,SantaBonusSound,StartSound;
	public AudioClip GenerateBonusSound,BirdieSound,LightningSound,CollectedSound,SunSound,GoalCompleteSound,Beep;
		
	public Material BorderMaterial;
	public GameObject scoreSprite;
	
	//*************************************************
	//*** Game Variables Used In Code ******************
	//*************************************************
	public float[] dropTimer = new float[levelWidth+1];
	public Material glowMaterial;
	
	//**************************************************
	//*** WORLD SPACE VARIABLES ************************
	//**************************************************
	public Rect screenRect;
	/// <summary>
	/// tile is the prefab for every board item; tileBackground is the prefab for background and
	/// armour cells.
	/// </summary>
	public GameObject tile, tileBackground;
	
	
	//*************************************************
	//*** WORLD OBJECTS *******************************
	//*************************************************
	public GameObject NoMoreMoves,TimeUpPrefab;
	public AudioClip NoMoreMovesSound;


	/// <summary>
	/// Tiles removed since the last Update2 run took them into account. ProcessRemovals and
	/// clearLevel add to it, Update2 turns it into chain bonus and resets it, and CheckTouches
	/// drops the selection while it is above 0.
	/// </summary>
	[System.NonSerialized] public static int cellsremoved = 0;
	
	/// <summary>
	/// True while InitialiseLevel builds the board. generateTile places tiles directly in their
	/// cells, ProduceBonus and ProduceEgg refuse, the clickability checks ignore frozen tiles, and
	/// the pitched TriggerSFX overload stays silent.
	/// </summary>
	[System.NonSerialized] public static bool LevelLoading = false;
	[System.NonSerialized] public static bool GameOver = false;
	/// <summary>
	/// Calls left before the Play banner; InitialiseLevel sets it to 2, and GameUpdate counts it
	/// down and spawns PlayObject when it reaches 0.
	/// </summary>
	[System.NonSerialized] public static int GameInPlayIn;
	
	/// <summary>
	/// Whether anything moved in the previous Update2 run. The hint scan waits for it to be false,
	/// and score banking and the win check also need the current run to be still.
	/// </summary>
	[System.NonSerialized] public static bool anymovinglastframe = false;
	public bool anymoving = false;
	public bool swapping = false;
	public bool playLandSound = false;
	private float iconWidth,iconHeight;
	private float screenWidth,screenHeight;
	
	/// <summary>
	/// Moves found during the current hint scan pass. Zero at the end of a full pass, with no
	/// usable bonus on the board, ends the game.
	/// </summary>
	private int movesFound = 0;
	/// <summary>
	/// Step within a cell for the hint scan: even tests the swap with the left neighbour and odd
	/// the swap with the cell below, and the scan moves on once both are done.
	/// </summary>
	private int cycle = 0; //for busting moves out 6 at a time
	/// <summary>
	/// Cell the hint scan is at. Update2 advances it by up to six steps per run and restarts it at
	/// 0,0 after every removal.
	/// </summary>
	private int checkingx = 0;
	private int checkingy = 0;
	
	/// <summary>
	/// Cell to highlight for a hint, found by testMove; x = -1 means no move is known and the scan
	/// runs again.
	/// </summary>
	private Vector2 movePosition;
	/// <summary>
	/// Cooldown in seconds between hints. CheckTouches counts it down, OnRequestHint sets it to
	/// 1.5, and the scan waits until it runs out.
	/// </summary>
	private float hintTime = 0;
	
	//Level sizes
	[System.NonSerialized] public static float thisLevelTime = 0;
	
	//Ice
	[System.NonSerialized] public static int iceBlockCount=0,armourBlockCount=0,lastIceCount=0,lastFrozenCount=0;
	
	//Settings for Testing
	[System.NonSerialized] public static bool NoMovesForced=false;
	
	/// <summary>
	/// True only inside InitialiseLevel; generateTile builds a background cell for each tile only
	/// while it is set.
	/// </summary>
	[System.NonSerialized] public static bool GenerateBackground;
	
	/// <summary>
	/// Set while an Update2 run is in progress, including its multi-second waits at game over and
	/// level end, so GameUpdate does not start a second run.
	/// </summary>
	[System.NonSerialized] public static bool inUpdate;
	[System.NonSerialized] public static Vector3 oldpos,newpos,slidepos;
	
	[System.NonSerialized] public static Vector2 dif;
	
	//**************************************************************************
	//**** GAME BOARD SIZE VARIABLES *******************************************
	//**************************************************************************
	
	[System.NonSerialized] public static Vector3 gridStart,gridEnd; //world space for the game board
	
	/// <summary>
	/// checks and generated count rolls and successes shared by ProduceBonus and ProduceEgg;
	/// bonuswasgiven is a cooldown, in calls, that both decrement.
	/// </summary>
	[System.NonSerialized] public static int checks,generated,bonuswasgiven=0;
	
	[System.NonSerialized] public static bool movesavail=false;
	
	[System.NonSerialized] public static int CellGenCount;
	/// <summary>
	/// Set during an Update2 run when any tile is still travelling to a swap partner.
	/// </summary>
	[System.NonSerialized] public static bool midswap = false;
	
	public Vector2 clickedGrid = new Vector2(0, 0);		// save this to compare where we started
	public Vector2 clickedUp;
	public Vector2 requestedSwap = new Vector2(0,0);
	
	public string timeString;
	
	/// <summary>
	/// Toggles between 0 and 1 so the glow layer refresh and border tint run on every second
	/// GameUpdate.
	/// </summary>
	public int glowcount = 0;
	/// <summary>
	/// Runs left before the magic-full banner. It is set to 2 when MagicCount first reaches 1, so
	/// the banner and sound come on the next Update2 run; the magic hint sets it to 3.
	/// </summary>
	public float EmitDoubleBonus =0;
	
	/// <summary>
	/// currentMoveScore collects the points of one move and its cascades and is added to score once
	/// the board stays still; matches counts removed tiles for LevelCompleted.
	/// </summary>
	private int currentMoveScore, score, matches;
	[System.NonSerialized] public static int matchcount = 0;

	/// <summary>
	/// Eggs currently on the board: generateTile adds one per egg and RemoveEgg subtracts one.
	/// ProduceEgg stops spawning above 3.
	/// </summary>
	public int EGG_COUNT = 0;
	
	/// <summary>
	/// Grows with each removal batch of a move and is reset when the move's score is banked.
	/// </summary>
	[System.NonSerialized] public static int chainBonus;
	
	/// <summary>
	/// MagicCount seen by the previous Update2 run, used to detect the meter becoming full and to
	/// push changes to magicScript.
	/// </summary>
	[System.NonSerialized] public static float oldMagicCount;
	
	/// <summary>
	/// GoalCount at the start of the current Update2 run, compared at its end to notice a goal just
	/// completing.
	/// </summary>
	public int LastGoalCount=0;
	
	/// <summary>
	/// Reset at the start of each GameUpdate and set when the timer runs out in timed mode; the
	/// game-over sequences read it to choose the time-up message.
	/// </summary>
	[System.NonSerialized] public static bool TimeUp=false;
	public string LastTimeString;
	
	/// <summary>
	/// Set by ProcessRemovals when armour was hit; the next Update2 run refreshes the ice layer and
	/// reports broken armour.
	/// </summary>
	public bool UpdateIceLayer = false;
	
	
	//**************************************************
	//*** PARTICLE ENABLING ****************************
	//**************************************************
	[System.NonSerialized] public static bool UseLightParticles=false, removedIce = false, removedMagic = false, removedLock=false;
	
	/// <summary>
	/// Cells marked since the last ProcessRemovals. It raises the per-tile score and gates bonus
	/// spawning, and ProcessRemovals resets it.
	/// </summary>
	public int CellsMatched = 0;
	/// <summary>
	/// 1 when the magic meter was full at the start of ActionBonus, else 0; snowballs and hammers
	/// lower it by one to shrink their area.
	/// </summary>
	[System.NonSerialized] public static int BonusPower;
	
	/// <summary>
	/// True only while ActionBonus handles a star.
	/// </summary>
	[System.NonSerialized] public static bool EggKillAllowed=false;

	/// <summary>
	/// Shows a hint with no delay.
	/// </summary>
	public virtual void DisplayHint(int id)
	{
		DisplayHint(id, 0);
	}
	
	/// <summary>
	/// Works only when tips are enabled; a new hint object is made and queued in HintManager with
	/// its delay.
	/// </summary>
	public virtual void DisplayHint(int id, float after)
	{
		if(MainGame.TipsEnabled)
		{
			GameObject hint = (GameObject)Instantiate(HintObject);
			HintManager.QueHint(hint, id, after);
		}
	}
	
	/// <summary>
	/// Assumes three slots in TargetSprites and TargetText, and refreshes the icon layer
	/// afterwards.
	/// </summary>
	public virtual void ClearTargets()
	{
		for(int i = 0; i < 3; i++)
		{
			if(TargetSprites[i] != null)TargetSprites[i].Destroy();
			TargetText[i].BroadcastMessage("OnSetString", "", SendMessageOptions.DontRequireReceiver);
		}
		spriteLayers[iconLayer].UpdateTick();
	}

	/// <summary>
	/// Rebuilds the sidebar goal icons. Slots are handed out in order, so with only armour and
	/// collect goals ArmourTargetID is 0, CollectTargetID is 1 and MatchTargetID is -1. Counter
	/// text is set later by InitialiseLevel and during play.
	/// </summary>
	public virtual void UpdateTargets(){
		
		//delete old sprites
		int currtext = 0;
		for(int i = 0; i < 3; i++)
		{
			if(TargetSprites[i] != null)TargetSprites[i].Destroy();
			TargetText[i].BroadcastMessage("OnSetString", "", SendMessageOptions.DontRequireReceiver);
		}
		
		MatchTargetID = ArmourTargetID = CollectTargetID = -1;
		if(GoalMatchesType > 0)
		{
			// GoalMatchesType stores the gem id plus one, so the icon comes from atlas cell
			// GoalMatchesType - 1.
			Rect uvbound = getItemUVs(GoalMatchesType-1);
			float scalesize = 0.075f;
			Sprite tempSprite = spriteLayers[iconLayer].AddSprite(TargetObjects[currtext],scalesize,scalesize,(int)uvbound.x,(int)uvbound.y,(int)uvbound.width,(int)uvbound.height,false);
			// The text sits just right of its icon and in front of it along z.
			TargetText[currtext].transform.position = TargetObjects[currtext].transform.position + new Vector3(0.03f,0f,0.5f);
			TargetSprites[currtext] = tempSprite;
			MatchTargetID = currtext;
			currtext++;
		}
		
		if(GoalArmour > 0)
		{
			//armour sprite
			float scalesize = 0.04f;
			// Drawn on the ice layer with a 66-unit cell grid in place of IconTexturewidth.
			Rect uvbound = getItemUVs(3,66);
			Sprite tempSprite = spriteLayers[iceLayer].AddSprite(TargetObjects[currtext],scalesize,scalesize,(int)uvbound.x,(int)uvbound.y,(int)uvbound.width,(int)uvbound.height,false);
			TargetSprites[currtext] = tempSprite;
			TargetText[currtext].transform.position = TargetObjects[currtext].transform.position + new Vector3(0.03f,0f,0.5f);
			ArmourTargetID = currtext;
			currtext++;
		}
		
		if(GoalCollect > 0)
		{
			//egg sprite
			float scalesize = 0.085f;
			// Atlas cell 13, the same value as COLLECT_GEM, so the icon matches the egg tiles.
			Rect uvbound = getItemUVs(13);
			Sprite tempSprite = spriteLayers[iconLayer].AddSprite(TargetObjects[currtext],scalesize,scalesize,(int)uvbound.x,(int)uvbound.y,(int)uvbound.width,(int)uvbound.height,false);
			TargetSprites[currtext] = tempSprite;
			TargetText[currtext].transform.position = TargetObjects[currtext].transform.position + new Vector3(0.03f,0f,0.5f);
			CollectTargetID = currtext;
			
			currtext++;
		}		
	}
	
	/////////////////////////////
	// Outside Functions       //
	/////////////////////////////
	
	public virtual void onPause(){
		gamePaused = true;
	}
	
	public virtual void onContinue(){
		gamePaused = false;
	}

	///////////////////
	// Delegate      //
	///////////////////
	public virtual void StartGame(int i){
		// Sets the level number, then runs the whole load through Init and SetLevel.
		level = i;
		Init();
	}
	
	///////////////////
	// ReloadSpriteManagers
	///////////////////
	public virtual void ReloadSpriteManagers(){
		
		// Layers without a material are skipped, and their spriteLayers entry is left as it was.
		SpriteManagerParent = GameObject.Find("GameBoardSlider");
		
		for(int i = 0; i < numSpriteLayers; i++){
			if(SMObjects[i])Destroy(SMObjects[i]);
			if(spriteMaterials[i] != null){
				// Created at world z = zorder[i], then parented under the slider.
				SMObjects[i] = (GameObject)Instantiate(SpriteManagerPrefab, new Vector3(0, 0, zorder[i]), Quaternion.identity);
				spriteLayers[i] = (LinkedSpriteManager)SMObjects[i].GetComponent("LinkedSpriteManager");
				spriteLayers[i].material = spriteMaterials[i];
				spriteLayers[i].renderer.material = spriteMaterials[i];
				SMObjects[i].transform.parent = SpriteManagerParent.transform;
				// These three assignments end with local position (0, 0, zorder[i]) under the new
				// parent.
				SMObjects[i].transform.localPosition = SMObjects[i].transform.localPosition = new Vector3(SMObjects[i].transform.localPosition.x,SMObjects[i].transform.localPosition.y,zorder[i]);
				SMObjects[i].transform.localPosition = SMObjects[i].transform.localPosition = new Vector3(0,SMObjects[i].transform.localPosition.y,SMObjects[i].transform.localPosition.z);
				SMObjects[i].transform.localPosition = SMObjects[i].transform.localPosition = new Vector3(SMObjects[i].transform.localPosition.x,0,SMObjects[i].transform.localPosition.z);
			}
		}
		
	}
	
	/// <summary>
	/// Loads level i from its text asset into the static grids and starts InitialiseLevel. It first
	/// resets counters, rebuilds the sprite managers, and clears hints and the old board, so it
	/// also serves as the reload after a loss.
	/// </summary>
	public virtual void SetLevel(int i){
		FindImportantGameObjects();
		
		match4count = 0;
		match5count = 0;
		EGG_COUNT = 0;
		
		TimeUp = false;
		string TimeString = Timer.TimeString(0);
		timeCounter.BroadcastMessage("OnSetString",TimeString);
		ReloadSpriteManagers();
		
		HintManager.ClearHints();
		
		bool loadLargeLevels = false;
		
		//Let's come up with a random set of tiles to use for a level
		for(int slot=0;slot<6;slot++)
		{
			//pick a random tile
			bool found = false;
			while(!found)
			{
				found = true;
				// Draws six distinct ids 0 to 6, redrawing duplicates. TilesInUse is zeroed below
				// and refilled from the level file, so the file's gem list decides the tiles used.
				TilesInUse[slot] = (int)Random.Range(0,6.99999f);
				for(int put=0;put<slot;put++)
				if(TilesInUse[put]==TilesInUse[slot])
				found=false;
			}
		}
		
		// Destroys the previous tiles and borders and sets levelcleared before the new level is
		// read.
		clearLevel();
		int i2=0;
		for(;i2<30;i2++)
		{
			BonusesInUse[i2] = 0;
			TilesInUse[i2] = 0;
		}
		int x;
		int y;
		
		// Resets ids and extra borders over the whole array.
		for(x=0;x<levelWidth+1;x++)
		{
			for(y=0;y<levelHeight+1;y++)
			{
				gameBoardId[x,y] = -1;
				ExtraBorderGrid[x,y] = 0;
			}
		}
		
		// Old tile and background objects are destroyed and cells locked only in the first 15 by
		// 15.
		for(x=0;x<15;x++)
		{
			for(y=0;y<15;y++)
			{
				if(gameBoard[x,y])Destroy(gameBoard[x,y]);
				if(gameBoardBKG[x,y])Destroy(gameBoardBKG[x,y]);
				gameBoardId[x,y]=-1;
				gameBoard[x,y]=null;
				// Every cell starts locked; only cells with a non-zero entry in the first layout
				// block are unlocked below.
				lockedCells[x,y]=true;
				iced[x,y] = 0;
				cellLife[x,y] = 0;
			}
		}
		
		
		level = i;
		
		TextAsset ta = null;
		
		// Forced true, so the size is always read from the size= entry.
		loadLargeLevels = true;
		
		// Phones with fewer than two fingers down load from Small levels; tablets, or two fingers
		// held during the load, use Originals. Resources.Load returns null for a missing asset,
		// and ta.text then throws.
		if(!Globals.isTablet && Input.touchCount < 2)
		{
			Debug.Log("Loading normal small-screen levels.");
			ta = (TextAsset)Resources.Load("Small levels/"+i+"");
		}
		else
		{
			Debug.Log("Loading large-screen levels.");
			ta = (TextAsset)Resources.Load("Originals/"+i+"");
		}
		
		
		string theText = ta.text;
		// Entries are read by index: lines[1] time=seconds, lines[2] goals=, lines[3] possible
		// gems=, lines[4] possible bonuses=, lines[5] size=width,height. Layout blocks start at
		// lines[8], followed by extra border entries.
		lines = theText.Split("\n"[0]);
		
		//set the timer
		string thetime = lines[1].Replace("time=","");
		// The timer gets one second more than the file gives.
		timerObject.SetTimer(float.Parse(thetime)+1);
		// Timed mode shows the timer; relaxed mode hides it and shows the relaxed marker.
		if(MainGame.TimedMode)
		{
			timerObject.gameObject.SetActiveRecursively(true);
			relaxedObject.active = false;
		}
		else
		{
			timerObject.gameObject.SetActiveRecursively(false);
			timeCounter.BroadcastMessage("OnSetString","");
			relaxedObject.active = true;
		}

		lines[5] = lines[5].Replace("size=","");
		string[] thesize;
		if(loadLargeLevels)thesize = lines[5].Split(","[0]);else thesize = lines[3].Split(","[0]);
		
		int loadedwidth = int.Parse(thesize[0]);
		int loadedheight = int.Parse(thesize[1]);
		
		loadedWidth = loadedwidth;
		loadedHeight = loadedheight;
		
		// From here the statics hold the loaded size, so every board loop covers exactly the
		// level's cells.
		levelHeight = int.Parse(thesize[1]);
		levelWidth = int.Parse(thesize[0]);
		
		// Reset per level and decremented by removals in Update2; a win sets it to 120.
		cellsToNewLevel = 1200;
		
		int current;
		
		//load bonuses
		lines[4]=lines[4].Replace("possible bonuses=","");
		string[] possibleBonuses = lines[4].Split(","[0]);
		if(possibleBonuses.Length < 1)
		{
			int bonusCount = int.Parse(possibleBonuses[0]);
			useTiles = bonusCount;
			for(i2 = 0; i2 < bonusCount; i2++)
				BonusesInUse[i2] = i2;
		}
		else
		{
			// useTiles becomes the number of listed bonuses. For example, possible bonuses=15,18
			// gives useTiles 2 with BonusesInUse {15, 18}.
			useTiles = possibleBonuses.Length;
			for(i2 = 0; i2 < possibleBonuses.Length; i2++)
			{
				current = int.Parse(possibleBonuses[i2]);
				BonusesInUse[i2] = current;
			}
		}
		
		//load the goals
		
		GoalCount = 0;
		// goals= holds four numbers: match count, gem id plus one, armour count and egg count.
		// goals=20,3,0,2 asks for 20 matches of gem id 2 and 2 eggs, giving GoalCount 2. Fewer
		// than four entries make the indexing below throw.
		string GoalsString = lines[2];
		GoalsString = GoalsString.Replace("goals=","");
		string[] GoalsArray = GoalsString.Split(","[0]);
		
		GoalMatches = int.Parse(GoalsArray[0]);
		GoalMatchesType = int.Parse(GoalsArray[1]);
		GoalArmour = int.Parse(GoalsArray[2]);
		GoalCollect = int.Parse(GoalsArray[3]);
		
		Debug.Log(string.Concat(string.Concat("Goals: Match ",GoalMatches)," of type ",GoalMatchesType,"."));
		
		// Only goals with a positive target are counted; GoalMatchesType alone does not open a
		// goal.
		if(GoalMatches > 0)GoalCount++;
		
		if(GoalArmour > 0)
		{
			Debug.Log(string.Concat(string.Concat("Goals: Break ",GoalArmour)," armour."));
			GoalCount++;
		}
		if(GoalCollect > 0)
		{
			Debug.Log(string.Concat(string.Concat("Goals: Collect ",GoalCollect)," eggs."));
			GoalCount++;
		}
		
		
		//load up tiles in use
		
		lines[3]=lines[3].Replace("possible gems=","");
		// Gems are listed one based: possible gems=1,2,5 gives useGems 3 and TilesInUse {0, 1, 4}.
		string[] possibleGems = lines[3].Split(","[0]);
		useGems = possibleGems.Length;
		for(i2 = 0; i2 < useGems; i2++)
		{
			current = int.Parse(possibleGems[i2]);
			TilesInUse[i2] = current-1;
		}
		
		calcBoardSizes();
		
		// The board is moved to y = 0.5 between two calcBoardSizes calls, so boardStart and
		// gridStart follow the new position.
		Vector3 newboardpos = boardObject.transform.position;
		newboardpos.y = 0.5f;
		boardObject.transform.position = newboardpos;
		
		calcBoardSizes();
		
		//read the cell layout
		
		int linestart = 8;
		
		// The layout is three blocks of loadedheight rows, each followed by one separator line:
		// item and armour values, then locks, then preset items.
		for(y=0;y<loadedheight;y++)
		{
			// Rows are centred in levelHeight, which equals loadedheight here, so saveY is y.
			// animY flips the row so the first file row becomes the top row; with height 9, file
			// row 0 lands at y = 8.
			int saveY = levelHeight/2-loadedheight/2+y;
			int animY = levelHeight-saveY-1;
			// Rows are read only while y + 5 stays below lines.Length - 1; any other rows keep
			// their reset values.
			if(y + 5 < lines.Length-1)
			{
				string[] items = lines[y + linestart].Split(","[0]);
				// Both arrays come from the first block. A 0 locks the cell; any other value
				// unlocks it with armour level value - 1, so 1 gives no armour and 3 gives 2.
				string[] icedBlock = lines[y + linestart ].Split(","[0]);
				// Locks come from the second block and preset items from the third, each block one
				// separator line after the previous.
				string[] lockedbytes = lines[y + linestart + loadedheight + 1].Split(","[0]);
				string[] magicbytes = lines[y + linestart + loadedheight + 1 + loadedheight + 1].Split(","[0]);
				for(x=0;x<loadedwidth;x++)
				{
					int saveX = levelWidth/2-loadedwidth/2+x;
					
					int item = int.Parse(icedBlock[x]);
					
					int lockAmount = int.Parse(lockedbytes[x]);
					int magicAmount = int.Parse(magicbytes[x]);
					
					if(item == 0)
					{	
						lockedCells[saveX,animY]=true;
					}
					else
					{
						lockedCells[saveX,animY]=false;
						iced[saveX,animY] = item-1;
					}
					// Preset items: a value n from 1 to FIRST_BONUS - 1 stores gem id n - 1, while
					// FIRST_BONUS and above store the bonus id unchanged. So 3 presets gem 2, 14
					// presets an egg, and 16 presets HORIZONTAL_CRACKER.
					if(magicAmount > 0)
					{
						gameBoardId[saveX,animY] = magicAmount-1;
					}
					
					if(magicAmount >= FIRST_BONUS)
					{
						gameBoardId[saveX,animY] = magicAmount;
					}
					
					
					// Any lock value makes the tile frozen with life 1 when it is generated.
					if(lockAmount > 0)cellLife[saveX,animY] = 1;
				}
		  	}
		}
		
		// Extra border entries start after the three blocks, at 8 + 3 * (loadedheight + 1).
		int linestartx1 = linestart + (loadedheight+1) * 3;
		
		//search for Extra borders
		if(lines.Length-1 > 0)
		{
			// Each entry except the last has the form B<type>,<x>,<y>. Its y is flipped as
			// levelHeight - y, which is one row higher than the layout's flip.
			for(y=linestartx1;y<lines.Length-1;y++)
			{
				//Strip off the identifier for extra borders
				lines[y] = lines[y].Replace("B","");
				
				string[] pieces = lines[y].Split(","[0]);
				int iattype = int.Parse(pieces[0]);
				int ix = int.Parse(pieces[1]);
				int iy = levelHeight-int.Parse(pieces[2]);
				
				ExtraBorderGrid[ix,iy] = iattype;
			}
		}
		
		// Cleared here, then reloaded from player preferences at the end of InitialiseLevel.
		MagicCount = 0;
		
		// The coroutine runs synchronously up to its first wait, so the board, borders and counts
		// exist when SetLevel returns. Slide-ins, targets and the start of play follow over the
		// next seconds.
		StartCoroutine_Auto(InitialiseLevel());
		SpriteManagerParent.BroadcastMessage("ForceOut");
	}
	
	/// <summary>
	/// Looks up scene objects by name. GameObject.Find returns null for a missing name, and the
	/// GetComponent call on mainGame then throws.
	/// </summary>
	public virtual void FindImportantGameObjects()
	{
		Cursor = GameObject.Find("Cursor");
		mainGame = GameObject.Find("MainGame");
		mainGameScript = (MainGame)(mainGame.GetComponent(typeof(MainGame)));
		SpriteManagerParent = GameObject.Find("GameBoardSlider");
		timeCounter = GameObject.Find("Time");
	}
	
	public virtual void Awake()
	{
		FindImportantGameObjects();
		
		calcBoardSizes();
	}
	
	public virtual void Start()
	{
		gameStarted = false;
	}
	
	/// <summary>
	/// Works out the cell size and boardStart. Small levels are padded for sizing only: on a tablet
	/// a level is sized as at least 13 by 11, and on a phone a level under 8 by 8 is sized as 8
	/// high. For example, on a phone with a 1 by 1 board scale and a 7 by 7 level, width is 1/8 *
	/// 0.99 = 0.124 and height is 1/9 * 0.99 = 0.11, so both become 0.11.
	/// </summary>
	public virtual void calcBoardSizes()
	{
		float saveX1 = levelWidth;
		float saveY1 = levelHeight;
		
		if(Globals.isTablet)
		{
			//Minimum levelwidth is 13 on ipad
			if(levelWidth < 13)			levelWidth = 13;
			if(levelHeight < 11)		levelHeight = 11;
		}
		else
		{
			if(levelHeight < 8 && levelWidth < 8)
			{
				levelHeight = 8;
			}
		}
		
		// The padded size sits in loadedWidth and loadedHeight just long enough to size the cells;
		// levelWidth and levelHeight return to the real size before boardStart is placed.
		loadedWidth = levelWidth;
		loadedHeight = levelHeight;
		
		levelWidth = (int)saveX1;
		levelHeight = (int)saveY1;
		
		icon3DWidth = (boardObject.transform.localScale.x / (loadedWidth+1));
		icon3DHeight = (boardObject.transform.localScale.y / (loadedHeight+1));
		
		// Tablets use a fixed cell size whatever the board scale.
		if(Globals.isTablet==true)
		{
			//ipad small margin
			icon3DWidth = 0.0859375f;
			icon3DHeight = icon3DWidth;
		}
		else
		{
			//iphone small border
			icon3DWidth *= 0.99f;
			icon3DHeight *= 0.99f;
		}
		
		// Cells are made square using the smaller side.
		if(icon3DWidth < icon3DHeight)icon3DHeight = icon3DWidth;
		if(icon3DWidth > icon3DHeight)icon3DWidth = icon3DHeight;
		
		// Centres the real grid on boardObject, then shifts by half a cell so boardStart is the
		// centre of cell (0, 0).
		boardStart.x = boardObject.transform.position.x-icon3DWidth * levelWidth / 2f;
		boardStart.y = boardObject.transform.position.y-icon3DHeight * levelHeight / 2f;
		
		boardStart.x = boardStart.x + icon3DWidth / 2f;
		boardStart.y = boardStart.y + icon3DHeight / 2f;
		
		//Alignment thats not perfect. iphone
		boardStart.x = boardStart.x + 0.023f;
		
		boardStart.x = boardStart.x - (icon3DWidth/levelWidth / 2f);
		
		
		if(!Globals.isTablet)boardStart.x = boardStart.x + 0.02f;
		
		// Published to the statics before gridStart and gridEnd are computed, because
		// getRenderPosition reads only the statics.
		_levelWidth = levelWidth;
		_levelHeight = levelHeight;
		_boardStart = boardStart;
		_boardWidth = boardWidth;
		_boardHeight = boardHeight;
		
		screenWidth = Globals.ScreenWidth;
		screenHeight = Globals.ScreenHeight;
		
		gridStart = getRenderPosition(0,0);
		gridEnd = getRenderPosition(levelWidth,levelHeight);
		
		// levelWidth and levelHeight end as they started, and loadedWidth and loadedHeight end
		// equal to them.
		levelWidth = (int)saveX1;
		levelHeight = (int)saveY1;
		
		loadedWidth = saveX1;
		loadedHeight = saveY1;
	}
	
	//Init Level
	public virtual void Init()
	{
		
		// SetLevel starts InitialiseLevel, which clears levelcleared again once play begins.
		SetLevel(level);
		
		levelcleared = false;
	}
	
	////////////////////////
	// Game functions	  //
	////////////////////////
	
	public virtual void SwitchTiles(int x, int y, int tx, int ty)
	{
		// Only records the target; Update2 animates the move.
		SwitchingWith[x,y] = new Vector2(tx, ty);
	}
	
	public virtual Rect getItemUVs(int i)
	{
		return getItemUVs(i, IconTexturewidth);
	}
	
	/// <summary>
	/// Returns the rectangle of atlas item i: column i % cellsPerRow and row i / cellsPerRow of
	/// width-sized cells, inset by half of BorderWidth; width -1 means IconTexturewidth. With i =
	/// 7, width 64 and BorderWidth 24: x = 128 + 12 = 140, y = 64 + 64 - 12 = 116, size 40 by 40.
	/// BorderWidth is an instance field, so the inset follows its current value.
	/// </summary>
	public virtual Rect getItemUVs(int i, float width){
		
		if(width == -1)width = IconTexturewidth;
		int x = (int)((i % cellsPerRow) * width);
		int y = (int)((i / cellsPerRow) * width);
		
		Rect uvbounds = new Rect(0,0,0,0);
		
		//handle items as scaled images (to get the most size possible)
		uvbounds.x = x+BorderWidth/2; //adjust for wee amount of overlap
		uvbounds.y = y+width-BorderWidth/2;
		uvbounds.width = width-(BorderWidth);
		uvbounds.height = width-(BorderWidth);
		
		return uvbounds;
	}
	
	/// <summary>
	/// Marks every cell and removes all landed tiles at full strength along with their armour, then
	/// clears backgrounds and stops the game.
	/// </summary>
	public virtual void EndGame()
	{
		for(int x=0;x<levelWidth;x++)
		{
			for(int y=0;y<levelHeight;y++)
			{
				ProcessMatch(x,y);
			}					
		}
		
		ProcessRemovals(true,true);
		ClearBackgroundCells();
		
		gamePaused = false;
		gameStarted = false;
	}
	
	// Move tx, ty to x, y
	public virtual void forceSwap(int x, int y, int tx, int ty)
	{
		// A move, not a swap: the source becomes empty, and both cells are marked as not landed so
		// Update2 animates the fall.
		gameBoard[x,y] = gameBoard[tx,ty];
		gameBoardId[x,y] = gameBoardId[tx,ty];
		gameBoard[tx,ty] = null;
		gameBoardId[tx,ty] = -1;
		hasLanded[x,y]=false;
		hasLanded[tx,ty]=false;
		if(gameBoard[tx,ty])gameBoardScript[tx,ty] = (BasicTile3D)gameBoard[tx,ty].GetComponent(typeof(BasicTile3D));
		if(gameBoard[x,y])gameBoardScript[x,y] = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
	}
	
	/// <summary>
	/// With validate true, exchanges the two cells' objects and ids. In either case both tiles are
	/// marked at rest in their own cells and the cached scripts are reread. testMove calls it twice
	/// to try a swap and undo it, and Update2 calls it when a swap animation arrives.
	/// </summary>
	public virtual void validateSwap(int x, int y, int tx, int ty, bool validate)
	{
		// Swap x,y with tx,ty
		if(validate == true)
		{
			GameObject t = null;
			int id;
			t = gameBoard[tx,ty];
			gameBoard[tx,ty] = gameBoard[x,y];
			gameBoard[x,y] = t;
			
			id = gameBoardId[tx,ty];
			gameBoardId[tx,ty] = gameBoardId[x,y];
			gameBoardId[x,y] = id;
			
			SwitchingWith[x,y] = new Vector2(x,y);
			SwitchingWith[tx,ty] = new Vector2(tx,ty);
		}
		else
		{
			SwitchingWith[x,y] = new Vector2(x,y);
			SwitchingWith[tx,ty] = new Vector2(tx,ty);
		}
		
		hasLanded[x,y] = true;
		cellMoving[x,y] = false;
		hasLanded[tx,ty] = true;
		cellMoving[tx,ty] = false;
		
		if(gameBoard[tx,ty])gameBoardScript[tx,ty] = (BasicTile3D)gameBoard[tx,ty].GetComponent(typeof(BasicTile3D));
		if(gameBoard[x,y])gameBoardScript[x,y] = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
	}
	
	/// <summary>
	/// Returns the tile under a screen point, or null when the point maps outside the board.
	/// </summary>
	public virtual GameObject findTile(Vector2 pos){
		
		Vector2 gridpos = getGridPosition(pos);
		
		if(!(gridpos.x <= -1 || gridpos.x >= levelWidth || gridpos.y <= -1 || gridpos.y >= levelHeight))
		return gameBoard[(int)gridpos.x,(int)gridpos.y];
		
		return null;
	}
	

	
	/// <summary>
	/// Converts a screen point at depth 10 to world space and measures from the centre of cell (0,
	/// 0). It rounds to the nearest cell by adding 0.5 and truncating. A raw result below 0 becomes
	/// -10, because truncation alone would turn -0.3 into 0 and select a cell beside the board.
	/// </summary>
	public virtual Vector2 getGridPosition(Vector2 pos)
	{
			//locate where in the array we recieved a tile render request (mouse click)
			
			Vector3 spos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y,10));
			//maintain computations in 3d space
			
			Vector2 vector = (Vector2)(spos - getRenderPosition(0, 0));
			
			//compute a 2 dimensional cell position and return it
			int gridx = (int)(vector.x / icon3DWidth + 0.5f);
			int gridy = (int)(vector.y / icon3DHeight + 0.5f);
			if(vector.x/icon3DWidth+0.5f < 0)gridx = -10;
			if(vector.y/icon3DHeight+0.5f < 0)gridy = -10;
			vector.x = gridx;
			vector.y = gridy;
			return vector;
	}
	
	/// <summary>
	/// Centre of cell (x, y) in world space; valid only after calcBoardSizes has set the static
	/// start and cell size.
	/// </summary>
	public static Vector3 getRenderPosition(int x,int y){
		return new Vector3(_boardStart.x + x * icon3DWidth,_boardStart.y + y * icon3DHeight,0);
	}

	public static Vector3 getRenderPosition(Vector2 vector){
		return new Vector3(_boardStart.x + vector.x * icon3DWidth,_boardStart.y + vector.y * icon3DHeight,0);
	}
	
	
	/////////////
	// Coroutines	//
	/////////////
	public virtual IEnumerator InitialiseLevel()
	{
		// Everything up to the first wait runs inside SetLevel: a throw-away match, up to 100
		// random fills, tile creation, borders and counts. After the waits come the goal targets
		// and counters, unpausing and the level hints.
		SidebarScroller.BroadcastMessage("SlideOut");
		gamePaused= true;
		GenerateBackground = true;
		LevelLoading = true;
		Cursor.BroadcastMessage("Awake");
		Cursor.transform.localScale = Cursor.transform.localScale * 1.1f;
		
		//initialise board until there are enough moves available
		bool ok=false;
		bool levelValid = false;
		int leveltry = 0;
		int validMoves = 0;
		
		for(int x1 = 0; x1 < levelWidth; x1++)
			for(int y1 = 0; y1 < levelHeight; y1++)
				startBoardId[x1,y1] = gameBoardId[x1,y1];
		
		
		//force a column to match and clear it straight away
		int lw = levelWidth;
		int lh = levelHeight;
		levelWidth = 21;
		
		levelHeight = 20;
		
		int x = 0;
		int y = 0;
		
		x = 19;
		
		for(y=1;y<4;y++)
		{
			lockedCells[x,y]=false;
			generateTile(x,y,1);
			hasLanded[x,y] = true;
			cellMoving[x,y] = false;
		}
		
		int goalMatches = GoalMatches, goalMatchesType = GoalMatchesType, goalCount = GoalCount;   // the forced match counts toward no goal
		findMatchesQuick();
		ProcessRemovals(true, true);
		GoalMatches = goalMatches; GoalMatchesType = goalMatchesType; GoalCount = goalCount;
		
		for(y=1;y<4;y++)
		{
			
			hasLanded[x,y] = false;
			cellMoving[x,y] = false;
			
			lockedCells[x,y]=true;
		}
		
		levelWidth = lw;
		levelHeight = lh;
		
		// Up to 100 attempts. Each one restores the preset ids and fills every empty cell, then
		// counts cells that have a matching swap to the left or below. An attempt is accepted when
		// validMoves > 11 - leveltry / 10: 12 moves are needed on attempts 1 to 9, 11 on attempts
		// 10 to 19, and so on down to 2 on attempt 100. If all attempts fail, the last fill is
		// used.
		while(!levelValid && leveltry < 100)
		{
			leveltry++;
		
			//reset to start state
			for(int x1 = 0; x1 < levelWidth; x1++)
				for(int y1 = 0; y1 < levelHeight; y1++)
					gameBoardId[x1,y1] = startBoardId[x1,y1];
			
			
			//start with "safe" fill (no matches after this)
			for(int x1 = 0; x1 < levelWidth; x1++)
				for(int y1 = 0; y1 < levelHeight; y1++)
				{
					ok = false;
					if(gameBoardId[x1,y1] == -1)
					while(ok == false)
					{
						BonusChance = -1;
						gameBoardId[x1,y1] = getRandomTileId();
						hasLanded[x1,y1] = true;
						// CheckIfMatchesExist rescans the whole board after each draw and marks
						// the cell it finds; those marks stay until the next ProcessRemovals.
						if(CheckIfMatchesExist() == false)
						{
							ok = true;
						}
					}
				}
		
			
			validMoves = 0;
			// testMove swaps and unswaps grid data and sets movePosition as a side effect; only
			// ids are involved, since the tiles are created after the loop.
			for(int x1 = 0; x1 < levelWidth; x1++)
				for(int y1 = 0; y1 < levelHeight; y1++)
					if(testMove(x1,y1,1) || testMove(x1,y1,0))
						validMoves++;
			
		
			if(validMoves > 11-(leveltry/10))
				levelValid = true;
		
		}
			
		Debug.Log(string.Concat(string.Concat(string.Concat("Level was built on attempt ",leveltry)," - ",validMoves)," moves available.")  );

		//actually create the level
		for(x = 0; x < levelWidth; x++)
			for(y = 0; y < levelHeight; y++)
				generateTile(x, y, gameBoardId[x,y]);
		
		cellsremoved = 0;
		
		levelCounter.BroadcastMessage("OnSetValue",level);
		
		//instantiate borders

		thisLevelTime = 0;
		// First pass over the board plus a one-cell ring. An empty or locked cell next to a cell
		// with a tile gets an edge flag on that side; for example, the cell left of column 0 gets
		// DoRightEdge when (0, y) holds a tile. Flags are stored at x+1, y+1.
		for(x = -1; x < levelWidth+2; x++)
			for(y = -1; y < levelHeight+2; y++)
			{
				bool doup = false;
				bool dodown = false;
				bool doleft = false;
				bool doright = false;
				
				BorderData celldata = null;
				
				if(borderData[x+1,y+1] == null)
					celldata = new BorderData();
				else
					celldata = borderData[x+1,y+1];
				
				if(getCellActive(x,y) == false && getCellActive(x,y-1) == true)dodown = true;
				if(getCellActive(x,y) == false && getCellActive(x,y+1) == true)doup = true;
				if(getCellActive(x,y) == false && getCellActive(x-1,y) == true)doleft = true;
				if(getCellActive(x,y) == false && getCellActive(x+1,y) == true)doright = true;
				
				celldata.DoUpperEdge = doup;
				celldata.DoLowerEdge = dodown;
				celldata.DoLeftEdge = doleft;
				celldata.DoRightEdge = doright;
				
				borderData[x+1,y+1] = celldata;
			}
		
		// Second pass: builds a frame object per cell with one sprite per flagged edge. Inner
		// corners go where a cell has two adjacent edges, and outer corners where edges of
		// neighbouring cells meet diagonally.
		for(x = -1; x < levelWidth+1; x++)
			for(y = -1; y < levelHeight+1; y++)
			{
				int gx = x+1;
				int gy = y+1;
				
				bool doup = borderData[x+1,y+1].DoUpperEdge;
				bool dodown = borderData[x+1,y+1].DoLowerEdge;
				bool doleft = borderData[x+1,y+1].DoLeftEdge;
				bool doright = borderData[x+1,y+1].DoRightEdge;
				
				bool dotl=false,dotr=false,dobl=false,dobr=false;
				
				bool dooutertl=false,dooutertr=false,doouterbl=false,doouterbr=false;
				
				if(gy > 0 && borderData[gx+1,gy].DoLowerEdge == true && borderData[gx,gy-1].DoRightEdge == true)doouterbr = true;
				if(borderData[gx+1,gy].DoUpperEdge == true && borderData[gx,gy+1].DoRightEdge == true)dooutertr = true;
				if(gx > 0 && gy > 0 && borderData[gx-1,gy].DoLowerEdge == true && borderData[gx,gy-1].DoLeftEdge == true)doouterbl = true;
				if(gx > 0 && borderData[gx-1,gy].DoUpperEdge == true && borderData[gx,gy+1].DoLeftEdge == true)dooutertl = true;
				
				
				if(doup && doleft)dotl = true;
				if(doup && doright)dotr = true;
				if(dodown && doleft)dobl = true;
				if(dodown && doright)dobr = true;
				
				
				borderObjects[x+1,y+1,0] = (GameObject)Instantiate(BorderObject,getRenderPosition(x,y), Quaternion.identity);
				borderObjects[x+1,y+1,0].transform.parent = transform;
				BasicTile3DNoAnim tilescript = (BasicTile3DNoAnim)borderObjects[x+1,y+1,0].GetComponent(typeof(BasicTile3DNoAnim));
				
				borderObjects[x+1,y+1,0].transform.localScale = borderObjects[x+1,y+1,0].transform.localScale * (1f + (1f/66f));
				
				// Slot numbers on the BasicTile3DNoAnim; each flagged part gets a sprite in its
				// own slot and frame.
				int FRAME_LEFT=1,FRAME_RIGHT = 2,FRAME_UP= 3,FRAME_DOWN = 4,FRAME_UPPER_LEFT = 5,FRAME_UPPER_RIGHT = 6,FRAME_LOWER_LEFT = 7,
					FRAME_LOWER_RIGHT = 8,FRAME_OUTER_UPPER_LEFT = 9,FRAME_OUTER_UPPER_RIGHT = 10,
					FRAME_OUTER_LOWER_LEFT = 11,FRAME_OUTER_LOWER_RIGHT = 12;
					
					int bordersize = 67; //maintain this number regardless
					
					if(doup)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						// Draw layers: top edges -1, bottom edges 1, side edges unchanged, corners
						// 100.
						s.SetDrawLayer(-1);
						tilescript.SetSprite(FRAME_UP,s);
						tilescript.SetFrame(FRAME_UP,FRAME_UP);
					}
					
					if(dodown)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(1);
						tilescript.SetSprite(FRAME_DOWN,s);
						tilescript.SetFrame(FRAME_DOWN,FRAME_DOWN);
					}
					
					if(doleft)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						tilescript.SetSprite(FRAME_LEFT,s);
						tilescript.SetFrame(FRAME_LEFT,FRAME_LEFT);
					}
					if(doright)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						tilescript.SetSprite(FRAME_RIGHT,s);
						tilescript.SetFrame(FRAME_RIGHT,FRAME_RIGHT);
					}
					if(dotl)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_UPPER_LEFT,s);
						tilescript.SetFrame(FRAME_UPPER_LEFT,FRAME_UPPER_LEFT);
					}
					if(dotr)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_UPPER_RIGHT,s);
						tilescript.SetFrame(FRAME_UPPER_RIGHT,FRAME_UPPER_RIGHT);
					}
					if(dobl)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_LOWER_LEFT,s);
						tilescript.SetFrame(FRAME_LOWER_LEFT,FRAME_LOWER_LEFT);
					}
					if(dobr)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_LOWER_RIGHT,s);
						tilescript.SetFrame(FRAME_LOWER_RIGHT,FRAME_LOWER_RIGHT);
					}
					if(dooutertl)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_OUTER_UPPER_LEFT,s);
						tilescript.SetFrame(FRAME_OUTER_UPPER_LEFT,FRAME_OUTER_UPPER_LEFT);
					}
					if(dooutertr)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_OUTER_UPPER_RIGHT,s);
						tilescript.SetFrame(FRAME_OUTER_UPPER_RIGHT,FRAME_OUTER_UPPER_RIGHT);
					}
					if(doouterbl)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_OUTER_LOWER_LEFT,s);
						tilescript.SetFrame(FRAME_OUTER_LOWER_LEFT,FRAME_OUTER_LOWER_LEFT);
					}
					if(doouterbr)
					{
						Sprite s = spriteLayers[0].AddSprite(borderObjects[x+1,y+1,0], 1, 1, 0, bordersize,bordersize,bordersize,false);
						s.SetDrawLayer(100);
						tilescript.SetSprite(FRAME_OUTER_LOWER_RIGHT,s);
						tilescript.SetFrame(FRAME_OUTER_LOWER_RIGHT,FRAME_OUTER_LOWER_RIGHT);
					}
			}
		GameOver = false;
		
		//start at the bottom left
		cycle = 0;
		// The hint scan starts with no known move.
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
		
		// Extra borders are spawned from the level's B entries, shifted by their offsets in cell
		// units, and end at z = 8 with a fixed 0.0013 scale. The same pass counts armour cells and
		// frozen tiles.
		for(x = 0; x < levelWidth+1; x++)
			for(y = 0; y < levelHeight+1; y++)
			{
				if(ExtraBorderGrid[x,y] > 0)
				{
					
					GameObject go = (GameObject)Instantiate(ExtraBorders[ExtraBorderGrid[x,y]],getRenderPosition(x,y), Quaternion.identity);
					go.transform.parent = SpriteManagerParent.transform;
					borderObjects[x,y,1] = go;
					
					slidepos = go.transform.position;
					slidepos.x = slidepos.x + ExtraBorderOffsets[ExtraBorderGrid[x,y]].x * icon3DWidth;
					go.transform.position = slidepos;
					
					slidepos = go.transform.position;
					slidepos.y = slidepos.y + ExtraBorderOffsets[ExtraBorderGrid[x,y]].y * icon3DHeight;
					go.transform.position = slidepos;
					
					slidepos = go.transform.position;
					slidepos.z = 9.4f;
					go.transform.position = slidepos;
					
					slidepos = go.transform.position;
					slidepos.z = 9.4f;
					go.transform.position = slidepos;
					
					slidepos = go.transform.localScale;
					slidepos.x = 0.0013f;
					go.transform.localScale = slidepos;
					
					slidepos = go.transform.localScale;
					slidepos.y = 0.0013f;
					go.transform.localScale = slidepos;
					
					slidepos = go.transform.position;
					slidepos.z = 8;
					go.transform.position = slidepos;
					
				}
				
				// armourBlockCount counts background cells flagged isIce and iceBlockCount counts
				// frozen tiles. Both are decremented as armour breaks and tiles are freed, and
				// they steer bonus choice and BonusChance.
				if(gameBoardBKG[x,y] != null && ((BasicTile3DNoAnim)gameBoardBKG[x,y].GetComponent(typeof(BasicTile3DNoAnim))).isIce == true)
				{
					armourBlockCount++;
				}
				
				if(cellIsFrozen(x,y) == true)
				{
					iceBlockCount++;
				}
			}
		
		UpdateSpriteLayers();
		mainGame.SendMessage("LoadedLevel",level);
		
		// The waits run in this order: 1.5 s, the sidebar slides in, the fade time, the board
		// slides in, then 1.5 s more before targets appear and play starts.
		yield return new WaitForSeconds(1.5f);
		
		SidebarScroller.BroadcastMessage("SlideIn");
		
		yield return new WaitForSeconds(Globals.FadeOutTime);
		
		SpriteManagerParent.BroadcastMessage("SlideIn");
		
		yield return new WaitForSeconds(1.5f);
		
		UpdateTargets();
		
		BonusChance = 3;
		
		lastMove = Time.time;
		levelcleared = false;
		
		// The Play banner appears after two GameUpdate calls.
		GameInPlayIn = 2;
		removedIce = false;
		removedMagic = false;
		removedLock = false;
		cellsremoved = 0;
		
		checkingy = 0; checkingx = 0; cycle = 0;
		
		timeCounter.BroadcastMessage("OnSetString",string.Empty);
		
		// An armour goal is set to the real number of armour cells: a file asking for 5 on a board
		// with 8 armour cells needs all 8.
		if(GoalArmour > 0)GoalArmour = armourBlockCount;
		
		//Update target counters
		if(ArmourTargetID > -1)TargetText[ArmourTargetID].BroadcastMessage("OnSetValue",GoalArmour);
		if(CollectTargetID > -1)TargetText[CollectTargetID].BroadcastMessage("OnSetValue",GoalCollect);
		if(MatchTargetID > -1)TargetText[MatchTargetID].BroadcastMessage("OnSetValue",GoalMatches);
		
		gameStarted = true;
		gamePaused = false;
		
		UpdateSpriteLayers();
		
		//remove borders
		for(x = 0; x < levelWidth+1; x++)
			for(y = 0; y < levelHeight+1; y++)
			{ 
				// Once play starts, the frame pieces built above are destroyed and leftover lock
				// counts cleared.
				cellLife[x,y] = 0;
				if(borderObjects[x,y,0])Destroy(borderObjects[x,y,0],0);
			}
		
		
		// Level-specific tutorial hints, queued through DisplayHint, so they show only with tips
		// enabled.
		if((level == 1)){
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
		{
			DisplayHint(25);
		}
		if(level == 6)DisplayHint(11);
		if(level == 7)DisplayHint(13);
		if(level == 8)DisplayHint(16);
		if(level == 9)DisplayHint(18);
		if(level == 10)DisplayHint(19);
		if(level == 11)DisplayHint(20);
		if(level == 14)DisplayHint(21);
		if(level == 17)DisplayHint(22);
		if(level == 20)DisplayHint(23);
		if(level == 25)DisplayHint(24);
		
		
		// Waits for unused assets to unload and then forces a garbage collection before play.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		checkingx = 0;
		checkingy = 0;
		cycle = 0;
		
		// The magic meter carries over between levels through the MagicLevel preference.
		MagicCount = PlayerPrefs.GetFloat("MagicLevel",0);
		magicScript.SetValue(MagicCount);
	}
	
	public virtual void UpdateSpriteLayers(){
		for(int i = 0; i < numSpriteLayers; i++){
			if(spriteLayers[i]){
				spriteLayers[i].UpdateTick();
			}
		}
	}
	
	//Hints
	public virtual void OnRequestHint()
	{
		// Needs a still board, a found move and an expired cooldown. movePosition must hold a
		// tile; Update2 resets it when that cell empties.
		if(anymovinglastframe == false && movePosition.x > -1 && hintTime <= 0)
		{
			gameBoard[(int)movePosition.x,(int)movePosition.y].BroadcastMessage("OnReceiveHint");
			hintTime = 1.5f;
			TriggerSFX(HintSound);
		}
	}
	
	/// <summary>
	/// Bounds include x = levelWidth and y = levelHeight. A cell is active only when it holds a
	/// tile object, so empty and locked cells both return false.
	/// </summary>
	public virtual bool getCellActive(int x, int y)
	{
		if(x < 0 || y < 0 || x > levelWidth || y > levelHeight)
			return false;
		return gameBoard[x,y] != null;
	}
	
	/// <summary>
	/// Returns -1 for out-of-range, locked or frozenCells cells, else the stored id;
	/// CheckIfMatchesExist uses it for the centre cell.
	/// </summary>
	public virtual int getCellID(int x, int y)
	{
		return (x < 0 || y < 0 || x > levelWidth || y > levelHeight ) ? -1 : (lockedCells[x,y]) ? -1 : frozenCells[x,y] ? -1 : gameBoardId[x,y]; 
	}
	
	/// <summary>
	/// Out of range or locked gives false, and loading gives true. Otherwise it is false during a
	/// swap animation, true for an empty cell, and false for a frozen tile.
	/// </summary>
	public virtual bool _cellIsClickable(int x, int y)
	{
		return (x < 0 || y < 0 || x > levelWidth || y > levelHeight ) ? false :
			   (lockedCells[x,y]) ? false : !LevelLoading ? SwitchingWith[x,y].x != x || SwitchingWith[x,y].y != y ? false : (gameBoard[x,y] == null) ? true : (((BasicTile3D)(gameBoard[x,y].GetComponent(typeof(BasicTile3D)))).GetLife() > 0) ? false : true : true;
	}
	
	/// <summary>
	/// Like _cellIsClickable without the swap test; frozen tiles count as checkable while loading.
	/// </summary>
	public virtual bool cellIsCheckable(int x, int y)
	{
		return (x < 0 || y < 0 || x > levelWidth || y > levelHeight ) ? false :
		   (lockedCells[x,y]) ? false : (gameBoard[x,y] == null) ? true : (!LevelLoading && ((BasicTile3D)(gameBoard[x,y].GetComponent(typeof(BasicTile3D)))).GetLife() > 0) ? false : true;
	}
	
	/// <summary>
	/// The test used for input and the hint scan. A cell passes when it is in range, not locked,
	/// and either empty or holding a landed, unmoving tile that is not frozen; frozen tiles pass
	/// while loading. Empty playable cells return true.
	/// </summary>
	public virtual bool cellIsClickable(int x, int y)
	{
		return (x < 0 || y < 0 || x > levelWidth || y > levelHeight) ? false :
			   (lockedCells[x,y]) ? false : (gameBoard[x,y] == null) ? true : (hasLanded[x,y]==false) ? false : (cellMoving[x,y] == true) ? false : (!LevelLoading && gameBoardScript[x,y].GetLife() > 0) ? false : true;
	}

	/// <summary>
	/// True only for a tile with life above 0; empty, locked and out-of-range cells are not frozen.
	/// </summary>
	public virtual bool cellIsFrozen(int x, int y)
	{
		return (x < 0 || y < 0 || x > levelWidth || y > levelHeight) ? false :
			   (gameBoard[x,y] == null) ? false : ((gameBoardScript[x,y].GetLife() <= 0)) ? false : true;
	}

	// Generate a random valid bonus
	public virtual int getRandomBonusId()
	{
		// Up to 300 draws from the level's bonus list, stopping at one CanBonusBeUsed accepts.
		// Within the same draw a hammer can replace it from level 11, when 1 or 2 tiles are frozen
		// and armour cells are at most frozen tiles + 1. A snowball can replace it from level 14,
		// with 1 to 3 armour cells and fewer frozen tiles; applied last, it wins over a hammer.
		// Each replacement passes when Random.Range(0, useTiles + 3) exceeds useTiles, 2 in 7 for
		// useTiles 4.
		bool found = false;
		int c = 0; int bonusId = 0;
		while(!found && c < 300)
		{
			bonusId = UnityEngine.Random.Range(0, useTiles);
			if(CanBonusBeUsed(BonusesInUse[bonusId]) == true)
				found = true;
			c++;
			
			bonusId = BonusesInUse[bonusId];
			
			bool AllowHammers = false;
			bool AllowSnowballs = false;
			
			if(level > 10)AllowHammers = true;
			if(level > 13)AllowSnowballs = true;
			
			Debug.Log(string.Concat(string.Concat("Frozen:",iceBlockCount),", Armour cells:"+armourBlockCount));
			
			//Hammers
			if(AllowHammers)
			if(iceBlockCount == 1 || iceBlockCount == 2)
				if(armourBlockCount <= iceBlockCount+1)
					if(Random.Range(0,useTiles+3)>useTiles)
						bonusId = BONUS_HAMMER;
			
			//Snow cubes
			if(AllowSnowballs && armourBlockCount > 0 && armourBlockCount < 4)
				if(iceBlockCount < armourBlockCount)
					if(Random.Range(0,useTiles+3)>useTiles)
						bonusId = BONUS_SNOWBALL;
		}
		
		if(bonusId == BONUS_HAMMER){
			Debug.Log("We're spitting out a hammer- Warning!");
			Debug.Log(string.Concat(string.Concat("Frozen:",iceBlockCount),", Armour cells:"+armourBlockCount));
		}
		
		return bonusId;
	}
	
	// Generate a random tile 
	public virtual int getRandomTileId()
	{
		// A uniform draw over the first useGems entries of TilesInUse; Random.Range with ints
		// excludes the upper bound.
		int rnd = 0;
		rnd = Random.Range(0, useGems);
		return (!(rnd > useGems)) ? TilesInUse[rnd] : 0;
	}
	
	/// <summary>
	/// Rolls 0 to 999, passing at 1000 - BonusChance * 10 or above, so BonusChance 3 passes on 970
	/// to 999. After a success the next 26 calls return false. The running share generated / checks
	/// is capped at 1.2 * BonusChance percent: with BonusChance 3 and 100 checks, a fourth success
	/// makes 4% &gt; 3.6% and is taken back. BonusChance -1 during the fill makes every roll fail.
	/// </summary>
	public virtual bool ProduceBonus()
	{
		float rnd = Random.Range(0,848599394) % 1000;
		
		checks++;
		
		//don't give bonuses straight after one another
		if(bonuswasgiven > 0)
		{
			bonuswasgiven--;
			return false;
		}
		
		if(rnd < 1000-(BonusChance*10) || LevelLoading)
			return false;
		
		generated++;
		float generatedPercent = (float)generated / (float)checks * 100;
		if(generatedPercent > BonusChance*1.2f)
		{
			generated--;
			return false;
		}
		
		bonuswasgiven=26;
		return true;
	}
	
	/// <summary>
	/// Egg version of ProduceBonus, sharing its counters and cooldown. It sets BonusChance to 30
	/// while at most one egg is on the board and to 2 otherwise. With more than 3 eggs or no
	/// collect goal it refuses and sets a one-call cooldown. The share is capped at BonusChance
	/// percent. ProcessRemovals calls it for each removed tile and ignores the result, which still
	/// advances checks and the cooldown.
	/// </summary>
	public virtual bool ProduceEgg()
	{
		BonusChance = 2;
		if(EGG_COUNT <= 1)BonusChance = 30;
		
		if(EGG_COUNT > 3){
			bonuswasgiven = 1; return false;
		}
		
		if(GoalCollect == 0){
			bonuswasgiven = 1; return false;
		}

		float rnd = Random.Range(0,848599394) % 1000;
		
		checks++;
		
		//don't give eggs straight after one another
		if(bonuswasgiven > 0)
		{
			bonuswasgiven--;
			return false;
		}
		
		if(rnd < 1000-(BonusChance*10) || LevelLoading)
			return false;
		
		generated++;
		float generatedPercent = (float)generated / (float)checks * 100;
		if(generatedPercent > BonusChance*1)
		{
			generated--;
			return false;
		}
		
		bonuswasgiven=1;
		return true;
	}
	
	
	// Clear a cell
	public virtual void RemoveCell(int x, int y)
	{
		
		// Clears the cell's data and sends OnMatched to the object, without calling Destroy.
		// Removing a frozen tile sets removedLock for the unlock sound.
		BasicTile3D tempScript = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
		if(tempScript.life > 0)removedLock = true;
		
		gameBoard[x,y].BroadcastMessage("OnMatched");
		
		gameBoardId[x,y] = -1;
		
		hasLanded[x,y] = true;
		
		cellMoving[x,y] = true;
		gameBoard[x,y] = null;
	}
	
	// Replace a cell with a new tile
	public virtual void ReplaceCell(Vector2 pos, int id)
	{
		
		// Sends OnMatched to the old tile, creates a new one with the given id, and snaps it to
		// its own row, since generateTile places runtime tiles one cell higher.
		BasicTile3D tempScript = (BasicTile3D)gameBoard[(int)pos.x,(int)pos.y].GetComponent(typeof(BasicTile3D));
		if(tempScript.life > 0)removedLock = true;
		
		gameBoard[(int)pos.x,(int)pos.y].BroadcastMessage("OnMatched");
		
		checkedCells[(int)pos.x, (int)pos.y] = false;
		gameBoardId[(int)pos.x,(int)pos.y] = id;
		generateTile((int)pos.x,(int)pos.y,id);
		Vector3 cellPos = gameBoard[(int)pos.x,(int)pos.y].transform.position;
		cellPos.y = getRenderPosition((int)pos.x,(int)pos.y).y;
		gameBoard[(int)pos.x,(int)pos.y].transform.position = cellPos;
	}
	
	/// <summary>
	/// Shorthand for a normal tile, spawned above its cell during play.
	/// </summary>
	public virtual void generateTile(int x, int y, int itemID)
	{
		generateTile(x, y, itemID, false);
	}
	
	//Generate a single tile in game space and a matching tile in world space
	public virtual void generateTile(int x, int y, int itemID, bool forceBonus)
	{
		// Locked cells get id -1 and nothing else. A tile spawns in its own cell while loading or
		// for a forced bonus, and otherwise one cell above so it falls in. Id -1 picks a random
		// gem, or a random bonus when forceBonus is set. The tile takes its life from cellLife and
		// gets a frozen overlay when that life is above 0. A background cell is built only while
		// GenerateBackground is set.
		gameBoardId[x,y]=-1;
		
		if(lockedCells[x,y] == false)
		{
			
			GenerateBonus[x,y] = false;
			float posx = boardStart.x+iconWidth * x;
			float posy = boardStart.y+iconHeight * y;
			posy = posy + 1.2f;
			
			posx = getRenderPosition(x,y).x;
			
			if(LevelLoading == true || forceBonus == true)
				posy = getRenderPosition(x,y).y;
			else
				posy = getRenderPosition(x,y+1).y;
			
			gameBoard[x,y] = (GameObject)Instantiate(tile, new Vector3(posx, posy, 10), Quaternion.identity);
			gameBoard[x,y].transform.parent = gameObject.transform;
			
			if(itemID == -1)
			{
				if(forceBonus == false)
					itemID = getRandomTileId();
				
				if(forceBonus == true)
					itemID = getRandomBonusId();
			}
			
			//set the proper sprite, that is a subrect of our texture
			gameBoardId[x, y] = itemID;
			
			// Eggs are counted as they are created.
			if(gameBoardId[x,y] == COLLECT_GEM)
				EGG_COUNT++;
			
			
			SwitchingWith[x,y] = new Vector2(x, y);
			
			originalPosition[x,y] = new Vector2(posx, posy);
			targetPosition[x,y] = new Vector2(posx, posy);
			
			cellGravity[x,y] = 0;
			
			BasicTile3D tempScript = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
			gameBoardScript[x,y] = tempScript;
			
			Sprite tempSprite = null;
			Sprite tempFirstSprite = null;
			
			Sprite tempSprite1 = null;
			
			float texturesize = 1;
			
			// Gem sprites are cut with a 24-unit inset; bonuses use the full cell, and BorderWidth
			// is left at 0 afterwards.
			BorderWidth = 24;
			float saveborderWidth = BorderWidth;
			
			int layer = iconLayer;
			
			
			//mark it with life so we don't fall through
			tempScript.life = cellLife[x,y];
			tempScript.id = itemID;
			
			// Unfrozen bonuses draw on BonusLayer; frozen ones stay on the icon layer.
			if(itemID >= FIRST_BONUS)
			{
				if(tempScript.life == 0)
					layer = BonusLayer;
				
				texturesize = 1;
				BorderWidth = 0;
			}
			
			Rect uvbound = getItemUVs(itemID);
			tempSprite = spriteLayers[layer].AddSprite(gameBoard[x,y], texturesize, texturesize, (int)uvbound.x, (int)uvbound.y, (int)uvbound.width, (int)uvbound.height, false);
			
			int layer1 = layer;
			tempScript.SetSprite(layer1, tempSprite);
			
			if(itemID >= FIRST_BONUS)
			if(tempScript.life == 0)
				gameBoard[x,y].BroadcastMessage("SetAnimationMode",2);
			
			BorderWidth = 0;
			
			uvbound = getItemUVs(itemID);
			
			if(GenerateBackground == true)
			{
				
				gameBoardBKG[x,y] = (GameObject)Instantiate(tileBackground, getRenderPosition(x,y), Quaternion.identity);
				
				Vector3 bkgPos = gameBoardBKG[x,y].transform.position;
				bkgPos.z = 0;
				gameBoardBKG[x,y].transform.position = bkgPos;
				gameBoardBKG[x,y].transform.parent = gameObject.transform;
				
				BasicTile3DNoAnim tileScriptBKG = (BasicTile3DNoAnim)gameBoardBKG[x,y].GetComponent(typeof(BasicTile3DNoAnim));
				
				GameObject go = gameBoardBKG[x,y].gameObject;
				
				// Picks the armour sprite starting iced * Texturewidth pixels across and sets its
				// life to iced - 1; any level above 0 marks it isIce. With iced 2, the sprite
				// starts 128 pixels across and the armour has life 1.
				tempSprite1 = ((SpriteManager)spriteLayers[iceLayer]).AddSprite(go, 1, 1, iced[x,y]*Texturewidth, Texturewidth, Texturewidth, Texturewidth, false);
				tileScriptBKG.SetSprite(iceLayer,tempSprite1);
				tileScriptBKG.life = iced[x,y]-1;
				if(iced[x,y] > 0)tileScriptBKG.isIce = true;
			}
			
			if(itemID >= FIRST_BONUS)
			if(tempScript.life == 0)
			{
				// Takes its scale from the cell's background, so that background must already
				// exist.
				GameObject go2 = (GameObject)Instantiate(RedBorder,getRenderPosition(x,y), Quaternion.identity);
				go2.transform.localScale = gameBoardBKG[x,y].transform.localScale;
				((BasicTile3DFixedScale)go2.GetComponent(typeof(BasicTile3DFixedScale))).Attach(gameBoard[x,y]);
				
				slidepos = go2.transform.position;
				slidepos.z = 4.2f;
				go2.transform.position = slidepos;
				
				go2.transform.parent = SpriteManagerParent.transform;
			}
			
			bool PartyUp=false;
			
			float partyChance=8;
			
			if(LevelLoading)partyChance = 10;
			
			if(x==5 && y==6 && level==3 && LevelLoading==true)PartyUp=true;
			
			// Random.Range(0, 100) gives 0 to 99, so a glow appears on 9 gems in 100 during play
			// and 11 in 100 while loading, and only past level 2. Cell (5, 6) is forced to glow
			// while level 3 loads. Glowing tiles are magical and raise removedMagic when
			// destroyed.
			if((UnityEngine.Random.Range(0,100) <= partyChance && itemID < FIRST_BONUS && level > 2) || PartyUp==true)
			{
				
				GameObject go = (GameObject)Instantiate(GlowParticle,new Vector3(0,0,0),Quaternion.identity);
				go.transform.parent = gameBoard[x,y].transform;
				((GlowRotate)go.GetComponent(typeof(GlowRotate))).Attach(gameBoard[x,y]);
				go.transform.localPosition = new Vector3(0,0,-0.2f);
				
				
				slidepos = go.transform.position;
				slidepos.z = 8;
				go.transform.position = slidepos;
				
				go.transform.localScale = new Vector3(2.3f,2.3f,0);
				
				tempScript.magical = true;
				
				go.transform.parent = SpriteManagerParent.transform;
			}
			
			if(tempScript.life > 0)
			{
				GameObject go = gameBoard[x,y];
				
				uvbound = getItemUVs(ICEBLOCK);
				// Frozen overlay: the ICEBLOCK atlas cell on the layer above icons, scaled 15/11.
				// cellLife is consumed, so a later tile here starts unfrozen.
				tempSprite = ((SpriteManager)spriteLayers[iconLayer+1]).AddSprite(go, 15f/11f, 15f/11f,(int)uvbound.x,(int)uvbound.y,(int)uvbound.width,(int)uvbound.height,false);
				tempScript.SetSprite(iconLayer+1,tempSprite);
				tempSprite.SetDrawLayer(30);
				tempSprite.zOrder.z = -0.3f;
				
				cellLife[x,y] = 0;
				
			}
			
			Vector3 tilePos = gameBoard[x,y].transform.position;
			tilePos.z = 0;
			gameBoard[x,y].transform.position = tilePos;
			
			// The tile ends at z = 0 and armour data is consumed. It starts not landed and moving,
			// so Update2 drops it into place.
			iced[x,y] = 0;
			hasLanded[x,y] = false;
			cellMoving[x,y] = true;
			
			gameBoardScript[x,y].Awake();
		}
	}
	
	/// <summary>
	/// Both cells must lie on the board. Pointing each cell's SwitchingWith at the other starts the
	/// swap animation in Update2, which keeps the swap only if it makes a match. Both cells get a
	/// GenerateBonus flag, so a run of 4 or more through a swapped cell spawns its bonus there.
	/// </summary>
	public virtual void requestSwap(Vector2 startPos,Vector2 swapPos)
	{
		// Perform a swap where possible
		if(startPos.x > -1 && startPos.x < levelWidth && startPos.y > -1 && startPos.y < levelHeight &&
		   swapPos.x > -1 && swapPos.x < levelWidth && swapPos.y > -1 && swapPos.y < levelHeight)
		{
			
			if(startPos.x == HintManager.HintCell.x && startPos.y == HintManager.HintCell.y)
				HintManager.DestroyHint();
			
			if(swapPos.x == HintManager.HintCell.x && swapPos.y == HintManager.HintCell.y)
				HintManager.DestroyHint();
			
			
			SwitchingWith[(int)startPos.x,(int)startPos.y] = swapPos;
			SwitchingWith[(int)swapPos.x,(int)swapPos.y] = startPos;
			
			GenerateBonus[(int)swapPos.x,(int)swapPos.y] = true;
			GenerateBonus[(int)startPos.x,(int)startPos.y] = true;
			
			cellMoving[(int)startPos.x,(int)startPos.y] = true;
			cellMoving[(int)swapPos.x,(int)swapPos.y] = true;
			
			TriggerSFX(SwapSound);
		}
	}
	
	
	//***************************************************************************
	//***** THE MAIN GAMEPLAY UPDATE CODE RIGHT HERE ****************************
	//***************************************************************************
	public virtual void GameUpdate() {
		
		// One frame of play, doing nothing while loading or before gameStarted. TimeUp is reset on
		// every call, so in timed mode OnTimeUp is started on each call once less than 0.01
		// remains; OnTimeUp does nothing once the first start has set levelcleared.
		TimeUp = false;
		
		//check for a win
		if(LevelLoading == false && gameStarted == true)
		{
			if(MainGame.TimedMode == true)
			if(TimeUp == false && timerObject.GetTimeLeft() < 0.01f)
			{
				TimeUp = true;
				StartCoroutine_Auto(OnTimeUp());
			}
			
			// Holding Space runs the game at quarter speed.
			if(Input.GetKey(KeyCode.Space))
			Time.timeScale = 0.25f;
			else
			Time.timeScale = 1;
			
			if(gamePaused == true)
			spriteLayers[iconLayer].UpdateTick();
			
			if(gameStarted == true && gamePaused == false)
			{
				
				// Frames longer than 0.3 s add no game time, so stalls do not count toward hints.
				if(Time.deltaTime < 0.3f)
				if(levelcleared == false){
					GameTime += Time.deltaTime;
					thisLevelTime += Time.deltaTime;
				}
				
				GameInPlayIn--;
				if(GameInPlayIn==0)
				{
					GameObject go = (GameObject)Instantiate(PlayObject,new Vector3(0.5f,0.5f,2),Quaternion.identity);
					TriggerSFX(StartSound);
				}
				
				//update clock
				if(cleared == false && MainGame.TimedMode == true)
				{
					string TimeString = Timer.TimeString(timerObject.GetTimeLeft()+0.9f);
					timeCounter.BroadcastMessage("OnSetString",TimeString);
					// In the last 10 seconds, a beep plays once per change of the displayed time.
					if(timerObject.GetTimeLeft() <= 10 && LastTimeString != TimeString)
						TriggerSFX(Beep);
					LastTimeString = TimeString;
				}
				else
				{
					timeCounter.BroadcastMessage("OnSetString", string.Empty);
				}
				
				// Input is read only while goals remain and the GUI leaves focus free. Update2 is
				// then started when none is running; StartCoroutine runs it synchronously until
				// its first wait, so most runs finish within this call.
				if(cleared == false && GUIChecks.FocusFree == true)
					CheckTouches();
				
				//update the board
				if(levelcleared == false && inUpdate == false)
					StartCoroutine_Auto(Update2());
				
				//check for level load trigger
				if(resetIn > 0)
				{
					// The reload after a loss happens here once resetIn runs out.
					resetIn -= Time.deltaTime;
					
					if(resetIn <= 0 && levelcleared == true)
						SetLevel(level);
				}
				
				spriteLayers[iconLayer].UpdateTick();
				
				//update bonus layer
				spriteLayers[BonusLayer].UpdateTick();
				
				// Update the back glowing sprites
				glowcount = (glowcount+1) % 2;
				// On every second call, the glow layer is refreshed and the border tint is set: it
				// cycles through colours while magic is full and is red otherwise.
				if(glowcount == 0)
				{
					spriteLayers[iconLayer-1].UpdateTick();
					
					float r;
					float g;
					float b;
					
					if(MagicCount > 0.99999f)
					{
						r = Mathf.Sin(GameTime * 3) / 2 + 0.75f;
						g = Mathf.Sin(GameTime * 5) / 2 + 0.75f;
						b = Mathf.Cos(GameTime * 7) / 2 + 0.75f;
					}
					else
					{
						r = 1;
						g = 0;
						b = 0;
					}
					
					BorderMaterial.SetColor("_TintColor",new Color(r,g,b,0.5f));
				}
			}
		}
	}
	
	//*************************************************
	//**** CHECK ALL TOUCHES **************************
	//*************************************************
	public virtual void CheckTouches()
	{
		// Handles a press, a drag and the cursor. A press on a neighbour of the selection requests
		// a swap, a press elsewhere selects, and a second press on the selected tile deselects. A
		// press on a bonus, or while holding one, goes to ProcessBonuses or ActionBonus instead of
		// swapping. While the button is held, a drag requests a swap toward the neighbour in the
		// dominant direction.
		Vector2 posun;
		
		if(Input.GetMouseButtonDown(0) == true)
		{
			Vector2 posdown = getGridPosition(Input.mousePosition);
			Vector2 dif = posdown - SelectedTile;
			
			if(getCellActive((int)posdown.x,(int)posdown.y)){
				// Zeroing dif stops a bonus press from being read as a swap.
				if(holdingBonus >= FIRST_BONUS || gameBoardId[(int)posdown.x,(int)posdown.y] >= FIRST_BONUS)
					dif.Set(0,0);
				
				//speed mode
				if(Input.GetKey(KeyCode.LeftAlt))
				{
					// With LeftAlt held, the pressed tile is marked and removed without a match.
					ProcessMatch((int)posdown.x,(int)posdown.y);
					ProcessRemovals(false,true);
				}
			}
			
			posun = posdown;
			// dif has length 1 only for a direct neighbour; a diagonal neighbour gives about 1.41.
			if((dif.magnitude == 1) && SelectedTile.x > -1)
			{
				//should be frozen
				if(cellIsClickable((int)SelectedTile.x, (int)SelectedTile.y) && cellIsFrozen((int)posdown.x, (int)posdown.y))
					TriggerSFX(FrozenClickSound);
				
				if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsClickable((int)posdown.x,(int)posdown.y))
				{
					requestSwap(SelectedTile,posdown);
					
					//blank this off so we don't trip a second event
					SelectedTile.x = -1000;
				}
			else SelectedTile = getGridPosition(Input.mousePosition);
			}
			else SelectedTile = getGridPosition(Input.mousePosition);
			
			
			// An unclickable press cancels the selection, playing the frozen sound when a frozen
			// tile was pressed and no bonus is held.
			if(!cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y))
			{
				//don't mind pressing a holding cell
				if(getCellActive((int)SelectedTile.x,(int)SelectedTile.y) == true &&
				   cellIsFrozen((int)SelectedTile.x,(int)SelectedTile.y) == true &&
				   holdingBonus == 0)
					TriggerSFX(FrozenClickSound);
				
				SelectedTile.x = -1;
			}
			
			// Pressing the selected tile again deselects it, and pressing an empty cell leaves no
			// selection.
			if(SelectedTile.x > -1)
				if(SelectedTile != LastSelectedTile){
					if(gameBoard[(int)SelectedTile.x,(int)SelectedTile.y] == null)
						SelectedTile.x = -1000;
					else
						TriggerSFX(ClickSound);
					}
				else{
					TriggerSFX(UnClickSound);
					SelectedTile.x = -1;
				}

			//Let's process bonuses!
			if(posun != LastClickedTile || holdingBonus < FIRST_BONUS)
			{
				//a bonus is held, let's fire it here
				if(holdingBonus >= FIRST_BONUS){
					// A held bonus fires at the pressed cell unless that is the cell last clicked.
					// Without a held bonus, the press goes to ProcessBonuses, which may pick one
					// up.
					ActionBonus((int)posun.x,(int)posun.y,holdingBonus);
					holdingBonus=0;
					holdingBonusCell.x = -1;
					dif.Set(0,0);
					SelectedTile.x = -1000;
					return;
				}else{
					//save the tile in case it's a bonus later
					ProcessBonuses(posun);
					LastClickedTile = posun;
				}
			}
		
		}
		
		
		//clear bonus holder if we're not holding a bonus
		if(SelectedTile.x < 0)
		{
			holdingBonus = 0;
			holdingBonusCell.x=-1;
		}
		
		if(Input.GetMouseButton(0) == true)
		{
			
			// Drag: the offset keeps only its larger axis and is cut to one cell. With (3, 4)
			// selected and the pointer at (6, 5), the offset (3, 1) becomes (1, 0) and requests a
			// swap with (4, 4).
			Vector2 posdown = getGridPosition(Input.mousePosition);
			Vector2 dif = posdown - SelectedTile;
			if(Mathf.Abs(dif.x) > Mathf.Abs(dif.y)) dif.y=0;
			if(Mathf.Abs(dif.y) > Mathf.Abs(dif.x)) dif.x=0;
			
			if(dif.magnitude > 1)dif.Normalize();
			posdown = SelectedTile + dif;
			
			if((dif.magnitude == 1) && SelectedTile.x > -1)
			{
					if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsFrozen((int)posdown.x,(int)posdown.y) == true)
					{
						TriggerSFX(FrozenClickSound);
						
						SelectedTile.x = -1;
					}
					if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && cellIsClickable((int)posdown.x,(int)posdown.y))
					{
						requestSwap(SelectedTile,posdown);
						
						//blank this off so we don't trip a second event
						SelectedTile.x = -1;
					}
			}
		}
		
		// Any removal this frame drops the selection.
		if(cellsremoved > 0)SelectedTile.x = -1000;
		
		hintTime -= Time.deltaTime;
		
		//hide the cursor
		if(cellIsClickable((int)SelectedTile.x, (int)SelectedTile.y))
			Cursor.transform.position = getRenderPosition(SelectedTile);
		else
		{
			Vector3 hiddenPos = Cursor.transform.position;
			hiddenPos.x = -10000;
			Cursor.transform.position = hiddenPos;
		}
		
		if(debugHintButton){
			if(movePosition.x > -1)
				Cursor.transform.position = getRenderPosition(movePosition);
			else
				Cursor.transform.position = getRenderPosition(checkingx,checkingy);
		}
		
		Vector3 cursorPos = Cursor.transform.position;
		cursorPos.z = 7.1f;
		Cursor.transform.position = cursorPos;
		
		// Ids above FIRST_BONUS scale to 2 and others to 1.4; BONUS_BOMB, equal to FIRST_BONUS,
		// gets 1.4.
		if(cellIsClickable((int)SelectedTile.x,(int)SelectedTile.y) && gameBoardScript[(int)SelectedTile.x,(int)SelectedTile.y])
			if(gameBoardId[(int)SelectedTile.x,(int)SelectedTile.y]>FIRST_BONUS)
				gameBoardScript[(int)SelectedTile.x,(int)SelectedTile.y].SetSelected(2);
			else
				gameBoardScript[(int)SelectedTile.x,(int)SelectedTile.y].SetSelected(1.4f);
		
		// Kept for the deselect test on the next press.
		LastSelectedTile = SelectedTile;
	}
	
	public virtual bool validCell(int x, int y)
	{
		// Board bounds with the upper edges excluded; the cellIs tests above also accept x =
		// levelWidth and y = levelHeight.
		return (x > -1 && y > -1 && x < levelWidth && y < levelHeight) ? true : false;
	}
	
	public virtual bool validCell(Vector2 v)
	{
		return (v.x > -1 && v.y > -1 && v.x < levelWidth && v.y < levelHeight) ? true : false;
	}
	
	public virtual void processEmptyCell(int x, int y)
	{
		// Project down a new cell
		if(y < levelHeight - 1)
		{
			// Moves the tile above down into (x, y), or creates a new tile when (x, y) is the top
			// row.
			if(gameBoard[x,y+1] != null)
			forceSwap(x,y,x,y+1);
		}
		else generateTile(x,levelHeight-1,-1);
	}
	
	public virtual void RemoveEgg(int x, int y)
	{
		
		//let's instantiate a different holder
		RemoveCell(x,y);
		// The egg's data is cleared and a separate egg animation plays, as collected when a
		// collect goal is active and as matched otherwise.
		GameObject eggAnim = (GameObject)Instantiate(Egg,getRenderPosition(x,y), Quaternion.identity);
		if(GoalCollect < 1)eggAnim.SendMessage("OnMatched");
		else eggAnim.SendMessage("OnCollected");
		
		
		gameBoard[x,y] = null;
		gameBoardId[x,y] = -1;
		EGG_COUNT--;
		
		// When this egg completes the goal, the goal closes and every other egg on the board is
		// removed the same way; those nested calls find GoalCollect at 0 and keep it there.
		if(GoalCollect == 1)
		{
			GoalCount--;
			GoalCollect = 0;
			
			for(int gtx = 0; gtx < levelWidth; gtx++)
				for(int gty = 0; gty < levelHeight; gty++)
				{
					if(gameBoardId[gtx,gty] == COLLECT_GEM)
						RemoveEgg(gtx,gty);
				}
		}
		
		else
		{
			GoalCollect--;
			
			if(GoalCollect < 0)
				GoalCollect = 0;
		}
		
		TriggerSFX(CollectedSound);
		
		//hints
		if(level==7 && GoalCollect == 1)
			DisplayHint(15);
		
		TargetText[CollectTargetID].BroadcastMessage("OnSetValue",GoalCollect);
	}
	
	/// <summary>
	/// One board step. It advances the hint scan, moves falling and swapping tiles, spawns new
	/// tiles and settles swaps. It also banks score, updates goals and hints, and detects the win
	/// and no-moves endings, waiting in place through their sequences.
	/// </summary>
	public virtual IEnumerator Update2(){
		
		LastGoalCount = GoalCount;
		
		inUpdate = true;
		
		int moving = 0;
		// dt counts 60 Hz frames, so damping scales with frame time: at 30 fps dt is 2 and damp is
		// 0.56, capped at 0.99.
		float dt = Time.deltaTime*60;
		
		//speed
		float damp = 0.28f*dt;
		
		if(damp > 0.99f)damp = 0.99f;
		
		bool ok=false;
		int x=0;
		int y=0;
		
		// The magic-full banner appears on the run after the meter first reaches 1.
		if(MagicCount>=1 && oldMagicCount<1)
			EmitDoubleBonus=2;
		
		if(EmitDoubleBonus>0)
		{
			EmitDoubleBonus--;
			if(EmitDoubleBonus==0)
			{
				GameObject go = (GameObject)Instantiate(DoubleBonusObject,new Vector3(0.5f,0.65f,2),Quaternion.identity);
				TriggerSFX(MagicFull,false);
			}
		}
		
		anymoving = false;
		swapping = false;
		playLandSound = false;
		
		cleared = false;
		
		// The level is won only if cleared is still true after the goal checks further down.
		if(armourBlockCount == 0 || GoalArmour == 0) cleared = true;
		
		if(dt > 18)dt = 18;
		
		if(NoMovesForced){
			movePosition.x = -1;
		}
		
		// Runs only when no move is known, the hint cooldown is over and the previous run was
		// still. Each run takes six steps. A clickable cell is tested left and then down, while
		// any other cell is passed in one step. A full pass covers x from 0 to levelWidth and y
		// from 0 to levelHeight.
		if(movePosition.x == -1 && hintTime <= 0 && anymovinglastframe == false)
		{
			int speedcyc=0;
			while(speedcyc<6)
			{
				if(cellIsClickable(checkingx, checkingy) == false)
					cycle = 0;
				else
				{
					movesavail = testMove(checkingx, checkingy, (cycle)%2);
					cycle++;
					if(movesavail)
						movesFound++;
				}
				
				if((cycle) % 2 == 0)
				{
					checkingx++;
					if(checkingx > levelWidth)
					{
						checkingy++;
						checkingx = 0;
						if(checkingy > levelHeight)
						{
							if(NoMovesForced)movesFound=0;
							
							// End of a pass with no move found. An unfrozen bonus on the board
							// counts as a move and becomes the hint; otherwise the game is lost.
							// When moves were found, the count is reset for the next pass.
							if(movesFound == 0 && GameOver == false)
							{
								//check for bonuses that can still be used
								bool bonusesExist=false;
								for(int checkx=0;checkx < levelWidth;checkx++)
									for(int checky=0;checky < levelHeight;checky++)
										if(gameBoardId[checkx,checky] >= FIRST_BONUS && !cellIsFrozen(checkx,checky))
										{
											//we found a bonus, and it's not frozen
											movesFound=1;
											bonusesExist=true;
											movePosition = new Vector2(checkx,checky);
										}
								
								if(NoMovesForced)
									bonusesExist=false;
							
								//no more moves, end the level
								if(bonusesExist == false)
								{
									// The no-moves ending follows the same sequence as OnTimeUp,
									// and this run keeps inUpdate set through its waits.
									GameOver = true;
									NoMovesForced=false;
									TriggerSFX(NoMoreMovesSound);
									
									levelcleared = true;
									
									yield return new WaitForSeconds(0.59f);
									
									clearLevel(true);
									
									spriteLayers[iconLayer].UpdateTick();
									spriteLayers[iconLayer+1].UpdateTick();
									spriteLayers[iconLayer+2].UpdateTick();
									
									SelectedTile.x = -100;
									
									Vector3 cursorPos = Cursor.transform.position;
									cursorPos.x = -1000;
									Cursor.transform.position = cursorPos;
									
									GameObject NoMoreMovesMessage = null;
									
									//lose or timeout
									if(TimeUp == true)
										NoMoreMovesMessage = (GameObject)Instantiate(TimeUpPrefab,Camera.main.transform.position, Quaternion.identity);
									else
										NoMoreMovesMessage = (GameObject)Instantiate(NoMoreMoves,Camera.main.transform.position, Quaternion.identity);
									
									Vector3 messagePos = NoMoreMovesMessage.transform.position;
									messagePos.z = 1;
									NoMoreMovesMessage.transform.position = messagePos;
									
									yield return new WaitForSeconds(2);
									ClearTargets();
									
									SidebarScroller.BroadcastMessage("SlideOut");
									
									MainGame.FadeOut();
									
									yield return new WaitForSeconds(Globals.FadeOutTime);
									
									Destroy(NoMoreMovesMessage);
									// GameUpdate reloads the level through SetLevel once resetIn
									// runs out.
									resetIn = 0.1f;
									timerObject.SetTimer(600);
								}
							}
							else
								movesFound=0; //suppress not enough moves message flicker
						}
					}
				}
				speedcyc++;
			}
		}
		
		ok = false;
		midswap = false;
		
		Vector3 position = new Vector3();
		for(x = 0; x < levelWidth; x++)
		{
			// Each column's spawn countdown runs down once per run; at most one tile spawns in a
			// column each time it expires.
			dropTimer[x] -= Time.deltaTime;
			
			for(y=0;y<levelHeight;y++)
			{
				//eggs on the bottom row are collected
				if(y==0 && gameBoardId[x,y] == COLLECT_GEM && hasLanded[x,y] == true && !cellIsFrozen(x,y))
				{
					// Eggs are collected once landed on the bottom row, or when resting directly
					// above a locked cell.
					RemoveEgg(x,y);
				}
				
				if(y>0)
				{
					//eggs resting on a locked cell are collected
					if(lockedCells[x,y-1] && gameBoardId[x,y] == COLLECT_GEM && !cellIsFrozen(x,y))
						RemoveEgg(x,y);
					
					// Gravity: a tile above an empty playable cell moves down one row unless it is
					// frozen. Frozen tiles stay put and hold up the tiles above them. Both cells
					// become unlanded with zero speed.
					if(lockedCells[x,y] == false && lockedCells[x,y-1] == false && gameBoardId[x,y-1] == -1 && !cellIsFrozen(x,y))
					{
						if(x == HintManager.HintCell.x && y == HintManager.HintCell.y)
							HintManager.DestroyHint();
						
						forceSwap(x,y-1,x,y);
						SwitchingWith[x,y] = new Vector2(x,y);
						
						hasLanded[x,y-1] = false;
						hasLanded[x,y] = false;
						
						cellGravity[x,y] = 0;
						cellGravity[x,y-1] = 0;
					}
				}
				checkedCells[x, y] = false;
				
				// Only cells with a moving or unlanded tile, or an empty cell, are animated.
				if(lockedCells[x,y]==false)
				if(cellMoving[x,y] || !hasLanded[x,y])
				{
					
					// The top cell of a column, under a locked cell or on the top row, gets a new
					// tile when the column countdown has run out; it is an egg if ProduceEgg
					// agrees.
					if(gameBoard[x,y] == null && !lockedCells[x,y])
						if(lockedCells[x,y+1] == true || y == levelHeight-1)
							if(!levelcleared)
							{
								anymoving = true;
								
								if(dropTimer[x] <= 0)
								{
									if(ProduceEgg())
										generateTile(x,y,COLLECT_GEM);
									else
									{
										generateTile(x,y,-1);
										
										dropTimer[x] = 0.28f;
									}
									dropTimer[x] = 0.28f;
								}
							}
					
					
					bool thisswapping = false;
					
					if(gameBoard[x,y] != null)
					{
					
						position = gameBoard[x,y].transform.position;
						
						
						// A landed tile eases toward its SwitchingWith cell. The target is first
						// pulled to at most 0.05 from the current position, then blended by damp,
						// so a tile 0.2 away with damp 0.28 moves 0.014. Within 0.001 it snaps
						// into place and comes to rest.
						if(hasLanded[x,y])
						{
							oldpos = gameBoard[x,y].transform.position;
							
							newpos = getRenderPosition((int)SwitchingWith[x,y].x,(int)SwitchingWith[x,y].y);
							
							dif = oldpos - newpos;
							
							
							if(dif.magnitude > 0.050f || hasLanded[x,y]==false)
							{
								newpos = oldpos -(Vector3)(dif.normalized*0.05f);
							}
							
							if(dif.magnitude > 0.001f)
							{
								position = newpos*damp + oldpos*(1-damp);
								
								thisswapping = true;
								swapping=true;
								cellMoving[x,y] = true;
								anymoving = true;
								
							}else
							{
								position = newpos;
								cellMoving[x,y] = false;
								hasLanded[x,y] = true;
								thisswapping = true;
							}
							
						}
						else
						{
							// Falling: speed grows downward by 0.0003 * dt per run, capped at
							// -0.006, and the position moves by 1.8 * speed * dt. On reaching its
							// cell the tile lands and the land sound plays.
							anymoving = true;
							
							newpos = getRenderPosition((int)SwitchingWith[x,y].x,(int)SwitchingWith[x,y].y);
							
							position.y += cellGravity[x,y] * dt * 1.8f;
							
							cellGravity[x,y] -= 0.0003f * dt;
							
							if(cellGravity[x,y] < -0.006f)cellGravity[x,y] = -0.006f;
							
							thisswapping = false;
							
							if(position.y <= newpos.y){
								
								if(hasLanded[x,y] == false)
									playLandSound = true;
								hasLanded[x,y] = true;
								thisswapping = true;
								position = getRenderPosition((int)SwitchingWith[x,y].x,(int)SwitchingWith[x,y].y);
							}
						}
					
						// A tile arriving within 0.005 of its partner's cell triggers the swap
						// test. The grids are exchanged and findMatchesQuick runs, and the swap
						// stands only if one of the two cells got marked. Otherwise validateSwap
						// exchanges them back and both tiles ease home with the fail sound.
						if(thisswapping == true)
							if((int)(SwitchingWith[x,y].x) != x || (int)(SwitchingWith[x,y].y) != y)
						{
							
							cellMoving[x,y] = true;
							anymoving = true;
							moving++;
							midswap = true;
							
							dif = position - newpos;
							
							if(dif.magnitude < 0.005f)
							{
								int nx = (int)SwitchingWith[x,y].x;
								int ny = (int)SwitchingWith[x,y].y;
								
								
								//we've finished moving we'll have to double check the match
								validateSwap(x,y,(int)SwitchingWith[x,y].x,(int)SwitchingWith[x,y].y,true);
								
								ok = findMatchesQuick();
								
								//if one of us just got made, we've made a line.
								if(checkedCells[x, y] || checkedCells[nx, ny])ok = true;
								
								//if neither of us just got made, forget it
								if(!checkedCells[nx, ny] && !checkedCells[x, y])ok = false;
								
								if(!ok)
								{
									
									validateSwap(nx,ny,x,y,true);
									
									cellMoving[nx,ny] = true;
									hasLanded[nx,ny]=true;
									
									cellMoving[x,y] = true;
									hasLanded[x,y]=true;
									TriggerSFX(SwapFailSound);
								}
								else
								{
									// On success the marked tiles are removed and both cells fall
									// again.
									ProcessRemovals(false,true);
									
									anymoving = true;
									cellMoving[nx,ny] = true;
									hasLanded[nx,ny]=false;
									
									cellMoving[x,y] = true;
									hasLanded[x,y]=false;
									
									if(gameBoard[nx,ny])
										position = getRenderPosition(nx,ny);
									if(gameBoard[x,y])
										position = getRenderPosition(x,y);
									
								}
							}
						}
					}
					
					if(gameBoard[x,y]) gameBoard[x,y].transform.position = position;
				}
			}
		}
		
		if(swapping==true)
			anymoving = true;
		
		// Once the board has just come to rest, matches formed by falling tiles are removed.
		if(anymoving == false && anymovinglastframe == true && swapping == false){
			
			//double check in case one wasn't caught
			ok = findMatchesQuick();
			if(ok){
				ProcessRemovals(false,true);
				anymoving = true;
			}
		}
		
		//write out score
		if((anymovinglastframe == false && anymoving == false) && currentMoveScore > 0)
		{
			// Points are banked only when this run and the previous one were both still.
			score += currentMoveScore;
			
			scoreCounter.BroadcastMessage("OnSetValue",score);
			currentMoveScore = 0;
			chainBonus = 0;
		}
		
		if(playLandSound)TriggerSFX(LandSound);
		
		if(levelcleared == false)
		{
			
			//hints
			if(GameTime - lastMove > 30 && moveHintPerformed == false && lastMove > 0)
			{
				// Automatic hint after 30 seconds of game time without a removal.
				OnRequestHint();
				
				lastMove = GameTime;
			}
			
			if(level == 4 || level == 5){
				if(iceHintPerformed == false && armourBlockCount < 4){
					if(level == 4)
						DisplayHint(10);
					else
						DisplayHint(26);
					iceHintPerformed = true;
				}
			}
			
			// The magic hint shows once per player through the MagicHintTold preference, and
			// always on level 3.
			if(MagicCount > 0.999f && magicHintPerformed == false)
			{
				if(PlayerPrefs.GetInt("MagicHintTold",0)==0 || level==3){
				if(level == 3 || level == 4)
				{
					magicHintPerformed = true;
					
					DisplayHint(0);
					EmitDoubleBonus = 3;
					
					//Teach every player, only once
					PlayerPrefs.SetInt("MagicHintTold",1);
				}
				}
			}
			
			if(level < 3 && GoalMatches < 6 && HintManager.HintDisplayed(3) == false)
				DisplayHint(3);
		}

		// Removals this run restart the hint scan, reset the hint and the idle timer, and add to
		// matches and chainBonus: (n - 1) / 3 + 1, so 3 tiles add 1 and 7 add 3.
		if(cellsremoved > 0)
		{
			
			spriteLayers[iconLayer+1].UpdateTick();
			
			checkingx = 0;checkingy = 0;cycle = 0;
			
			lastMove = GameTime;
			
			movesFound = 1;
			hintTime = 0;
			movePosition.x = -1;
			
			matches += (cellsremoved);
			
			//bonus increasingly bigger as cells accumulate
			chainBonus += ((cellsremoved-1)/3)+1;
			
			TriggerSFX(ScoreSound);
			
			cellsToNewLevel -= cellsremoved;
			
			if(cellsToNewLevel < 0)cellsToNewLevel = 0;
			
			cellsremoved = 0;
			
			//animate target
			if(MatchTargetID > -1)
				TargetText[MatchTargetID].BroadcastMessage("OnSetValue",GoalMatches);
			
		}
		
		// More bonuses, 6 instead of 3, once fewer than 4 armour cells and fewer than 3 frozen
		// tiles remain.
		if(armourBlockCount < 4 && iceBlockCount < 3)
			BonusChance = 6;
		else
			BonusChance = 3;
		
		if(GoalCollect > 0)cleared = false;
		if(GoalMatches > 0)cleared = false;
		
		if(MagicCount != oldMagicCount)
			magicScript.SetValue(MagicCount);
		
		oldMagicCount = MagicCount;
		
		//DEBUG: clear level
		if(Input.GetKey(KeyCode.J) && Input.GetKey(KeyCode.LeftAlt))
			cleared = true;
		
		//DEBUG: give 100% magic
		if(Input.GetKey(KeyCode.M) && Input.GetKey(KeyCode.LeftAlt))
			MagicCount = 1;
		
		//DEBUG: Set no moves here!
		if(Input.GetKey(KeyCode.N) && Input.GetKey(KeyCode.LeftAlt))
			NoMovesForced=true;
		
		//DEBUG: set the timer to 10 seconds
		if(Input.GetKey(KeyCode.T) && Input.GetKey(KeyCode.LeftAlt))
			timerObject.SetTimer((float)10);
		
		// Runs after ProcessRemovals hit armour. The armour counter and sound are reported here,
		// and GoalCount drops when the last armour cell breaks.
		if(UpdateIceLayer){
		spriteLayers[iceLayer].UpdateTick();
		UpdateIceLayer = false;
		spriteLayers[iconLayer+1].UpdateTick();
		
		if(removedIce)
		{
			if(ArmourTargetID >= 0)
				TargetText[ArmourTargetID].BroadcastMessage("OnSetValue",armourBlockCount);
			
				TriggerSFX(ScoreIceSound);
			removedIce = false;
			
			if(armourBlockCount==0 && ArmourTargetID >= 0)GoalCount--;
		}
		}
		if(removedMagic)
		{
			TriggerSFX(ScoreMagicSound,false);
			removedMagic = false;
		}
		
		if(removedLock)
		{
			TriggerSFX(UnlockSound);
			removedLock = false;
			spriteLayers[iconLayer+1].UpdateTick();
		}
		
		//level won
		if(cleared==true && levelcleared == false && anymoving==false && anymovinglastframe==false)
		{
			// Win: goals met and two still runs. The board is cleared and the banner shown, and
			// after 4.5 s of waits MainGame.LevelCompleted takes over with the level, score and
			// matches.
			Vector3 cursorPos = Cursor.transform.position;
			cursorPos.x = -10000;
			Cursor.transform.position = cursorPos;
			SelectedTile.x=-1000;
			
			
			MusicScript.SetVolume(0);
			
			TriggerSFX(LargeScoreSound);
			
			cellsToNewLevel = 120;
			
			levelcleared = true;
			resetIn = 0;
			
			mainGame.BroadcastMessage("ReachedLevel",level+1);
			
			// Adds the time left, as a whole number, times 10.
			score += UnityScript.Lang.UnityBuiltins.parseInt(timerObject.GetTimeLeft()) * 10;
			
			LevelWonClear();
			
			//hints
			HintManager.DestroyHints();
			ClearTargets();
			
			yield return new WaitForSeconds(0.5f);
			
			GameObject go = (GameObject)Instantiate(WellDoneObject,new Vector3(0.5f,0.5f,2),Quaternion.identity);
			
			yield return new WaitForSeconds(1);
			
			SidebarScroller.BroadcastMessage("SlideOut");
			SpriteManagerParent.BroadcastMessage("SlideOut");

			yield return new WaitForSeconds(3);

			//next level
			mainGameScript.StartCoroutine_Auto(mainGameScript.LevelCompleted(level,score,matches));
		}
		
		// On levels 6 and 8, a hint shows when a goal has just completed and one goal remains.
		if(level == 6 || level == 8)
		if(GoalCount == 1 && GoalCount != LastGoalCount)
		DisplayHint(12);
		anymovinglastframe = anymoving;
		
		// The hint target is dropped once its tile is gone, so the scan looks for a new one.
		if(movePosition.x > -1)
		if(gameBoard[(int)movePosition.x,(int)movePosition.y] == null)
			movePosition.x = -1;
		
		// Cleared only at the end, after any waits above.
		inUpdate = false;
	}
	
	/////////////////////////////
	// Gameplay Button Hooks /////
	/////////////////////////////
	
	public virtual void OnRequestMenu(){
		mainGameScript.OnMenuHit();
	}
	
	//Level has been won by clearing the target area
	public virtual void LevelWonClear()
	{
		// Sends OnMatched to every tile, forgets the tiles, unlocks every cell and clears
		// backgrounds; UseLightParticles is true only while this runs.
		UseLightParticles = true;
		HintManager.DestroyHint();
		
		for(int x=0;x<levelWidth;x++)
			for(int y=0;y<levelHeight;y++)
		{
			//clear a normal cell out
			if(gameBoardId[x,y] > -1)
			{
				gameBoard[x,y].BroadcastMessage("OnMatched");
				gameBoard[x,y] = null;
				gameBoardId[x,y] = -1;
			}
			
			gameBoardId[x,y] = -1;
			
			lockedCells[x,y] = false;
		}
		
		ClearBackgroundCells();
		
		UseLightParticles = false;
	}

	/// <summary>
	/// Clears without the game-over effects.
	/// </summary>
	public virtual void clearLevel(){
		clearLevel(false);
	}
	
	/// <summary>
	/// The parameter shadows the static GameOver. With true, each tile is sent OnGameOver with its
	/// cell stored, backgrounds are destroyed, and sprite layers 0 and 1 are moved to y = -100.
	/// With false, tiles are destroyed silently and targets are cleared. Either way every cell is
	/// emptied and unlocked, and each tile adds to cellsremoved.
	/// </summary>
	public virtual void clearLevel(bool GameOver)
	{
		levelcleared = true;
		
		for(int x=0;x<levelWidth;x++)
			for(int y=0;y<levelHeight;y++)
		{
			if(gameBoard[x,y])
			{
				if(GameOver == true)
				{
					//Send them away as gameover pieces
					gameBoardScript[x,y].position.x = x;
					gameBoardScript[x,y].position.y = y;
					
					
					gameBoard[x,y].BroadcastMessage("OnGameOver");
					
					Destroy(gameBoardBKG[x,y],0);
				}
				else
				{
				
				//don't play a match sound
				Destroy(gameBoard[x,y],0);
				}
				
				gameBoard[x,y] = null;
				gameBoardId[x,y] = -1;
				
				cellsremoved++;
			}
			
			//clear his border
			for(int i=0;i<2;i++)
				if(borderObjects[x,y,i])
					Destroy(borderObjects[x,y,i],0);
			
			gameBoardId[x,y] = -1;
			
			lockedCells[x,y] = false;
		}
		
		
		if(!GameOver)
		{
			ClearBackgroundCells();
			ClearTargets();
			SpriteManagerParent.BroadcastMessage("SlideOut");
		}
		else
		{
			//dont clear borders early on gameover
			Vector3 layerPos = spriteLayers[0].transform.position;
			layerPos.y = -100;
			spriteLayers[0].transform.position = layerPos;
			layerPos = spriteLayers[1].transform.position;
			layerPos.y = -100;
			spriteLayers[1].transform.position = layerPos;
			ClearBackgroundCells(0);
			UpdateSpriteLayers();
		}
		
		HintManager.DestroyHints();
	}
	
	/////////////////////////////
	// Match making code       //
	/////////////////////////////
	
	//Quick test to see if there are *any* matches
	public virtual bool CheckIfMatchesExist()
	{
		// Whole-board version.
		return CheckIfMatchesExist(0,0,levelWidth,levelHeight);
	}
	
	//Quick test to see if there are *any* matches in a certain region
	public virtual bool CheckIfMatchesExist(int fromx,int fromy,int tox,int toy)
	{
		// Returns at the first gem that is the middle of a horizontal or vertical three, marking
		// that middle cell in checkedCells. Locked and frozen centres are skipped through
		// getCellID, while neighbours are compared by raw id.
		int cellID = 0;
		
		if(fromx < 0)fromx = 0;
		if(fromy < 0)fromy = 0;
		if(tox > levelWidth)tox = levelWidth;
		if(toy > levelHeight)toy = levelHeight;
		
		int x=0;
		int y=0;
		
		for(x = fromx; x < tox; x++)
		{
			for(y = fromy; y < toy; y++)
			{
				cellID = getCellID(x,y);
				if(cellID > LAST_GEM || cellID == COLLECT_GEM)cellID = -1;
				if(cellID > -1)
				{
					//left and right?
					if(x > 0 && x < levelWidth && gameBoardId[x-1,y] == cellID && gameBoardId[x+1,y] == cellID)
					{
						checkedCells[x, y]= true;
						return true;
					}
					
					//up and down?
					if(y > 0 && y < levelHeight && gameBoardId[x,y-1] == cellID && gameBoardId[x,y+1] == cellID)
					{
						checkedCells[x, y] = true;
						return true;
					}
				}
			}
		}
		return false;
	}

	/////////////////////////////
	// Level Breakdown Code    //
	/////////////////////////////

	public virtual bool findMatchesQuick()
	{
		// Whole-board version.
		return findMatchesQuick(0,0,levelWidth,levelHeight);
	}
	
	/// <summary>
	/// Marks every run of three or more landed gems in the region and returns whether any were
	/// marked. Cells that are already marked or not landed are skipped as centres, so each run is
	/// walked once.
	/// </summary>
	public virtual bool findMatchesQuick(int fromx,int fromy,int tox,int toy)
	{
		int removed = 0;
		int cellID = 0;
		if(fromx < 0)fromx = 0;
		if(fromy < 0)fromy = 0;
		if(tox > levelWidth)tox = levelWidth;
		if(toy > levelHeight)toy = levelHeight;
		
		int x=0;
		int y=0;
		int msize=0;
		
		for(x = fromx; x < tox; x++)
		{
			for(y = fromy; y < toy; y++)
			{
				cellID = gameBoardId[x,y];
				if(hasLanded[x,y] == false || cellID > LAST_GEM || cellID == COLLECT_GEM || checkedCells[x,y] == true) cellID = -1;
				
				if(cellID > -1)
				{
					//left and right?
					if(x > 0 && x < levelWidth && gameBoardId[x-1,y] == cellID && gameBoardId[x+1,y] == cellID)
					{
						msize = ProcessMatchH(x,y);
						removed+=msize;
					}
					
					//up and down?
					if(y > 0 && y < levelHeight && gameBoardId[x,y-1] == cellID && gameBoardId[x,y+1] == cellID)
					{
						msize = ProcessMatchV(x,y);
						removed+=msize;
					}
				}
			}
		}
		
		return (removed > 0) ? true : false;
	}
	
	/// <summary>
	/// Walks left to the start of the run, then right, marking cells and recording the run length
	/// in MatchSize. A run longer than 3 with no swap flag gets a bonus flag on its second-to-last
	/// cell: a run from x = 2 to 6 ends the walk at x = 7 and flags (5, y). Returns the length, or
	/// 0 when the cell is already marked.
	/// </summary>
	public virtual int ProcessMatchH(int x, int y)
	{
		if(!checkedCells[x,y])
		{
			int cellID = gameBoardId[x,y];
			
			//we know the gem is in a chain, so locate him at the start
			bool startFound = true;
			
			while(x > 0 && startFound == true)
				{if(gameBoardId[x-1,y] != cellID)startFound = false;
				else x--;}
			
			int matchSize=0;
			
			int xPos=x;
			bool GenLifeBonus=false;
			
			//move along from the start
			while(x < levelWidth && gameBoardId[x,y] == cellID)
			{
				matchSize++;
				checkedCells[x,y] = true;
				
				if(GenerateBonus[x,y]==true)
					GenLifeBonus=true;
				
				x++;
			}
			
			for(int d=0;d<matchSize;d++)
				MatchSize[xPos+d,y] = matchSize;
			
			if(matchSize > 3 && GenLifeBonus==false)
			{
				GenerateBonus[x-2, y] = true;
			}
			
			CellsMatched+=matchSize;

			return matchSize;
		}else return 0;
	}
	
	/// <summary>
	/// Vertical twin of ProcessMatchH; the bonus flag goes on the second-to-last cell counting
	/// upward.
	/// </summary>
	public virtual int ProcessMatchV(int x, int y)
	{
		if(!checkedCells[x,y])
		{
			int cellID = gameBoardId[x,y];
			
			//we know the gem is in a chain, so locate him at the start
			bool startFound = true;
			
			while(y > 0 && startFound == true)
				{if(gameBoardId[x,y-1] != cellID)startFound = false;
				else y--;}
			
			int matchSize=0;
			
			int yPos=y;
			
			bool GenLifeBonus=false;
			
			//move along from the start
			while(y < levelHeight && gameBoardId[x,y] == cellID)
			{
				matchSize++;
				checkedCells[x,y] = true;
				
				if(GenerateBonus[x,y]==true)
					GenLifeBonus=true;
				
				y++;
			}
			
			for(int d=0;d<matchSize;d++)
				MatchSize[x,yPos+d] = matchSize;
			
			if(matchSize > 3 && GenLifeBonus==false)
			{
				GenerateBonus[x, y - 2] = true;
			}
			
			CellsMatched+=matchSize;
			
			return matchSize;
		}else return 0;
	}

	/// <summary>
	/// Marks one cell for ProcessRemovals. Out-of-range and already marked cells are ignored, which
	/// lets bonuses sweep areas past the board edge.
	/// </summary>
	public virtual void ProcessMatch(int x,int y)
	{
		if(x > -1 && x < levelWidth && y > -1 && y < levelHeight && !checkedCells[x, y])
		{
			checkedCells[x, y] = true;
			CellsMatched++;
		}
	}

	/////////////////////////////////////
	// Background Cell Destruction     //
	/////////////////////////////////////
	public virtual void ClearBackgroundCells()
	{
		// Border pieces are destroyed after 5 seconds.
		ClearBackgroundCells(5);
	}

	/// <summary>
	/// Border pieces across the fixed 21 by 21 array are sent OnMatched and destroyed after time
	/// seconds; background cells are destroyed at once and their slots cleared.
	/// </summary>
	public virtual void ClearBackgroundCells(float time)
	{
		
		for(int x = 0; x < 21; x++)
			for(int y = 0; y < 21; y++)
				{
				for(int i=0;i<3;i++)
					if(borderObjects[x,y,i] != null)
				{
					borderObjects[x,y,i].BroadcastMessage("OnMatched",SendMessageOptions.DontRequireReceiver);
					Destroy(borderObjects[x,y,i],time);
				}
				}
		
		for(int x = 0; x < levelWidth+1; x++)
			for(int y = 0; y < levelHeight+1; y++)
			if(gameBoardBKG[x,y] != null)
			{
				Destroy(gameBoardBKG[x,y],0);
				gameBoardBKG[x,y] = null;
			}
	}
	
	/// <summary>
	/// No particles while loading.
	/// </summary>
	public virtual void EmitMagic(int x,int y)
	{
		//magic source
		if(LevelLoading == false)
		{
			GameObject go1 = (GameObject)Instantiate(MagicParticles,getRenderPosition(x,y), Quaternion.identity);
		}
	}

	/// <summary>
	/// Ten calls fill the magic meter.
	/// </summary>
	public virtual void AddMagic()
	{
		MagicCount+=0.1f;
	}

	//A group of matched drops have been found. Process them.
	public virtual void ProcessRemovals(bool kill,bool removeIce)
	{
		
		// Consumes the marks. Each landed, marked tile is hit once, or 100 times when kill is set.
		// When Hit reports true, the tile counts toward goals and cellsremoved, may damage the
		// armour beneath when removeIce is set, and may spawn a bonus. A tile that was frozen
		// counts as freed, and a surviving frozen bonus is rebuilt unfrozen. All marks, flags and
		// CellsMatched are reset at the end, so marks must be placed before the call.
		int sliceLength = CellsMatched-3;
		if(sliceLength < 1)sliceLength = 1;
		
		BasicTile3D gameBoardScript1 = null;
		BasicTile3DNoAnim gameBoardBKGScript1 = null;
		
		bool KillOriginal;
		
		bool KillOriginalBKG;
		
		float savedLife=0;
		
		bool iceremoved;
		
		bool MagicMatch;
		
		for(int x = 0;x < levelWidth; x++)
		{
			for(int y = 0; y < levelHeight; y++)
			{
				if(gameBoard[x,y] != null && hasLanded[x,y] == true && checkedCells[x,y] == true)
				{
					
					MagicMatch=false;
					
					gameBoardScript1 = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
					
					KillOriginal = false;
					KillOriginalBKG = false;
					
					savedLife = gameBoardScript1.life;
					
					iceremoved = false;
					
					// Score per tile: a multiplier of 10 for the goal gem, times CellsMatched - 2
					// with a minimum of 1. A 5-tile match of the goal gem scores 30 per tile, and
					// a plain 3-match scores 1 per tile. Destroying a magical goal gem scores 100.
					int addMultiplier = 1;
					//goal drops are worth more
					if(gameBoardId[x,y] == GoalMatchesType-1)
						addMultiplier = 10;
					
					if(!kill)
					KillOriginal = gameBoardScript1.Hit(1);
					
					if(kill == true)
						KillOriginal = gameBoardScript1.Hit(100);
					
					if(savedLife > 0)
						iceremoved = true;
					
					if(KillOriginal == true)
					{
						
						if(x == HintManager.HintCell.x && y == HintManager.HintCell.y)
							HintManager.DestroyHint();

						if(gameBoardScript1.magical == true)
						{
							removedMagic = true;
							float saveMagic = MagicCount;
							EmitMagic(x,y);
						}
						
						//clear item goal
						if(gameBoardId[x,y] == GoalMatchesType-1)
						{
							// Completing the match goal sets GoalMatchesType to -1, so no later
							// gem counts.
							GoalMatches--;
							if(gameBoardScript1.magical == true)MagicMatch=true;
							
							if(GoalMatches == 0)
							{
								GoalMatchesType = -1;
								GoalMatches = 0;
								GoalCount--;
								}
						}
						
						gameBoard[x,y].BroadcastMessage("OnMatched");
						
						gameBoard[x,y] = null;gameBoardId[x,y] = -1;
						
						cellTime[x,y] = 1;
						
						cellsremoved++;
						hasLanded[x,y] = false;
						
						
						//apply also to ice if we're doing this on runtime
						if(gameBoardBKG[x,y] != null && removeIce == true){
							
							gameBoardBKGScript1 = (BasicTile3DNoAnim)gameBoardBKG[x,y].GetComponent(typeof(BasicTile3DNoAnim));
							
							if(!kill)
								KillOriginalBKG = gameBoardBKGScript1.Hit(1);
							
							if(kill == true)
								KillOriginalBKG = gameBoardBKGScript1.Hit(100);
							
							UpdateIceLayer = true;
							
							if(KillOriginalBKG)
							{
								removedIce = true;
								gameBoardBKGScript1.OnMatched();
								
								armourBlockCount--;
								Debug.Log(string.Concat(armourBlockCount," blocks left on ice or snow")  );
								Debug.Log(string.Concat(string.Concat("Frozen:",iceBlockCount),", Armour cells:"+armourBlockCount));
							}
						}
						
						ProduceEgg();
						
						// Spawns a bonus on the flagged cell of a run longer than 3, only past
						// level 1 and when more than 3 cells were marked in this batch. Holding
						// LeftAlt and RightAlt forces it.
						if((GenerateBonus[x,y]==true && MatchSize[x,y] > 3) || Input.GetKey(KeyCode.LeftAlt))
						{
							if(MatchSize[x,y]==4)match4count++;
							if(MatchSize[x,y]==5)match5count++;
							
							if((CellsMatched > 3 && level > 1) || Input.GetKey(KeyCode.RightAlt))
							{	
								generateTile(x,(int)y,-1,true);
								TriggerSFX(GenerateBonusSound);
							}
						}
					}
					
					
					// savedLife above 0 means the tile was frozen before the hit, so it counts as
					// freed whether or not it was destroyed.
					if(iceremoved == true)
					{
						removedLock = true;
						iceBlockCount--;
						
						Debug.Log(string.Concat(string.Concat("Freed item. ",iceBlockCount)," items in icecubes now."));
						Debug.Log(string.Concat(string.Concat("Frozen:",iceBlockCount),", Armour cells:"+armourBlockCount));
						if(gameBoardId[x,y] >= FIRST_BONUS){
							ReplaceCell(new Vector2(x,y),gameBoardId[x,y]);
							gameBoard[x,y].BroadcastMessage("SetAnimationMode",2);
							cellMoving[x,y] = true;
							
							GameObject go2 = (GameObject)Instantiate(RedBorder,getRenderPosition(x,y), Quaternion.identity);
							go2.transform.localScale = gameBoardBKG[x,y].transform.localScale;
							((BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D))).AttachBorder(go2);
						}
					}
					
					sliceLength = CellsMatched-2;
					
					if(sliceLength < 1)
						sliceLength = 1;
					
					if(MagicMatch)
					{
						sliceLength = 1;
						addMultiplier = 100;
					}
					
					AddScore(x, y, addMultiplier * sliceLength);
				}
				
				// Cleared for every cell, removed or not.
				checkedCells[x,y] = false;
				GenerateBonus[x,y]=false;
			}
		}
		
		//reset counter
		CellsMatched = 0;
	}
	
	/////////////////////////////
	// Score / targets  functions //
	/////////////////////////////

	//Score off our matched cells
	public virtual void AddScore(int x, int y, int value)
	{
		// Points go to currentMoveScore, which Update2 banks, and a floating number shows the
		// value at the cell.
		currentMoveScore += value;
		
		//floating score text
		GameObject go = (GameObject)Instantiate(scoreSprite, getRenderPosition(x,y)+new Vector3(0,0,-0.5f), Quaternion.identity);
		((exSpriteFont)go.GetComponent(typeof(exSpriteFont))).text = string.Concat("",value);
	}
	
	/////////////////////////////
	// Tile to tile functions  //
	/////////////////////////////
	
	//Look for a match with tile at x, y
	public virtual bool IsPartOfMatch(int x, int y)
	{
		// An egg cell returns false. Any other cell counts when it is the middle or either end of
		// a horizontal or vertical three.
		if(gameBoardId[x,y] == COLLECT_GEM)
			return false;
		
		return (HorizontalThree(x, y) || HorizontalThree(x+1, y) || HorizontalThree(x-1, y)) ? true :
			   (VerticalThree(x, y) || VerticalThree(x, y+1) || VerticalThree(x, y-1)) ? true : false;
	}
	
	//Check a horizontal triplet using a given x,y
	public virtual bool HorizontalThree(int x, int y){
		// The bounds keep both neighbours on the board; out-of-range middles give false.
		return (x > 0 && x < levelWidth-1 && gameBoardId[x,y] == gameBoardId[x-1,y] && gameBoardId[x,y] == gameBoardId[x+1,y]) ? true : false;
	}
	
	//Check a vertical triplet using a given x,y
	public virtual bool VerticalThree(int x, int y){
		return (y > 0 && y < levelHeight-1 && gameBoardId[x,y] == gameBoardId[x,y-1] && gameBoardId[x,y] == gameBoardId[x,y+1]) ? true : false;
	}
	
	//Test to see if a move is valid by swapping, testing then reverting
	//testMove(x,y,0) tests the left swap
	//testMove(x,y,1) tests the lower swap
	public virtual bool testMove(int x, int y, int i)
	{
		// Tries swapping (x, y) with its left (i = 0) or lower (i = 1) neighbour through
		// validateSwap, checks both cells with IsPartOfMatch, then swaps back. movePosition is set
		// to the cell whose tile would move into the match: if (x, y) matches after the swap, the
		// hint is the neighbour. validateSwap also resets both cells' animation state, so calling
		// this while tiles move would stop them.
		int xplus = 0;
		int yplus = 0;
		
		if(i == 0)xplus = -1;
		if(i == 1)yplus = -1;
		
		int xm1 = 0;
		int xp0 = 0;
		int yp0 = 0;

		if(x > -1 && x < levelWidth+1 && y > -1 && y < levelHeight+1 &&
			x+xplus > -1 && x+xplus < levelWidth+1 && y+yplus > -1 && y+yplus < levelHeight+1 && cellIsClickable(x,y) && cellIsClickable(x+xplus,y+yplus))
		{
			validateSwap(x, y, x+xplus, y+yplus, true);
			
			bool foundMove = false;
			
			if(IsPartOfMatch(x,y))
			{
				foundMove = true;
				movePosition.x = x+xplus;
				movePosition.y = y+yplus;
			}
			
			if(IsPartOfMatch(x+xplus,y+yplus))
			{
				foundMove = true;
				movePosition.x = x;
				movePosition.y = y;
			}
			
			validateSwap(x, y, x+xplus, y+yplus, true);
			
			return foundMove;
		}
		
		return false;
	}
	
	//level ended through time running out
	public virtual IEnumerator OnTimeUp(){
		
		// Time-out ending; only the first start acts, because levelcleared is set before the first
		// wait. It clears the board as game-over pieces, shows the time-up message, fades out, and
		// sets resetIn so GameUpdate reloads the level.
		if(levelcleared == false)
		{
			GameOver = true;
			NoMovesForced=false;
			TriggerSFX(NoMoreMovesSound);
			
			levelcleared = true;
			
			yield return new WaitForSeconds(0.59f);
			
			clearLevel(true);

			spriteLayers[iconLayer].UpdateTick();
			spriteLayers[iconLayer+1].UpdateTick();
			
			SelectedTile.x = -100;
			
			Vector3 cursorPos = Cursor.transform.position;
			cursorPos.x = -1000;
			Cursor.transform.position = cursorPos;
			
			GameObject NoMoreMovesMessage = null;
			
			//lose or timeout
			if(TimeUp == true)
				NoMoreMovesMessage = (GameObject)Instantiate(TimeUpPrefab,Camera.main.transform.position, Quaternion.identity);
			else
				NoMoreMovesMessage = (GameObject)Instantiate(NoMoreMoves,Camera.main.transform.position, Quaternion.identity);
			
			Vector3 messagePos = NoMoreMovesMessage.transform.position;
			messagePos.z = 1;
			NoMoreMovesMessage.transform.position = messagePos;
			
			yield return new WaitForSeconds(2);
			ClearTargets();
			
			SidebarScroller.BroadcastMessage("SlideOut");
			
			MainGame.FadeOut();
			
			yield return new WaitForSeconds(Globals.FadeOutTime);
			
			Destroy(NoMoreMovesMessage);
			resetIn = 0.1f;
			timerObject.SetTimer(600);
		}
	}
	
	/// <summary>
	/// Damages armour at one cell that holds a tile. With DoRemoveIcecube, a frozen tile loses its
	/// lock count and is hit once, and the armour is hit only when that Hit reports true. Without
	/// it, armour is hit only under an unfrozen tile. Broken armour lowers armourBlockCount and
	/// sets removedIce.
	/// </summary>
	public virtual void RemoveIce(int x, int y, bool DoRemoveIcecube)
	{
		bool hit = false;
		
		if(validCell(x,y))
		{
			BasicTile3DNoAnim tempScript1 = null;
			if(gameBoard[x,y])
			{
				BasicTile3D tempScript = (BasicTile3D)gameBoard[x,y].GetComponent(typeof(BasicTile3D));
				hit = false;
				
				if(DoRemoveIcecube == true)
				{
					if(tempScript.life > 0)
					{
						iceBlockCount--;
						
						Debug.Log(string.Concat(string.Concat(string.Concat("Freed item. ",iceBlockCount)," items in icecubes now.")    ));
						Debug.Log(string.Concat(string.Concat("Frozen:",iceBlockCount),", Armour cells:"+armourBlockCount));
						//let's make it explode
						removedLock = true;
					}
				
					hit = tempScript.Hit(1);
				}
				else
				{
					if(cellIsFrozen(x,y) == false)
						hit = true;
				}
				
				if(hit == true && gameBoardBKG[x,y] != null) //remove snow and/or ice damage
				{
					tempScript1 = (BasicTile3DNoAnim)gameBoardBKG[x,y].GetComponent(typeof(BasicTile3DNoAnim));
					if(tempScript1.Hit(1))
					{
						tempScript1.OnMatched();
						
						armourBlockCount--;
				
						Debug.Log(string.Concat(armourBlockCount.ToString()," frozen blocks left!"));
						removedIce = true;
					}
				}
			}
		}
	}
	
	//Bonus handling functions
	
	public virtual bool ProcessBonuses(Vector2 pos)
	{
		// Handles any press; a non-bonus cell just clears a held bonus, and frozen cells are
		// ignored. A Santa first rerolls into a usable bonus from BONUS_BOMB to BONUS_CLOVER.
		// Bombs, crackers, snowmen and clovers fire at once on their own cell. Stars, snowballs
		// and hammers are held for the next press, and a Santa that became one of them is replaced
		// on the board by it. Returns true only when a bonus fired.
		HintManager.DestroyHint();
		int bonus = 0;
		int clickedBonus = 0;
		
		bool bonusActed = false, isHolding = false;
		
		//parse clicked tile
		if(cellIsFrozen((int)pos.x,(int)pos.y) == true) return false;
		
		if(validCell(pos))
		{
			bonus = gameBoardId[(int)pos.x,(int)pos.y];
			
			clickedBonus = bonus;
			//a random bonus is picked from the santa bonus
			if(bonus == BONUS_SANTA)
				while(bonus == BONUS_SANTA)
				{
					bonus = UnityEngine.Random.Range(BONUS_BOMB,BONUS_CLOVER+1);
					
					if(CanBonusBeUsed(bonus) == false)
						bonus = BONUS_SANTA;
				}
			
			if(!isHolding){
				if(bonus == BONUS_BOMB ||
				   bonus == HORIZONTAL_CRACKER ||
				   bonus == VERTICAL_CRACKER ||
				   bonus == BONUS_SNOWMAN ||
				   bonus == BONUS_CLOVER)
				{
					holdingBonusCell = pos;
					holdingBonus = bonus;
					bonusActed = ActionBonus((int)pos.x,(int)pos.y,bonus);
					isHolding = true;
				}
			}
		}
		
		//We're holding a bonus
		if(!isHolding && bonus >= BONUS_BOMB)
		{
			
			Debug.Log("Clicked a holding bonus");
		
			if(clickedBonus == BONUS_SANTA)
			{
				ReplaceCell(pos,bonus);
				hasLanded[(int)pos.x,(int)pos.y] = true;
			}
			
			holdingBonusCell = pos;
			holdingBonus = bonus;
			SelectedTile = pos;
		}
		else
		{
			holdingBonus = 0;
			holdingBonusCell.x = -1;
			LastClickedTile.x = -1;
		}
		
		return isHolding;
	}
	
	//Use up a bonus and change the board state accordingly
	public virtual bool ActionBonus(int cellx, int celly, int bonus)
	{
		// Applies one bonus centred on (cellx, celly), marking cells and calling ProcessRemovals,
		// and removes the bonus at holdingBonusCell. A full magic meter sets BonusPower to 1,
		// which widens the area and empties the meter. Returns whether a bonus acted.
		BonusPower = 0;
		
		if(MagicCount >= 1){
			BonusPower = 1;
		}
		
		//internal loops - x, y
		int x = -1;
		int y = -1;
		
		//tile action
		bool tileAction = false;
		
		//Bomb
		if(bonus == BONUS_BOMB)
		{
			// Bomb: a 3 by 3 block, or with power a 5 by 5 block without its four corners, 21
			// cells.
			x = -(1+BonusPower);
			for(;x<2+BonusPower;x++){
				y = -(1+BonusPower);
				for(;y<2+BonusPower;y++)
				{
					if(Mathf.Abs(x) != 2 || Mathf.Abs(y) != 2)
						ProcessMatch(cellx+x, celly+y);
				}
			}
			
			tileAction = true;
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(CakeBonusSound);
			
			if(BonusPower>0)
				MagicCount = 0;
		}
		
		//star
		EggKillAllowed=true;	//allow eggs on starbursts
		
		if(bonus == BONUS_STAR)
		{
			// Star: only the pressed cell, or the 3 by 3 block around it with power; eggs may be
			// destroyed while it runs.
			x = -0+-BonusPower;
			for(;x<1+BonusPower;x++)
			{
				y = -(0+BonusPower);
				for(;y<1+BonusPower;y++)
				{
					ProcessMatch(cellx+x, celly+y);
					//spawn the magic sparkles
					
					if(validCell(cellx+x, celly+y) && gameBoard[cellx+x, celly+y] != null)
					{
						Instantiate(MatchParticles,gameBoard[cellx+x, celly+y].transform.position + (new Vector3(0, 0, -0.1f)), Quaternion.identity);
					}
				}
			}
			
			tileAction = true;
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(StarBonusSound);
			
			if(BonusPower>0)
				MagicCount = 0;
		}
		
		EggKillAllowed=false; //no more eggs for other bonuses
		
		//Snowman
		if(bonus == BONUS_SNOWMAN || bonus == BONUS_SNOWBALL)
			if(cellIsClickable(cellx,celly) == true)
			{
				ProcessMatch((int)holdingBonusCell.x,(int)holdingBonusCell.y);
				
				if(BonusPower>0)
					MagicCount = 0;

				GameObject GO = SunSmallParticle;
				
				if(BonusPower > 0)
					GO = SunLargeParticle;
				
				//snowball only hits the cross
				if(bonus == BONUS_SNOWBALL)
					BonusPower--;
				
				if(bonus == BONUS_SNOWMAN)
				{
					GameObject cheer = (GameObject)Instantiate(GO,gameBoard[cellx,celly].transform.position, Quaternion.identity);
					
					Destroy(cheer,3);
				}
				
				// Snowman covers the 3 by 3 block, or 5 by 5 without corners with power, freeing
				// frozen tiles and hitting armour. Snowball has lost one power by now, so it
				// covers just the pressed cell, or a five-cell cross with power, and hits armour
				// only under unfrozen tiles. Neither marks tiles, so ProcessRemovals removes only
				// the bonus itself.
				x = -(1+BonusPower);
				
				for(;x<2+BonusPower;x++)
				{
					y = -(1+BonusPower);
					for(;y<2+BonusPower;y++)
					{
						if(bonus != BONUS_SNOWBALL || x == 0 || y == 0)
						if(Mathf.Abs(x) != 2 || Mathf.Abs(y) != 2)
						{
							if(bonus == BONUS_SNOWBALL)RemoveIce(cellx+x, celly+y, false);
							if(bonus != BONUS_SNOWBALL)RemoveIce(cellx+x, celly+y, true);
						}
					}
				}
			
				ProcessRemovals(true,true);
				
				tileAction = true;
				
				if(bonus == BONUS_SNOWBALL)
				TriggerSFX(SnowballBonusSound);
				
				if(bonus == BONUS_SNOWMAN)
				TriggerSFX(SunSound);
			}
			else tileAction = false; //don't destroy broken cells
		
		//Crackers
		if(bonus == HORIZONTAL_CRACKER)
		{
			// Horizontal cracker: one row, or three with power, swept over offsets -10 to 19 from
			// the pressed column; ProcessMatch drops off-board cells.
			y = -(0+BonusPower);
			for(;y<1+BonusPower;y++)
				{
				x=-10;
				
				for(;x<20;x++)
					ProcessMatch(cellx+x, celly+y);
				
				GameObject go1 = (GameObject)Instantiate(CrackerParticle,getRenderPosition(cellx,y+celly), Quaternion.identity);
				Vector3 particlePos = go1.transform.position;
				particlePos.z = 3;
				go1.transform.position = particlePos;
				Destroy(go1,1.25f);
				}
			
			tileAction = true;
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(BirdieSound);
			
			if(BonusPower>0)
				MagicCount = 0;
		}
		
		if(bonus == BONUS_CLOVER)
		{
			// Clover: both diagonals through the cell, plus its row and column with power.
			x = -10;
			
			for(;x<20;x++)
				{
					ProcessMatch(cellx+x, celly+x);
					ProcessMatch(cellx-x, celly+x);
					ProcessMatch(cellx+x, celly-x);
					ProcessMatch(cellx-x, celly-x);
					
					if(BonusPower>0)
					{
						ProcessMatch(cellx+x, celly);
						ProcessMatch(cellx-x, celly);
						ProcessMatch(cellx, celly-x);
						ProcessMatch(cellx, celly+x);
					}
				}
			
			GameObject go1 = (GameObject)Instantiate(CloverParticle,getRenderPosition(cellx,celly), Quaternion.identity);
			Vector3 particlePos = go1.transform.position;
			particlePos.z = 3;
			go1.transform.position = particlePos;
			Destroy(go1,1.5f);
			
			if(BonusPower > 0)
			{
				GameObject go2 = (GameObject)Instantiate(CloverParticle,getRenderPosition(cellx,celly), Quaternion.identity);
				go2.transform.Rotate(new Vector3(0,0,45));
				particlePos = go2.transform.position;
				particlePos.z = 3;
				go2.transform.position = particlePos;
				Destroy(go2,1.5f);
			}
			
			tileAction = true;
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(CrackerBonusSound);
			
			if(BonusPower>0)
				MagicCount = 0;
		}
		
		if(bonus == VERTICAL_CRACKER)
		{
			// Vertical cracker: one column, or three with power.
			x = -(0+BonusPower);
			for(;x<1+BonusPower;x++)
				{
				y=-10;
				
				for(;y<20;y++)
					ProcessMatch(cellx+x, celly+y);
				
				GameObject go1 = (GameObject)Instantiate(LightningParticle,getRenderPosition(cellx+x,celly), Quaternion.identity);
				Vector3 particlePos = go1.transform.position;
				particlePos.z = 3;
				go1.transform.position = particlePos;
				Destroy(go1,0.75f);
				}
			
			tileAction = true;
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y);
			ProcessRemovals(true,false);
			TriggerSFX(LightningSound);
			
			if(BonusPower>0)
				MagicCount = 0;
		}
		
		//Hammer
		if(bonus == BONUS_HAMMER)
		{
			tileAction = true;
			
				if(BonusPower>0)
					MagicCount = 0;
			
			// Power is lowered first, so the hammer covers the pressed cell alone, or a five-cell
			// cross with power. Only frozen tiles there are marked and hit once, then the hammer
			// itself is removed.
			BonusPower--;
			x = -(1+BonusPower);
			for(;x<2+BonusPower;x++)
			{
				y=-(1+BonusPower);
				for(;y<2+BonusPower;y++)
					if(validCell(cellx+x, celly+y))
					if(x==0 || y==0)
							if(gameBoard[cellx+x, celly+y] != null)
							{
								Instantiate(MatchParticles,gameBoard[cellx+x, celly+y].transform.position + (new Vector3(0, 0, -0.1f)), Quaternion.identity);
								
								BasicTile3D tempScript = (BasicTile3D)gameBoard[cellx+x, celly+y].GetComponent(typeof(BasicTile3D));
								
								//only frozen cells are hit
								if(tempScript.life > 0)ProcessMatch(cellx+x, celly+y);
							}
			}
		
			ProcessRemovals(false,false);
			
			ProcessMatch((int)holdingBonusCell.x, (int)holdingBonusCell.y);
			ProcessRemovals(true,false);
		}
		
		//a powered bonus uses up the magic
		if(tileAction == true && BonusPower > 0)
				MagicCount = 0;
		
		return tileAction;
	}
	
	/////////////////////////////
	// Bonus system            //
	/////////////////////////////
	
	//Work out which bonuses can be used on the board right now
	public virtual bool CanBonusBeUsed(int bonus)
	{
		// Hammers need frozen tiles, and snowmen and snowballs need armour; every other bonus is
		// allowed.
		if(iceBlockCount == 0)
			if(bonus == BONUS_HAMMER)return false;
		
		if(armourBlockCount == 0)if(bonus == BONUS_SNOWMAN || bonus == BONUS_SNOWBALL)return false;
		
		return true;
	}
	
	/////////////////////////////
	// Sound                   //
	/////////////////////////////
	
	public virtual void TriggerSFX(AudioClip clip)
	{
		// Plays even while paused or loading.
		MainGame.PlaySFX(clip);
	}
	/// <summary>
	/// Silent while paused or loading.
	/// </summary>
	public virtual void TriggerSFX(AudioClip clip, bool changepitch)
	{
		if(!gamePaused && !LevelLoading)
			MainGame.PlaySFX(clip,changepitch);
	}
	public virtual void Main(){}
}
