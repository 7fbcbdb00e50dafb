/*
 * Builds the level-select map. Awake fills a table of pixel positions, and Start creates one
 * button per level up to a limit, placing each with GetCoords and parenting it to bkg. Start also
 * marks the button at NextLevel-1 as FurthestLevel and puts a sparkle on the button at MaxLevel-1.
 * Update then pulses FurthestLevel every frame, using the scale and buttonsize fields that Start
 * set. Awake must run before Start, because Start reads Coords through GetCoords.
 */
using System;
using UnityEngine;

[Serializable]
public class LevselectGenerate : MonoBehaviour {
	
	/// <summary>
	/// There are visited and unvisited button prefabs, and each has a Special variant. Start uses
	/// the Special variant for a level whose background id differs from the next level's.
	/// </summary>
	public GameObject prefab;
	public GameObject prefabSpecial;
	public GameObject prefabunvisited;
	public GameObject prefabunvisitedSpecial;
	
	/// <summary>
	/// This field is static, so it is shared by every instance. Start recomputes it from
	/// Globals.aspect, and Update reads it for the pulse.
	/// </summary>
	[NonSerialized]
	public static float buttonsize = 0.3f;
	
	/// <summary>
	/// Holds the base scale of the FurthestLevel button, which Update multiplies to make the pulse.
	/// </summary>
	public Vector3 scale;
	public GameObject FurthestLevel;
	public GameObject SparklePrefab;
	public GameObject Sparkle;
	public GameObject bkg;
	/// <summary>
	/// Holds map positions in pixels for 100 entries. GetCoords turns them into offsets from this
	/// object.
	/// </summary>
	public Vector2[] Coords = new Vector2[100];
	public exSpriteFont LevelText;
	
	/// <summary>
	/// Entry 0 is replaced with (70,600) on non-tablet builds after the table is filled.
	/// </summary>
	public virtual void Awake(){
		Coords[0] = new Vector2(72,617);
		Coords[1] = new Vector2(95,581);
		Coords[2] = new Vector2(119,566);
		Coords[3] = new Vector2(158,563);
		Coords[4] = new Vector2(190,540);
		Coords[5] = new Vector2(223,548);
		Coords[6] = new Vector2(255,562);
		Coords[7] = new Vector2(298,563);
		Coords[8] = new Vector2(328,539);
		Coords[9] = new Vector2(357,520);
		Coords[10] = new Vector2(371,540);
		Coords[11] = new Vector2(385,561);
		Coords[12] = new Vector2(410,566);
		Coords[13] = new Vector2(433,552);
		Coords[14] = new Vector2(435,526);
		Coords[15] = new Vector2(422,504);
		Coords[16] = new Vector2(394,486);
		Coords[17] = new Vector2(387,458);
		Coords[18] = new Vector2(371,447);
		Coords[19] = new Vector2(348,445);
		Coords[20] = new Vector2(324,445);
		Coords[21] = new Vector2(300,442);
		Coords[22] = new Vector2(277,436);
		Coords[23] = new Vector2(254,429);
		Coords[24] = new Vector2(233,421);
		Coords[25] = new Vector2(213,410);
		Coords[26] = new Vector2(189,392);
		Coords[27] = new Vector2(159,360);
		Coords[28] = new Vector2(118,378);
		Coords[29] = new Vector2(95,363);
		Coords[30] = new Vector2(109,339);
		Coords[31] = new Vector2(133,321);
		Coords[32] = new Vector2(159,310);
		Coords[33] = new Vector2(186,302);
		Coords[34] = new Vector2(213,296);
		Coords[35] = new Vector2(238,294);
		Coords[36] = new Vector2(273,292);
		Coords[37] = new Vector2(316,291);
		Coords[38] = new Vector2(351,290);
		Coords[39] = new Vector2(384,288);
		Coords[40] = new Vector2(412,274);
		Coords[41] = new Vector2(405,242);
		Coords[42] = new Vector2(379,221);
		Coords[43] = new Vector2(350,208);
		Coords[44] = new Vector2(321,198);
		Coords[45] = new Vector2(294,189);
		Coords[46] = new Vector2(258,178);
		Coords[47] = new Vector2(229,157);
		Coords[48] = new Vector2(231,134);
		Coords[49] = new Vector2(252,118);
		Coords[50] = new Vector2(281,111);
		Coords[51] = new Vector2(310,108);
		Coords[52] = new Vector2(339,109);
		Coords[53] = new Vector2(370,114);
		Coords[54] = new Vector2(399,123);
		Coords[55] = new Vector2(428,133);
		Coords[56] = new Vector2(455,143);
		Coords[57] = new Vector2(480,151);
		Coords[58] = new Vector2(515,154);
		Coords[59] = new Vector2(552,151);
		Coords[60] = new Vector2(579,142);
		Coords[61] = new Vector2(606,133);
		Coords[62] = new Vector2(632,124);
		Coords[63] = new Vector2(660,121);
		Coords[64] = new Vector2(685,123);
		Coords[65] = new Vector2(710,129);
		Coords[66] = new Vector2(732,140);
		Coords[67] = new Vector2(748,158);
		Coords[68] = new Vector2(755,183);
		Coords[69] = new Vector2(752,210);
		Coords[70] = new Vector2(752,236);
		Coords[71] = new Vector2(781,252);
		Coords[72] = new Vector2(817,267);
		Coords[73] = new Vector2(832,290);
		Coords[74] = new Vector2(818,309);
		Coords[75] = new Vector2(793,311);
		Coords[76] = new Vector2(763,306);
		Coords[77] = new Vector2(731,296);
		Coords[78] = new Vector2(700,290);
		Coords[79] = new Vector2(675,292);
		Coords[80] = new Vector2(652,300);
		Coords[81] = new Vector2(636,315);
		Coords[82] = new Vector2(625,335);
		Coords[83] = new Vector2(623,356);
		Coords[84] = new Vector2(630,377);
		Coords[85] = new Vector2(650,401);
		Coords[86] = new Vector2(683,416);
		Coords[87] = new Vector2(714,419);
		Coords[88] = new Vector2(747,416);
		Coords[89] = new Vector2(778,409);
		Coords[90] = new Vector2(807,405);
		Coords[91] = new Vector2(838,406);
		Coords[92] = new Vector2(870,417);
		Coords[93] = new Vector2(893,438);
		Coords[94] = new Vector2(903,470);
		Coords[95] = new Vector2(897,505);
		Coords[96] = new Vector2(882,533);
		Coords[97] = new Vector2(863,559);
		Coords[98] = new Vector2(832,582);
		Coords[99] = new Vector2(796,600);				
		
		// tablet support
		if(!Globals.isTablet)
			Coords[0] = new Vector2(70,600);
	}
	
	/// <summary>
	/// Maps a level index to an offset by dividing the pixel position by 768 and shifting it. For
	/// example, on a tablet, id 0 uses (72,617): x = 72/768 - 0.665 ≈ -0.571, and y = 1 - (617/768
	/// - 0.5) - 1 ≈ -0.303.
	/// </summary>
	public virtual Vector2 GetCoords (int id) {
		
		// Non-tablet builds use every other entry, so id 49 reads Coords[98]. Here id must stay
		// below 50 to remain inside the 100-entry table.
		if(!Globals.isTablet)
			id *= 2;
		
		float tabletscale = 1;
		
		float x = Coords[id].x/768 * tabletscale - 0.665f;
		float y = 1 - (Coords[id].y/768 - 0.5f) * tabletscale;
		return new Vector2(x,y - 1);
	}
	
	/// <summary>
	/// Creates and places all the level buttons once, and sets up FurthestLevel, scale and Sparkle
	/// for Update and OnDestroy.
	/// </summary>
	public virtual void Start() {
		MainGame.GetUnlockedLevels();
		
		// The button size is 0.05625 × aspect. For example, at aspect 4/3 it is 0.075, and on
		// non-tablet builds that becomes 0.09.
		buttonsize = 0.225f/4f*Globals.aspect;
		
		if(!Globals.isTablet)
			// adjust size
			buttonsize *= 1.2f;
		
		// The clamp keeps the highlighted button within the levels that are unlocked.
		if(MainGame.NextLevel > MainGame.UnlockedLevels)
			MainGame.NextLevel = MainGame.UnlockedLevels;

		float xpos = 1.6666666f;
		
		float ScreenWidth = Globals.ScreenWidth;
		float ScreenHeight = Globals.ScreenHeight;
		float aspect = ScreenWidth / ScreenHeight;
		// For example, aspect 1.0 gives 1.0/1.667 × 0.9 = 0.54, while aspect 4/3 gives 0.72, which
		// is capped to 0.65.
		float str = aspect / xpos*0.9f;
		if (str > 0.65f) str = 0.65f;
			
		float offset = -0.75f * str;
		
		float offsetY = 0.25f;
		float tmpoffset = offset;
		float tmpoffsetY = offsetY;
		
		int maxlevel = MainGame.UnlockedLevels;
		
		float spacing = 0.15f;
		int spaces = 11;
		
		// In demo builds, one row holds every unlocked level. On Kongregate, exactly 20 buttons
		// are shown and shifted up by 0.0825.
		if(Globals.isDemo){
			
			spaces = MainGame.UnlockedLevels;
			maxlevel = MainGame.UnlockedLevels;
			spacing = 0.165f;
			
			offsetY =0;
			if(Globals.isKongregate)
			{
				offsetY = 0.0825f;
				maxlevel = 20;
			}
			else
			{
				offsetY = 0f;
			}
				tmpoffsetY = offsetY;
		}
		
		for (int i = 0; i < maxlevel; i++) {
			GameObject visited = prefab;
			GameObject unvisited = prefabunvisited;
			// A button gets the Special prefab when the background changes after its level.
			if(MainGame.GetBackgroundId(i) != MainGame.GetBackgroundId(i+1))
			{
				visited = prefabSpecial;
				unvisited = prefabunvisitedSpecial;
			}
			GameObject level = null;
			if (i < MainGame.MaxLevel) // max level is the maximum level reached so far, independent of the other levels
			{
				
				level = (GameObject)Instantiate(visited, transform.position, Quaternion.identity);
				
							
				// The button for NextLevel-1 becomes FurthestLevel. It is enlarged 1.3× and moved
				// 0.1 nearer in z.
				if (i == MainGame.NextLevel - 1)
				{
					FurthestLevel = level;

					scale = level.transform.localScale * str;
					level.transform.localScale = level.transform.localScale * 1.3f;

					var pos = level.transform.position;
					
					// move up scale + z
					
					pos.z -= 0.1f;
					
					level.transform.position = pos;
				}
			}
			else {
				
				level = (GameObject)Instantiate(unvisited, transform.position, Quaternion.identity);
			}
			
			level.transform.rotation = Quaternion.identity;
			
			var xpos1 = level.transform.position; xpos1.x = transform.position.x + offset + (i % spaces) * spacing * str; level.transform.position = xpos1;
			
			var pos1 = level.transform.position;
			
			// move up 1z
			
			pos1.z = transform.position.z - 1;
			
			level.transform.position = pos1;
			
			var pos2 = level.transform.position;
			
			// move to its row
			
			pos2.y = pos2.y + offsetY - i / spaces * spacing * str;
			
			level.transform.position = pos2;
			
			// The children of each button receive the 1-based level number through SetValue.
			level.BroadcastMessage("SetValue", i+1);
			
			level.transform.parent = this.gameObject.transform;
			
			// scale 
			level.transform.localScale = level.transform.localScale * str * buttonsize;
			
			// give buttons the right depth relative to camera
			level.transform.position = this.gameObject.transform.position + (Vector3)GetCoords(i);
			
			// Regular buttons sit at z 15. Update sets FurthestLevel to 14.8, slightly ahead of
			// them.
			var pos3 = level.transform.position; pos3.z = 15; level.transform.position = pos3;
			
			if(i == MainGame.MaxLevel-1)
			{
				// The sparkle is placed 0.02 left of the furthest reached level, at z -1000. It is
				// created without a parent.
				Sparkle = (GameObject)Instantiate(SparklePrefab,level.transform.position+new Vector3(-0.02f,0,0),Quaternion.identity);
				
				var pos4 = Sparkle.transform.position; pos4.z = -1000; Sparkle.transform.position = pos4;
			}
			
			// Reparenting to bkg makes the background rescale below apply to every button.
			level.transform.parent = bkg.transform;
			
			// Recomputes scale from the button's final local scale, so Update's pulse starts from
			// the size it was placed at.
			if (i == MainGame.NextLevel - 1)
				scale = level.transform.localScale * str;
		}
		
		// Rescales the background so it is unchanged at aspect 4/3. At 16/9 it grows by 4/3.
		bkg.transform.localScale = bkg.transform.localScale / (4f/3f) * Globals.aspect;
		
		LevelText.text = "Level " + MainGame.NextLevel;
		
		// Non-tablet and Nook builds squash the background to 95% height and push it 0.03 back in
		// z.
		if(!Globals.isTablet || Globals.NookBuild)
		{
			var bkgScale = bkg.transform.localScale; bkgScale.y *= 0.95f; bkg.transform.localScale = bkgScale;
			
			var bkgPosition = bkg.transform.localPosition; bkgPosition.z += 0.03f; bkg.transform.localPosition = bkgPosition;
		}
	}
	
	/// <summary>
	/// The sparkle is not a child of this object, so it has to be destroyed explicitly.
	/// </summary>
	public virtual void OnDestroy() {
		Destroy(Sparkle);
	}
	
	public virtual void Update() {
		
		// Resets MainGame.inDialog to 0 on every frame while this screen exists.
		MainGame.inDialog = 0;
		// The scale factor 3 + 0.5·sin(6t) swings between 2.5 and 3.5 about once a second.
		if (FurthestLevel) {
			// pulse the next level's button
			FurthestLevel.transform.localScale = scale * (3 + Mathf.Sin(Time.time * 6 ) * 0.5f) * buttonsize;
			var pos = FurthestLevel.transform.position; pos.z = 14.8f; FurthestLevel.transform.position = pos;
		}

	}
	
	public virtual void Main () {
	}
}
