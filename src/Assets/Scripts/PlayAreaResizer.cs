/*
 * Fits the play-area backdrop to the game. Start's init centres it on the sidebar-defined area and
 * sets its width. init2 instead sizes it to the board grid and moves it to the board start at z =
 * 19.
 */
using UnityEngine;

public class PlayAreaResizer : MonoBehaviour
{
    public Vector3 startpos;
    public Vector3 endpos;


    // Use this for initialization
    public virtual void Start()
    {
        init();
    }


    public virtual void init()
    {
        Vector3 f2 = transform.position;
        f2.x = SideBar.GameAreaCentreX;
        transform.position = f2;
        Vector3 f4 = transform.localScale;
        f4.x = SideBar.GameAreaWidth;
        transform.localScale = f4;
    }

    public virtual void init2()
    {

        float fullsize = GameBoard.iconSize;

        float Height = Globals.ScreenHeight;
        float Width = Globals.ScreenWidth;


        startpos = GameBoard._boardStart;
        startpos.z = 19.0f;


		Vector3 f = transform.localScale;
		// The next steps leave z = 1/Height and y divided by Height, and mirror x as -z; all are
		// then multiplied by the icon size.
		f.z = Width/Height;
		transform.localScale = f;
		Vector3 f2 = transform.localScale;
		f2.y /= Height;
		transform.localScale = f2;
		Vector3 f3 = transform.localScale;
		f3.z /= Width;
		transform.localScale = f3;
		Vector3 f4 = transform.localScale;
		f4.x = -f4.z;
		transform.localScale = f4;
        transform.localScale = transform.localScale * fullsize;





        GameObject gameBoardObject = GameObject.Find("GameBoard");
        GameBoard gameBoardScript = (GameBoard)gameBoardObject.GetComponent(typeof(GameBoard));

        Vector3 f5 = transform.localScale;
        // The +2 adds a one-cell border on each side and 1.1 adds a 10% margin; a board 8 wide
        // scales z by 11.
        f5.z = f5.z * (GameBoard.levelWidth + 2) * 1.1f;
        transform.localScale = f5;
        Vector3 f6 = transform.localScale;
        f6.y = f6.y * (GameBoard.levelHeight + 2) * 1.1f;
        transform.localScale = f6;
        Vector3 f7 = transform.localScale;
        f7.x = -f7.z;
        transform.localScale = f7;


        endpos.z = 19.0f;
        transform.position = startpos;
    }


}
