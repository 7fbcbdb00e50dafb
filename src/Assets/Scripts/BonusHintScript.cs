/*
 * A hint panel that pauses the board, shows a text and texture chosen by index, and slides
 * vertically toward targetPosy. ActivateHint fills the texts, sends onPause and brings the panel
 * to 0.5. DeactivateHint sets the target to 2 and sends onContinue, and Update destroys the panel
 * once it settles there.
 */
using UnityEngine;

[System.Serializable]
public class BonusHintScript : MonoBehaviour {
	[System.NonSerialized]
	public  static int hint=-1;
	public Texture[] BonusTexture;
	public string[] BonusText;
	public GameObject gameBoard;
	
	public float targetPosy=0.5f;
	
	public void Update(){
		float ldt = Time.deltaTime*60;
		// Easing is scaled by frame rate: at 60 fps the panel covers 10% of the remaining gap each
		// frame, so y 1.5 with target 0.5 becomes 1.4.
		float newy = targetPosy*(0.1f*ldt)  + (transform.position.y ) *(1-0.1f*ldt);
		
		Vector3 newPosition = gameObject.transform.position;
		newPosition.y = newy;
		gameObject.transform.position = newPosition;
		if((Mathf.Abs((targetPosy - transform.position.y))<.02f) && targetPosy >1 )
			Destroy(gameObject);
		// When the game is not running the hint is dismissed, and onContinue is sent again on
		// every such frame.
		if(!GameBoard.gameStarted)
			OnOKClicked();
	}
	
	public void OnOKClicked() {
		DeactivateHint();
	}
	
	public void ActivateHint(int id) {
		gameBoard = GameObject.Find("GameBoard");
		gameBoard.SendMessage("onPause");
		Start();
		targetPosy = 0.5f;
		
		BroadcastMessage("SetText",BonusText[id]);
		BroadcastMessage("OnSetTexture",BonusTexture[id]);
	}
	
	public void DeactivateHint() {
		targetPosy =2;
		gameBoard.SendMessage("onContinue");
	}
	
	public void ActivateBonusHint(int Bonus) {
		// Bonus codes start at 8, so bonus 8 shows text 0.
		ActivateHint(Bonus-8);
	}
	
	public void Start() {
		// BonusText must hold at least 22 entries, and indices 9 to 15 keep whatever the inspector
		// set.
		BonusText[0]="Tap a pudding to explode \nthe surrounding shapes.\n Save up bonus power\n for a bigger bang!";
		BonusText[1]="Tap a horizontal cracker \nto explode a row of shapes.\n\n More bonus power = more boom!";
		BonusText[2]="To remove an ice cube \nuse a matchstick,\n or line up two shapes \nwith a third icebound shape.";
		BonusText[3]="Tap a vertical cracker \nto destroy a column of shapes.\n\n Crazy!";
		BonusText[4]="Use a snowball to remove \nan ice pane anywhere on the grid.\n\n Very useful for hard-to-reach areas!";
		BonusText[5]="Tap a snowman to shatter \nsurrounding ice panes.\n\n Save up bonus power for a larger blast!";
		BonusText[6]="Use a star to explode\n a shape or ice cube\n anywhere on the grid.";
		BonusText[7]="What's in Santa's sack?\n\n Tap it to find out!";
		
		BonusText[8]="Remove thick ice\n by making a match over it.";
		
		BonusText[16]="Stuck?\n\n Tap Hint for a suggested move!";
		BonusText[17]="Nearly finished!\n\n Complete the level by making\n matches over all remaining ice panes.";
		BonusText[18]="The Bonus Power gauge is now full.\n\n The next bonus used\n will have double the power!";
	
		BonusText[19]="Sorry, the demo time-limit has expired.\n For more fun, levels and unlockable pictures please get the full version.";
		BonusText[20]="Well done,\n you have completed the demo!\n For more fun and levels,\n please get the full version.";
			
		BonusText[21]="Congratulations, you've unlocked a picture in the gallery! Tap My Gallery on the title screen to see it.";

		gameBoard = GameObject.Find("GameBoard");
	}

}
