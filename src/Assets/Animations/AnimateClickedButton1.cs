using UnityEngine;

//this script animates a button when clicked.
public class AnimateClickedButton1 : MonoBehaviour
{
    public Vector3 targetScale;
    public Vector3 startScale;
    public float clickedTime;
    public float startz;
    public AudioClip ClickSound;

    //the message when clicked, from extend2D.
    public void OnClicked()
    {   
        // A clickedTime of zero means idle. A click during a running animation is ignored, so the
        // z shift and scale target are applied only once per animation.
        if(clickedTime == 0)
        { 
            // Saved before the z shift so that LateUpdate can put the button back at its exact
            // depth.
            startz = transform.position.z;
            //move the button in front of everything.
            GameObject.Find("MainGame").SendMessage("PlayClick");
            
            if(clickedTime == 0)
            {
                Vector3 temppos = transform.position;
                temppos.z -= 2;
                transform.position = temppos;
                // clickedTime doubles as the absolute end time of the animation.
                clickedTime = Time.time + 0.5f;//click this button for .5 of a second.
                targetScale = transform.localScale * 2;//scale up a bit.
            }
        }
    }

    //every start, get the default values.
    public void Start () {
        startScale = transform.localScale;
        targetScale = startScale;
        startz = transform.position.z;
    }

    //on every render frame, animate the button per frame.
    public void LateUpdate () 
    {   float frameTime = Time.deltaTime * 60;//a frame at sixty frames per second counts as one, use this to get a correct animation speed across all devices
        if(clickedTime > Time.time)//if we are supposed to animate this button...
        {       
            
            // At 60 fps frameTime is 1, so the scale closes 30% of the remaining gap each frame.
            // At 30 fps frameTime is 2, so it closes 60%.
            transform.localScale = (targetScale * (0.3f * frameTime)) + (transform.localScale * (1 - (0.3f * frameTime)));
            //this code might look a little weird, but that's because animating scale is a linear operation, as we normally lerp in fractions of two a quarter of the way, this doing this code using a time based operation is difficult. we have to use a fraction to get the velocity of the animation(0.3*frameTime)
            //and we have to use it again to get the length of the animation, (1-(0.3*frameTime)).
            //that way, no matter the duration of the old frame, it will use this new "fraction" to smoothly lerp.
            if(Mathf.Abs(targetScale.x - transform.localScale.x) < 0.1f)//if it's near done, scale back to normal, rather than wait for a lerp to finish, as lerping is infinite. :/
            {
                // The same target check runs each frame, so the button grows toward double size
                // and then eases back toward startScale.
                targetScale = startScale;
            }
        }
        // The clickedTime > 0 test stops an idle button from being reset every frame.
        if(clickedTime <= Time.time && clickedTime > 0)//when we are done this button, scale it back.
        {
            transform.localScale = startScale;
                Vector3 temppos = transform.position;
                temppos.z = startz;
            transform.position = temppos;
            //make sure we don't keep animating.
            clickedTime = 0;
        }
    }
}
