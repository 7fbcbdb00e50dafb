/*
 * A board tile that holds life and per-layer sprites and can create its own icon sprite. When
 * StartSpriteID is 0 or above, Start asks the icon layer's SpriteManager for a sprite and selects
 * that frame. SetFrame and SetUVs then move it through a strip of square cells TileWidth wide. Hit
 * lowers life and reports when it reaches -1, OnMatched clears every layer and schedules
 * destruction, and OnDestroy releases all 16 sprite slots.
 */
using UnityEngine;

[System.Serializable]
public class BasicTile3DGoal : MonoBehaviour {
	public int iconLayer = 4;
	
	public int life;
	public int StartSpriteID = -1;
	public Vector2 position;
	public Vector2 switchingTo;
	public int id;
	public bool locked;
	public bool stuck;
	
	public float onMatchedLife = 1.5f;
	public GameObject onMatchedParticles;
	public GameObject onMatchedParticles2;
	public GameObject onMatchedIceBlock;
	
	public Vector3 scale;

	private float IconActualSize;
	
	private float rotoffset;


	// tile state variables
	public int iceLayer = 2;
	public bool isIce;
	public bool bobAnimate = true;
	public bool magical;
	
	public int TileWidth = 90;
	
	public Sprite[] sprites = new Sprite[16];

	public Color startcolour;

	private bool initialised = false;
	
	public bool matched;
	
	// Use this for initialization
	public void Start () {
		if (StartSpriteID > -1) {
				// The sprite is created for this object on the icon layer's manager, which must
				// already exist in GameBoard.spriteLayers and be a SpriteManager.
				sprites[iconLayer] = ((SpriteManager)GameBoard.spriteLayers[iconLayer]).AddSprite(gameObject, 1, 1, 0, TileWidth, TileWidth, TileWidth, false);
				SetFrame(iconLayer, StartSpriteID);
		}
	}
	
	public void SetId( int i ) {
		id = i;
	}
	
	public void SwitchTo( Vector2 vector ) {
		switchingTo = vector;
	}
	
	public void SetLife( int i ) {
		life = i;
	}
	
	public int GetLife() {
		return life;
	}
	
	/// <summary>
	/// Only a hit that ends at exactly -1 returns true. Overkill is clamped so life lands on -1,
	/// and life already below 0 is ignored.
	/// </summary>
	public bool Hit( int damage ) {
		if (life > -1) {
			if (life >= 0 && (life - damage) < 0) {
				// we have hit a life number that should exist, always round to 1 if we are close
				damage = 1;
				life = 0;
			}

			life -= damage;
			if (isIce) {
				for( int j = 0; j < GameBoard.numSpriteLayers; j++ ) {
					// Ice frames here are 66-unit cells: life 0 after the hit gives u = 66.
					if (life > -2)
						SetUVs( j, (life + 1) * 66, 66, 66, 66);
				}
			} else {
				if (life < 1 && life + damage > 0) {
					// only remove the ice if we hit this through a switch
					if (!isIce) ClearSprite( iconLayer + 1 );

					// add on matched particles
					if (onMatchedIceBlock)  {
						GameObject go = (GameObject)Instantiate(onMatchedIceBlock, transform.position + new Vector3(0, 0, -5), Quaternion.identity);
					}
				}
			}

			if (life == -1) {
				if (onMatchedParticles) {
					GameObject go = (GameObject)Instantiate(onMatchedParticles, transform.position, Quaternion.identity);
					Destroy(go, 2);
					go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 1);
				}
				return true;
			} else {
				if (onMatchedParticles2) {
					GameObject go = (GameObject)Instantiate(onMatchedParticles2, transform.position, Quaternion.identity);
					Destroy(go, 2);
					go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 1);
				}
				return false;
			}
			
		} else return false;
	}
	
	public void SetUVs(int layer, int u1, int v1, int uvwidth, int uvheight) {
		if (sprites[layer] != null)
			sprites[layer].SetUVs(u1, v1, uvwidth, uvheight);
	}

	public void Awake () {
		// scale up the requested size so that it fits on the screen
		Vector3 newScale = transform.localScale;
		newScale.x = GameBoard.icon3DWidth;
		newScale.y = GameBoard.icon3DHeight;
		transform.localScale = newScale;
		scale = transform.localScale;
	}
	
	public void OnMatched() {
		if (!isIce) {
			matched = true;
			foreach( Transform item in transform )
				Destroy(item.gameObject);
			ClearSprite(0);

			// All layers, including the icon layer, are released here.
			for( int i = 0; i < GameBoard.numSpriteLayers; i++ )
				ClearSprite( i );
			
			if (onMatchedParticles) {
				GameObject go = (GameObject)Instantiate(onMatchedParticles, transform.position, Quaternion.identity);
				Destroy(go, 5.0f);
				go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 1);
			}
			if (GameBoard.gameStarted)
				Destroy (gameObject, onMatchedLife) ;
			else
				Destroy (gameObject, 0) ;
		}
	}
	
	public void SetFrame(int layer, int id) {
		// Frames sit side by side: id 3 with TileWidth 90 gives u = 270 and v = 90, a 90 by 90
		// cell.
		SetUVs (layer, id * TileWidth, TileWidth, TileWidth, TileWidth);
	}
	
	public void SetSprite(int layer, Sprite sprite) {
		sprites[layer] = sprite;
	}

	public void ClearSprite( int i ) {
		if (sprites[i] != null) {
			sprites[i].Destroy();
			sprites[i] = null;
		}
	}
	
	public void OnDestroy() {
		// Clears all 16 slots, whatever GameBoard.numSpriteLayers is.
		for (int i=0; i<16; i++)
			ClearSprite(i);
	}
}
