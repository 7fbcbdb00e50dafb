using UnityEngine;

public class AutoZoom : MonoBehaviour
{
    public float defaultHeight = 480;
    public float defaultWidth = 800;

    public void Start () 
    {
        //this scales the gam so that 4:3 ratio phones don't have 16x9 sized buttons on the side.
        float baseRatio = defaultWidth / defaultHeight;//desired ratio of width to height.
        float screenWidth = Globals.ScreenWidth;//current values for if you didn't change resolution
        float screenHeight = Globals.ScreenHeight;
        float screenRatio = screenWidth / screenHeight;//current wdith to height
        float changeRatio = screenRatio / baseRatio;//the scale to multiply width by to bring it into line with the goal
        Vector3 tempScale = transform.localScale;
        // x / x is 1 for any nonzero x, so x becomes exactly changeRatio whatever its old value
        // was. A zero x gives NaN.
        tempScale.x = (transform.localScale.x / transform.localScale.x) * changeRatio;//apply the change
        transform.localScale = tempScale;
        tempScale = transform.localScale;
        // x is already changeRatio here, so y works out to its old value. For example, y 2 with
        // ratio 0.8 gives 2 / 0.8 * 0.8 = 2.
        tempScale.y = (transform.localScale.y / transform.localScale.x) * changeRatio;//apply the change
        transform.localScale = tempScale;
    }
}
