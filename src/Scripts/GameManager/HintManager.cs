/*
 * Shows tutorial hints over the game board, at most one on screen at a time, with a single queued
 * hint waiting behind it. Awake fills parallel per-id tables (title, text, type and board cells)
 * for ids 0–26 of 30 slots. SetHint lays out and reveals this object for one id, then sets a
 * game-time deadline that FixedUpdate enforces by destroying the object. Static members coordinate
 * across instances: GlobalHintObject is the live hint, QuedObject/QuedId a pending one, and
 * HintsDisplayed flags ids already shown until ClearHints. When the live hint is destroyed,
 * OnDestroy clears it and calls CheckQue, which starts the pending hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placed on a hint prefab instance; the inspector wires the fonts and the box and arrow objects,
/// and the statics are shared by every instance.
/// </summary>
[Serializable]
public class HintManager:MonoBehaviour
{
    public exSpriteFont HintTitle;
	 
    public exSpriteFont HintText;
	
    public exSpriteFont ArrowText;
	
    public exSpriteFont ArrowText2;
	
    /// <summary>
    /// Group placed over the target board cell for grid and click hints.
    /// </summary>
    public GameObject RootObject;
	
    public GameObject HintBox;
	
    public GameObject moveArrow;
	
    public GameObject ShortArrow;
	
    public GameObject LongArrow;
	
    /// <summary>
    /// Captured at the end of Awake; every SetHint rebuilds this object's position from it.
    /// </summary>
    private Vector3 startpos;

    /// <summary>
    /// Board cell the live hint points at; (-1,-1) means none.
    /// </summary>
    [NonSerialized]
    public static Vector2 HintCell;

    /// <summary>
    /// The one hint currently claiming the screen; a queued hint starts only while this is null.
    /// </summary>
    [NonSerialized]
    public static GameObject GlobalHintObject;
	
    /// <summary>
    /// GameBoard.GameTime at which FixedUpdate destroys this object; the default 0 disables the
    /// check, so an object never shown is left alone.
    /// </summary>
    public float destroyTimer;

    /// <summary>
    /// Only one hint can wait; a later QueHint replaces a pending one that has not started.
    /// </summary>
    [NonSerialized]
    public static GameObject QuedObject;

    [NonSerialized]
    public static int QuedId;
    
    /// <summary>
    /// Indexed by hint id, so ids must be 0–29 or the lookup throws.
    /// </summary>
    [NonSerialized]
    public static bool[] HintsDisplayed = new bool[30];


    /*
     * Hint Types
     */ 
    
    [NonSerialized]
    public static int HINTTYPE_GRID = 0;

    /// <summary>
    /// SetHint compares HintType[id] with these values; ids Awake gives no type stay 0 and count as
    /// grid hints (e.g. 1, 13, 19, 22).
    /// </summary>
    [NonSerialized]
    public static int HINTTYPE_GOAL = 1;

    [NonSerialized]
    public static int HINTTYPE_MINIGOAL = 2;

    [NonSerialized]
    public static int HINTTYPE_MINIGOALLONG = 3;

    [NonSerialized] 
    public static int HINTTYPE_MAGIC = 4;

    [NonSerialized] 
    public static int HINTTYPE_CLICK = 5;

    public static void ClearHints()
    {
        // Lets every hint be shown again.
        for(int i=0;i<HintsDisplayed.Length;i++) HintsDisplayed[i]=false;
    }

    public static bool HintDisplayed(int id)
    {
        return HintsDisplayed[id];
    }

    /// <summary>
    /// Clears the queue right away, while Destroy only takes effect later, so the live hint's
    /// OnDestroy then finds nothing to start.
    /// </summary>
    public static void DestroyHints()
    {
        if(GlobalHintObject) GameObject.Destroy(GlobalHintObject,0);
        if(QuedObject) GameObject.Destroy(QuedObject,0);
        QuedObject=null;
    }

    /// <summary>
    /// The destroyed hint's OnDestroy calls CheckQue, so a pending hint takes over.
    /// </summary>
    public static void DestroyHint()
    {
        if(GlobalHintObject) GameObject.Destroy(GlobalHintObject,0);
    }
	
    /// <summary>
    /// Removes whichever hint is live, not necessarily this one, 0.1 s after the click.
    /// </summary>
    public virtual IEnumerator OnClicked()
    {
        yield return new WaitForSeconds(0.1f);
        HintManager.DestroyHint();
    }

    public virtual void SetHintTitle(String title)
    {
        HintTitle.text = title;
    }

    public virtual void SetHintText(String text)
    {
        HintText.text = text;
    }

    public virtual void SetArrowText(String text)
    {
        ArrowText.text = text;
    }

    public virtual void SetHint(int id)
    {
        StartCoroutine(SetHint(id,0));
    }
	
    /// <summary>
    /// Everything up to the first yield runs inside StartCoroutine, so the slot is claimed before
    /// the delay passes.
    /// </summary>
    public virtual IEnumerator SetHint(int id, float delay)
    {
        // Already-shown ids skip all layout but still reach the flag set at the end.
        if(!HintsDisplayed[id])
        {
            if(HintManager.GlobalHintObject) GameObject.Destroy(HintManager.GlobalHintObject);
            HintManager.GlobalHintObject = this.gameObject;

            // Seconds of game time; goal, magic and mini-goal types cut it to 5.
            float destroyWait = 15;

            yield return new WaitForSeconds(delay);

            // Pushed 5 along z and pinned at y 0.5; z is set again just before activation.
            transform.position = startpos+new Vector3(0,0,5);
            transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);

            SetHintText(MainText[id]);
            SetHintTitle(TitleText[id]);

            Vector3 vec = (Vector3)HintPosition[id];
            // Off tablet, the small-screen cell wins if either coordinate is above 0: id 18 uses
            // (5,6) on tablet and (2,3) elsewhere, while id 13 has no small cell and keeps (7,1).
            if(!Globals.isTablet) if(HintPositionSmall[id].x>0 || HintPositionSmall[id].y>0) vec = (Vector3)HintPositionSmall[id];

            Vector3 pos = GameBoard.getRenderPosition((int)vec.x,(int)vec.y);

            // The shown text is wrapped at 29 characters per line.
            SetHintText(HelperFunctions.WordWrap(MainText[id],29));
            SetHintTitle(TitleText[id]);
            
            // Only ids with a nonzero tablet cell move RootObject and set HintCell, even when the
            // small cell was used; other types keep their prefab placement.
            if(HintPosition[id].x!=0 || HintPosition[id].y!=0)
            {	
                RootObject.transform.position = new Vector3(pos.x, RootObject.transform.position.y, RootObject.transform.position.z);
                // Sits 0.045 below the cell's render position.
                RootObject.transform.position = new Vector3(RootObject.transform.position.x, (pos.y-0.045f), RootObject.transform.position.z);
                HintManager.HintCell = (Vector2)vec;
            }

            //nudge down
            bool movedDown=false;
            // Arrow x is rescaled from a 4:3 layout by Globals.aspect: at aspect 1.7778, x 0.3
            // becomes 0.4.
            ShortArrow.transform.localPosition = new Vector3(ShortArrow.transform.localPosition.x/1.33333f*Globals.aspect, ShortArrow.transform.localPosition.y, ShortArrow.transform.localPosition.z);
            LongArrow.transform.localPosition = new Vector3(LongArrow.transform.localPosition.x/1.33333f*Globals.aspect, LongArrow.transform.localPosition.y, LongArrow.transform.localPosition.z);

            if(!Globals.isTablet)
            {
                // Traced: x scale 1 and icon width 0.5 give shrink 0.5, so the scale becomes 2.
                float shrink = GameBoard.icon3DWidth/RootObject.transform.localScale.x;
                RootObject.transform.localScale = RootObject.transform.localScale/shrink;
                // A box above y 0.75 drops by 0.5; movedDown stops click hints from nudging it
                // further.
                if(HintBox.transform.position.y>0.75f) 
                {
                    HintBox.transform.position = new Vector3(HintBox.transform.position.x, HintBox.transform.position.y-0.5f, HintBox.transform.position.z);
                    movedDown = true;
                }
            }

            // All pieces are hidden, each type branch turns on only its own, and the object itself
            // is activated last.
            RootObject.SetActiveRecursively(false);
            LongArrow.SetActiveRecursively(false);
            this.gameObject.SetActiveRecursively(false);

            if(HintType[id]==HINTTYPE_GOAL)
            {
                HintBox.SetActiveRecursively(true);
                moveArrow.SetActiveRecursively(false);
                ShortArrow.SetActiveRecursively(true);
                // Box sits at x 0.4, level with the short arrow.
                HintBox.transform.position = new Vector3(0.4f, HintBox.transform.position.y, HintBox.transform.position.z);
                HintBox.transform.position = new Vector3(HintBox.transform.position.x, ShortArrow.transform.position.y, HintBox.transform.position.z);
                destroyWait = 5;
            }
            if(HintType[id]==HINTTYPE_MAGIC)
            {
                HintBox.SetActiveRecursively(true);
                moveArrow.SetActiveRecursively(false);
                ShortArrow.SetActiveRecursively(true);

                // The arrow is raised 0.2 first, so the box aligned to it next rises with it.
                ShortArrow.transform.position = new Vector3(ShortArrow.transform.position.x, ShortArrow.transform.position.y+0.2f, ShortArrow.transform.position.z);
                HintBox.transform.position = new Vector3(0.5f, HintBox.transform.position.y, HintBox.transform.position.z);
                HintBox.transform.position = new Vector3(HintBox.transform.position.x, ShortArrow.transform.position.y, HintBox.transform.position.z);
                destroyWait = 5;
            }
            if(HintType[id]==HINTTYPE_GRID || HintType[id]==HINTTYPE_CLICK)
            {
                RootObject.SetActiveRecursively(true);
                ShortArrow.SetActiveRecursively(false);
                LongArrow.SetActiveRecursively(false);

                if(HintType[id]==HINTTYPE_CLICK)
                {
                    // RootObject itself is turned off after its children were turned on; the box
                    // only drops 0.05 if the small-screen nudge did not run.
                    RootObject.active = false;
                    //move box down
                    if(!movedDown) HintBox.transform.position = HintBox.transform.position +new Vector3(0,-0.05f,0);
                }
            }
            if(HintType[id]==HINTTYPE_MINIGOAL)
            {
                RootObject.SetActiveRecursively(false);
                ShortArrow.SetActiveRecursively(true);
                LongArrow.SetActiveRecursively(false);
                // Mini-goal hints show the title on both arrow labels, not in the box.
                ArrowText.text = TitleText[id];
                ArrowText2.text = TitleText[id];
                destroyWait = 5;
            }
            if(HintType[id]==HINTTYPE_MINIGOALLONG)
            {
                RootObject.SetActiveRecursively(false);
                ShortArrow.SetActiveRecursively(false);
                LongArrow.SetActiveRecursively(true);
                ArrowText.text = TitleText[id];
                ArrowText2.text = TitleText[id];
                destroyWait = 5;
            }

            this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 4.8f);
            // Deadline in game time, checked each FixedUpdate.
            destroyTimer = GameBoard.GameTime+destroyWait;
					
            this.gameObject.active = true;
        }
		
        // Set after the delay, and also for skipped ids.
        HintsDisplayed[id] = true;
		
    }

    public virtual void FixedUpdate()
    {
        // The timer > 0 guard skips objects whose SetHint never ran.
        if(GameBoard.GameTime>destroyTimer && destroyTimer > 0)
        {
            GameObject.Destroy(this.gameObject,0);
        }
    }

    public static void QueHint(GameObject go, int id, float after)
    {
        // The first check starts any earlier pending hint; the second starts the new one only if
        // nothing claimed the slot in between, otherwise it waits for OnDestroy. With no live hint
        // and A pending, queuing B starts A and leaves B waiting.
        CheckQue(after);
        QuedObject = go;
        QuedId = id;
        CheckQue(after);
    }

    public static void CheckQue(float after)
    {
        if(HintManager.GlobalHintObject==null && QuedObject!=null)
        {
            // Activated first because Unity will not start a coroutine on an inactive object.
            QuedObject.active = true;
            ((HintManager)QuedObject.GetComponent(typeof(HintManager))).StartCoroutine(((HintManager)QuedObject.GetComponent(typeof(HintManager))).SetHint(QuedId,after));
            QuedObject = null;
        }
    }

    public virtual void Awake()
    {
        // Board cells are non-negative, so (-1,-1) marks no target.
        HintCell.x = -1;
        HintCell.y = -1;



        //Magic
        TitleText[0] = "Bonuses Boosted!";
        MainText[0] = "Bonuses are extra powerful when the rainbow is full!";
        HintType[0] = HINTTYPE_MAGIC;
	
        //Match2
        TitleText[1] = "Match 3";
        MainText[1] = "Move this egg down to match 3 in a row.";
        HintPosition[1] = new Vector2(4,6);
        HintPositionSmall[1] = new Vector2(4,6);
	
        //Goal1
        TitleText[2] = "Goal";
        MainText[2] = "Match these items to beat the level.";
        HintType[2] = HINTTYPE_GOAL;
	
        //Goal2 (1 left)
        TitleText[3] = "Nearly Done!";
        MainText[3] = "Just a few more matches to go.";
        HintType[3] = HINTTYPE_GOAL;
	
        //MakeBonus
        TitleText[4] = "Make a Bonus!";
        MainText[4] = "Match 4 or more to make a bonus!";
        HintType[4] = HINTTYPE_GRID;
        HintPosition[4] = new Vector2(5,7);
	
        HintPositionSmall[4] = new Vector2(4,5);
	
		
	
        //MagicCollect
        TitleText[5] = "Goal";
        MainText[5] = "Match these items to beat the level.";
        HintType[5] = HINTTYPE_GOAL;
	
        //MagicCollect (1 left)
        TitleText[6] = "Nearly Done!";
        MainText[6] = "Just a few more matches to go.";
        HintType[6] = HINTTYPE_GOAL;
	
        //MagicCollect
        TitleText[7] = "Collect Rainbow Dust";
        MainText[7] = "Match glowing items to fill the rainbow.";
        HintType[7] = HINTTYPE_GRID;
        HintPosition[7] = new Vector2(5,6);
	
        HintPositionSmall[7] = new Vector2(5,6);
	
        //Ice1
        TitleText[8] = "Melt Ice";
        MainText[8] = "Make a match over ice to melt it.";
        HintType[8] = HINTTYPE_GRID;
        HintPosition[8] = new Vector2(5,6);
	
        HintPositionSmall[8] = new Vector2(5,5);
	
        //IceGoal1
        TitleText[9] = "Goal";
        MainText[9] = "Melt all the ice to beat the level.";
        HintType[9] = HINTTYPE_GOAL;
	
        //IceGoal2
        TitleText[10] = "Nearly Done!";
        MainText[10] = "Just a bit more ice to melt.";
        HintType[10] = HINTTYPE_GOAL;
	
        //Multi1
        TitleText[11] = "2 Goals!";
        MainText[11] = "Match these items AND melt all the ice.";
        HintType[11] = HINTTYPE_GOAL;
	
        //Multi 2
        TitleText[12] = "1 Goal To Go!";
        MainText[12] = "Good! Now finish the other goal.";
        HintType[12] = HINTTYPE_GOAL;
	
        //GoldenEgg1
        TitleText[13] = "Collect Golden Eggs";
        MainText[13] = "Drop the golden egg off the bottom by matching underneath it.";
        HintPosition[13] = new Vector2(7,1);
	

	
        //GoldenEgg2
        TitleText[14] = "Goal";
        MainText[14] = "Collect golden eggs to beat the level.";
        HintType[14] = HINTTYPE_GOAL;
	
        //GoldenEgg3
        TitleText[15] = "Nearly Done!";
        MainText[15] = "Just one golden egg to go!";
        HintType[15] = HINTTYPE_GOAL;
	
        //Multi 3
        TitleText[16] = "2 Goals!";
        MainText[16] = "Match these items AND collect golden eggs.";
        HintType[16] = HINTTYPE_GOAL;
	
        //Multi 4
        TitleText[17] = "1 Goal To Go!";
        MainText[17] = "Good! Now finish the other goal.";
        HintType[17] = HINTTYPE_GOAL;
	

	
        //Sun
        TitleText[18] = "Sunshine!";
        MainText[18] = "Tap the sunshine bonus to melt the surrounding ice tiles.";
        HintPosition[18] = new Vector2(5,6);
	
        HintPositionSmall[18] = new Vector2(2,3);
	
        HintType[18] = HINTTYPE_CLICK;
	
        //IceCube
        TitleText[19] = "Ice Cube!";
        MainText[19] = "Make a match with a frozen item to release it.";
        HintPosition[19] = new Vector2(5,7);
	
        HintPositionSmall[19] = new Vector2(4,6);
	
	
        //Hammer
        TitleText[20] = "Hammer!";
        MainText[20] = "Select the hammer and tap an ice cube to smash it";
        HintPosition[20] = new Vector2(6,8);
	
        HintPositionSmall[20] = new Vector2(6,7);
	
        HintType[20] = HINTTYPE_CLICK;

        //Glass
        TitleText[21] = "Magnifying Glass!";
        MainText[21] = "Select the magnifying glass and use it to melt ice tiles in hard to reach places!";
        HintPosition[21] = new Vector2(4,8);
	
        HintPositionSmall[21] = new Vector2(3,6);
	
        HintType[21] = HINTTYPE_CLICK;
	
        //Snow
        TitleText[22] = "Snow!";
        MainText[22] = "Make a match over snow to melt it.";
        HintPosition[22] = new Vector2(6,7);
	
        HintPositionSmall[22] = new Vector2(5,4);
	
        //Star
        TitleText[23] = "Shooting Star!";
        MainText[23] = "Select the star and use it to remove items in hard to reach places!";
        HintPosition[23] = new Vector2(5,6);
        HintType[23] = HINTTYPE_CLICK;
	
        HintPositionSmall[23] = new Vector2(5,4);
		
        //Box Powerup
        TitleText[24] = "Mystery Box!";
        MainText[24] = "Tap the Mystery Box. Anything could be inside!";
        HintPosition[24] = new Vector2(4,5);
        HintPositionSmall[24] = new Vector2(4,2);
        HintType[24] = HINTTYPE_CLICK;

        //scrambled  (minigoal)
        TitleText[25] = "Goal";
        MainText[25] = "Goal";
        HintType[25] = HINTTYPE_MINIGOAL;

        //>4 again (minigoal)
        TitleText[26] = "Nearly Done";
        MainText[26] = "Nearly Done";
        HintType[26] = HINTTYPE_MINIGOALLONG;

        // Recorded after the tables, from the prefab's placement.
        startpos = transform.position;

        // Arrows and the cell group stay hidden until SetHint picks them by type.
        RootObject.SetActiveRecursively(false);
        ShortArrow.SetActiveRecursively(false);
		LongArrow.SetActiveRecursively(false);
    }

    /// <summary>
    /// Tablet board cell per id, as column and row for GameBoard.getRenderPosition; (0,0) means no
    /// cell.
    /// </summary>
    public Vector2[] HintPosition = new UnityEngine.Vector2[30];
		
    /// <summary>
    /// Cell used off tablet when nonzero.
    /// </summary>
    public Vector2[] HintPositionSmall = new UnityEngine.Vector2[30];
		
    public virtual void OnDestroy()
    {
        // Only the live hint resets the shared state; a queued or stray instance leaves it alone.
        if(HintManager.GlobalHintObject == this.gameObject)
        {
            HintCell.x=-1;
            HintCell.y=-1;
            HintManager.GlobalHintObject = null;
        }
        // Runs for every destroyed instance, starting any pending hint with no delay.
        HintManager.CheckQue(0);

    }

    /// <summary>
    /// Entries 0–26 are overwritten in Awake; 27–29 stay empty.
    /// </summary>
    public String[] MainText = new String[30];
		
    public String[] TitleText = new String[30];
		
    public int[] HintType = new int[30];
    public virtual void Main(){}
}
