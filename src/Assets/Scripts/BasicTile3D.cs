/*
 * Drives one tile of a match board: it holds the tile's sprite layers, its life and its rest
 * scale, and animates the tile each frame in Update according to flags set by the board's calls.
 * Hit lowers life and updates the ice or overlay layers. SetSelected and OnReceiveHint start scale
 * effects that Update eases back to the rest scale recorded in Awake or SetSprite. OnMatched,
 * OnCollected and OnGameOver set matched, which switches Update to a fly-away motion, and schedule
 * the object's destruction; OnDestroy then clears every sprite layer and the border, which lives
 * under another parent.
 */
using UnityEngine;
using System.Linq;

public class BasicTile3D : MonoBehaviour {
    float IconActualSize;
    float rotoffset;
    public int iconLayer = 4;
    public int iceLayer = 2;
    /// <summary>
    /// Hit pushes this below zero to report a dead tile; a value of exactly 0 still counts as
    /// alive.
    /// </summary>
    public int life;
    /// <summary>
    /// Grid cell of the tile, used by OnGameOver to aim the drift away from the board centre.
    /// </summary>
    public Vector2 position;
    public Vector2 switchingTo;
    public int id;
    public bool locked;
    public bool stuck;
    /// <summary>
    /// 1 wobbles, 2 pulses in size; any other value only eases back to the rest scale.
    /// </summary>
    public int animationMode;
    public float onMatchedLife = 1.5f;    
    public GameObject onMatchedParticles;
    public GameObject onMatchedLofiParticles;
    public GameObject onMatchedIceBlock;
    public bool isIce;
    public bool bobAnimate = true;
    public bool magical;
    public float startz;
    /// <summary>
    /// One slot per sprite layer, indexed by layer number; empty slots are null and every access
    /// checks for that except the hint animation.
    /// </summary>
    private Sprite[] sprites = new Sprite[16];
    /// <summary>
    /// Rest scale that the ease-back, pulse and hint animations are measured against.
    /// </summary>
    public Vector3 scale;
    public Color startcolour;
    private bool initialised;
    public bool matched;
    public bool drift;
    public float yvel;
    public float xvel;
    private int Wobbles;
     public GameObject border;
    public float selectScale = 1;
    /// <summary>
    /// -1 means no hint is playing; OnReceiveHint starts it at 1 and Update counts it up until it
    /// ends.
    /// </summary>
    public float animationLoop = -1;
    /// <summary>
    /// Frame counter for Update, reset to 0 each time the animation block runs.
    /// </summary>
    public int i;
    /// <summary>
    /// Countdown of animation passes after a resize; reaching 0 restores the icon's draw layer and
    /// z, then it is set to -1.
    /// </summary>
    public int resizing;
    
    public float speed = 1;

    public void SetId(int i)
    {
        this.id = i;
    }
    
    public void SwitchTo(Vector2 vector)
    {
        switchingTo = vector;
    }
    
    public void SetLife(int i)
    {
        life = i;
    }
    
    public int GetLife()
    {
        return life;
    }
    //lowers the life by damage and returns true if the tile is dead.
    public bool Hit(int damage)
    {
        life -= damage;
        // Collect gems are clamped back to 0 and damage is zeroed, so Hit never reports them dead
        // and the later check cannot spawn a second ice block for the same hit.
        if (id == GameBoard.COLLECT_GEM && life < 0)
        {
                // True only on the hit that takes life from above 0 to below 1, so the overlay
                // breaks once.
                if(life < 1 && life + damage > 0)
                {
                    ClearSprite(iconLayer + 1);
                    
                    if(onMatchedIceBlock)
                    {
                        Instantiate(onMatchedIceBlock, transform.position + new Vector3(0, 0, -0.1f), Quaternion.identity);
                    }
                }
                
                life = 0;
                damage = 0;
                
        }
        //set ice block's look properly.
        if(isIce)
        {
            for(int j = 0; j < GameBoard.numSpriteLayers; j++)
            {
                // Picks the frame column from life, for example life 2 reads from u = 100 in
                // 50-pixel cells.
                SetUVs(j, life * 50, 50, 50, 50);
            }
        }
        else if(life < 1 && life + damage > 0)
        {
            ClearSprite(iconLayer + 1);
            
            if(onMatchedIceBlock)
            {
                Instantiate(onMatchedIceBlock, transform.position + new Vector3(0, 0, -0.1f), Quaternion.identity);
            }
        }
        return life< 0;
        
    }
    //set the given sprite layer's texture coordinates.
    public void SetUVs(int layer,int u1, int v1, int uvwidth, int uvheight)
    {
        if(sprites[layer] != null)
        sprites[layer].SetUVs(u1, v1, uvwidth, uvheight);
    }
    public void Awake () 
    {
        // Sizes the tile from the board's icon dimensions and records that as the rest scale and
        // rest z.
        Vector3 tempScale = transform.localScale;
        tempScale.x = GameBoard.icon3DWidth;
        transform.localScale = tempScale;
        tempScale = transform.localScale;
        tempScale.y = GameBoard.icon3DHeight;
        transform.localScale = tempScale;
        scale = transform.localScale;
        startz = transform.position.z;
    }
    
    public void OnMatched()
    {
        OnMatched(0);
    }
    
    public void OnGameOver()
    {
        matched = true;
        drift = true;//drift 3d tile
        
        // Velocity points outward from the board centre, for example x 7 on an 8-wide board gives
        // (7 - 4 + 0.07) / 6, about 0.51 per second.
        xvel = (position.x - (GameBoard.levelWidth/2) + 0.07f)/6;
        yvel = (position.y - (GameBoard.levelHeight/2))/6;
        
        for(int i = 0; i < GameBoard.numSpriteLayers; i++)
        {
            if(i != iconLayer)
            {
                ClearSprite(i);
            }
        }
        if(border)
        {
                Destroy(border);
        }
        
        // The 2.5 second delay lets Update's drift branch carry the tile off before removal.
        Destroy(gameObject, 2.5f);
    }
    
    public void OnMatched(float LifeOverride)
    {
        matched = true;//we are being deleted, set this to disable mouse clicking
        
	foreach (Transform t in transform){ 
			
			Destroy(t.gameObject);//delete child buttons that go away too
    
        }
        // Layer 0 is cleared explicitly; the loop skipping only the icon layer clears it again
        // harmlessly because ClearSprite ignores empty slots.
        ClearSprite(0);//get rid of the icon's base layer
        for(int i = 0; i < GameBoard.numSpriteLayers; i++)
        {
            if(i != iconLayer)//don't delete the icon.
            {
                ClearSprite(i);//blank the layer
            }
        }
         //create a particle effect, remove it from the normal layer stack
    GameObject OnMatchedObj = null;
		if (onMatchedParticles) 
		{
			// The lighter effect is used only when the board asks for it and one is assigned;
			// otherwise the normal one is.
			if(GameBoard.UseLightParticles && onMatchedLofiParticles != null)            
			{
				OnMatchedObj = Instantiate (onMatchedLofiParticles, transform.position, Quaternion.identity) as GameObject;     
				
			}
            else
            {
                OnMatchedObj = Instantiate (onMatchedParticles, transform.position, Quaternion.identity) as GameObject; 
            }
			Destroy (OnMatchedObj, 5.0f);              
            Vector3 temppos = OnMatchedObj.transform.position;
            // Pushes the effect to z = 1, off the tile's own depth.
            temppos.z = 1;                                          
			OnMatchedObj.transform.position = temppos;
		}
      // Before the game starts the tile is removed at once; afterwards it lives onMatchedLife plus
      // the override, for example 1.5 + 0.5 = 2 seconds.
      if(!GameBoard.gameStarted)
        Destroy(gameObject, 0);
        else 
         Destroy (gameObject, onMatchedLife + LifeOverride);//if particle was made, it is so short the tile is usually destroyed by the time we see it.
    }
    public void OnCollected()
    {
        // Only the first call acts; matched blocks repeats and switches Update to the
        // rising-and-falling branch.
        if(!matched)
        {
            matched = true;//we are being deleted, set this to disable mouse clicking
            
            foreach (Transform t in transform){ 
            
                Destroy(t.gameObject);//delete child buttons that go away too
        
            }
            Destroy(gameObject, 4f);
            // Starts the tile moving up at 1 unit per second; Update lowers this by 0.035 each
            // frame so it rises, then falls.
            yvel = 1;
        }
    }
    
    public void OnReceiveHint()
    {
        Wobbles = 1;
        animationLoop = 1;
    }
    //set the sprite in the given layer.
    public void SetSprite(int layer, Sprite sprite)
    {
        // Whatever scale and z the tile has at this moment become the rest values that later
        // animations return to.
        sprites[layer] = sprite;
        scale = transform.localScale;
        startz = transform.position.z;
    }
    
    public void ClearSprite(int i)
    {
        // Null check makes repeated clears of the same layer harmless.
        if(sprites[i] != null)
        {
            sprites[i].Destroy();
            sprites[i] = null;
        }
    }
    
    public void OnDestroy()
    {
        // The border is parented under GameBoardSlider, not this tile, so it has to be destroyed
        // by hand.
        if(border)
        {
                Destroy(border);
        }
        for(int i = 0; i < GameBoard.numSpriteLayers; i++)
        {
            ClearSprite(i);//blank the layer
        }
    }
    
    public void AttachBorder(GameObject go)
    {
        border = go;
        border.transform.parent = GameObject.Find("GameBoardSlider").transform;
    }
    
    public void SetAnimationMode(int i)
    {
        animationMode = i;
    }
    
    public void SetSelected(float i)
    {
        selectScale = i;
        // Keeps Update's animation block running for 20 passes before it restores the draw layer
        // and z.
        resizing = 20;
        Vector3 tempScale = transform.localScale;
        // Moves 40% of the way toward the selected size; for example rest 1, selectScale 1.2 and
        // current 1 gives 0.48 + 0.6 = 1.08, and y copies x.
        tempScale.x = (scale.x * selectScale) * 0.4f + (transform.localScale.x * .6f);
        transform.localScale = tempScale;
        tempScale = transform.localScale;
        tempScale.y = tempScale.x;
        transform.localScale = tempScale;
        if(sprites[iconLayer] != null)
        sprites[iconLayer].SetDrawLayer(20);
    }
    
    public void Update () {
        Quaternion rotation = Quaternion.identity;
        
        if(!matched)
        {
            i++;
            if(i > 0)//dont' waste time on every frame.
            {//if we are static/scaling we won't be needing to animate, so we don't call the code unless we want the animation.
                // With animationMode 1 the block, including its wobble, only runs while a hint
                // plays or a resize countdown is active.
                if(animationMode != 1 || animationLoop > -1 || resizing > 0)     
                {
                    // Keeps decreasing below -1 in later passes, so the restore at 0 fires once
                    // per countdown.
                    resizing--;
                    if(resizing == 0)
                    {
                        if(sprites[iconLayer] != null)
                        sprites[iconLayer].SetDrawLayer(0);//go to original draw layer
                        Vector3 pos = transform.position;
                        pos.z = startz;
                        transform.position = pos;//move it to original z position
                        resizing = -1;
                    }
                    i = 0;
                    
                     if(!matched && bobAnimate == true)
                     {               
                         if(animationLoop == -1)
                         {
                            // Each pass moves x 20% of the way to the rest scale and shrinks the z
                            // tilt by 40%; for example 1.4 becomes 1.32 then 1.256, until within
                            // 0.01 it snaps to the rest scale with no tilt.
                            if(Mathf.Abs(transform.localScale.x - scale.x) > 0.01f)
                            {
                                
                                 Vector3 localScale = transform.localScale;
                                 localScale.x = scale.x * 0.2f + (transform.localScale.x * .8f);
                                 transform.localScale = localScale;
                                 var rot = transform.rotation.eulerAngles.z *0.6f;
                                 
                                 Quaternion tempRotation = transform.rotation;
                                 Vector3 tempVect = tempRotation.eulerAngles;
                                 tempVect.z = rot;
                                 tempRotation.eulerAngles = tempVect;
                                 transform.rotation = tempRotation;
                                 
                                localScale = transform.localScale;
                                localScale.y = localScale.x;
                                transform.localScale = localScale;
                                 if(Mathf.Abs(transform.localScale.x - scale.x) <= 0.01f) //if it's close enough, snap back to its old scale
                                 {
                                    localScale = transform.localScale;
                                    localScale.x = scale.x;
                                    transform.localScale = localScale;
                                     rot = 0;
                                     
                                     tempRotation = transform.rotation;
                                     tempVect = tempRotation.eulerAngles;
                                     tempVect.z = rot;
                                     tempRotation.eulerAngles = tempVect;
                                     transform.rotation = tempRotation;
                                     
                                    localScale = transform.localScale;
                                    localScale.y = localScale.x;
                                    transform.localScale = localScale;
                                 }
                              }
                         }
                         // A one-degree rocking rotation, only for tiles whose life is exactly 0.
                         if(animationMode == 1 && life == 0)
                         {
                             //wobble tiles
                             rotation = Quaternion.Euler(0, 0, Mathf.Cos((GameBoard.GameTime + rotoffset) * 8.3f) * 1);
                             
                             transform.rotation = rotation;
                         }
                         // Skipped while a resize countdown runs so that ease-back is not
                         // overwritten.
                         if(animationMode == 2 && resizing < 1)//only animate if we aren't animating resizing to normal
                        {
                            //grow and shrink tiles
                            speed = 1;
                            if(GameBoard.MagicCount > 0.9999f)
                            speed = 1.5f;
                            Vector3 localScale = transform.localScale;
                            // Pulses between 1.15 and 1.45 times the rest width, faster once
                            // MagicCount reaches 1.
                            localScale.x = scale.x * (1.15f + Mathf.Abs(Mathf.Cos((GameBoard.GameTime * speed + rotoffset) * 3.5f)*0.3f));
                            transform.localScale = localScale;
                            
                            localScale = transform.localScale;
                            localScale.y = localScale.x;
                            transform.localScale = localScale;
                        }
                        //animation for hinted tiles
                  if(animationLoop > -1)
                    {
                        // Uses the wobble rotation if set this pass, otherwise identity, and holds
                        // the tile at 1.4 times its rest scale.
                        transform.rotation = rotation;
                        transform.localScale = scale * 1.4f;
                       sprites[iconLayer].zOrder.x = (Mathf.Cos((GameBoard.GameTime * 20) + rotoffset) * 0.0075f);
                        animationLoop += Time.deltaTime * 6 * 2;
                        // Counting from 1 at 12 per second, the limit of about 25.3 is reached
                        // after roughly two seconds, after which resizing = 20 eases the tile
                        // back.
                        if(animationLoop * 57 > 1440)
                        {
                            animationLoop = -1;
                            resizing = 20;
                            sprites[iconLayer].zOrder.x =0;
                        }
                    }
                }
            }
            }
            
            if(border)
            {
            Vector3 borderPosition = border.transform.position;
            // Keeps the border at a fixed depth behind the tile every frame.
            borderPosition.z = 7.9f;
            border.transform.position = borderPosition;
            }
        }
        else
        {
            if(drift)
            {
                // Game-over drift: spins a full turn per second and moves at a constant velocity.
                transform.Rotate(new Vector3(0, 0, 360 * Time.deltaTime));
            Vector3 pos = transform.position;
            pos.y += yvel * Time.deltaTime;
            transform.position = pos;
            pos = transform.position;
            pos.x += xvel * Time.deltaTime;
            transform.position = pos;
            }
            else
            {
                // Match or collect exit: grows 1% and loses 0.035 of upward speed each frame, so
                // the motion depends on frame rate.
                transform.localScale *= 1.01f;
                transform.Rotate(new Vector3(0, 0, 360 * Time.deltaTime));
                
            Vector3 pos = transform.position;
            pos.y += yvel * Time.deltaTime;
            transform.position = pos;
            
            yvel -= 0.035f;
            if(sprites[iconLayer] != null)
            sprites[iconLayer].SetDrawLayer(20);
            }
        }
    }
}
