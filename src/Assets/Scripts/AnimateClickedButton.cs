using UnityEngine;

//this script animates a button when clicked.
public class AnimateClickedButton : MonoBehaviour
{
    public Vector3 targetScale;
    public Vector3 startScale;
    public float clickedTime;
    public float startz;
    public AudioClip ClickSound;
    public Vector3 lastScale;
    public bool hideInMenu;
    public Texture PressedTexture;
    public Texture UnpressedTexture;
    public Vector3 originalPosition;
    public bool twitchClick = false;
    public bool PlayClick = true;

    //the message when clicked, from extend2D.
    public void OnClicked()
    {   
        // clickedTime 0 means idle. A repeat click before Unclick skips the nudge and sound but
        // still swaps the texture and schedules another Unclick.
        if(clickedTime == 0)
        {
            originalPosition = transform.localPosition;
            // The local position is stored first, so Unclick can undo the world-space nudge.
            if(twitchClick)
                transform.position = transform.position + new Vector3(0.0025f, -0.0025f, 0);
            //the original position of the button, the button will be animated from here.
            GameObject mainGameObj = GameObject.Find("MainGame");
            if(mainGameObj && PlayClick)
                mainGameObj.SendMessage("PlayClick");
                
            
            clickedTime = Time.time + 0.5f;//click this button for .5 of a second.
        }
        
        if(PressedTexture)
            renderer.material.mainTexture = PressedTexture;
        Invoke("Unclick", 0.25f);
    }

    public void Unclick()
    {
        if(UnpressedTexture)
            renderer.material.mainTexture = UnpressedTexture;
            
        clickedTime = 0;//can be clicked after no longer being clicked
        // The restore happens only when the stored local y is non-zero.
        if(originalPosition.y != 0 && twitchClick)
            transform.localPosition = originalPosition;
    }

    public void Awake () 
    {
        startScale = transform.localScale;
        targetScale = startScale;
        startz = transform.position.z;//set initial values for variables
        lastScale = startScale;
        // Sets the unpressed texture and an idle clickedTime from the start.
        Unclick();

    }

    public void _LateUpdate()
    {
    //hack to not block mouse clicks at beginning of the game.
        if(hideInMenu && !GameBoard.gameStarted)
        {       Vector3 temppos = transform.position;
                // Moved to z -1000 while in the menu. startz from Awake brings it back once the
                // game starts.
                temppos.z = -1000;
            transform.position = temppos;//if we are in the menu, hide buttons that just redirect players to other parts of the game.
        }
        else if(hideInMenu)//fix startz.
        {       Vector3 temppos2 = transform.position;
                temppos2.z = startz;
            transform.position = temppos2;//if not, then make it accessible.
        }
    }
}
