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
        float f1 = SideBar.GameAreaCentreX;
        Vector3 f2 = transform.position;
        f2.x = f1;
        transform.position = f2;
        float f3 = SideBar.GameAreaWidth;
        Vector3 f4 = transform.localScale;
        f4.x = f3;
        transform.localScale = f4;
    }

    public virtual void init2()
    {

        float fullsize = GameBoard.iconSize;

        float Height = Globals.ScreenHeight;
        float Width = Globals.ScreenWidth;


        startpos = GameBoard._boardStart;
        startpos.z = 19.0f;


		float yiouzh = Width/Height;
		Vector3 f = transform.localScale;
		f.z = yiouzh;
		transform.localScale = f;
		float tempyf = transform.localScale.y / Height;
		Vector3 f2 = transform.localScale;
		f2.y = tempyf;
		transform.localScale = f2;
		float tempyx = transform.localScale.z / Width;
		Vector3 f3 = transform.localScale;
		f3.z = tempyx;
		transform.localScale = f3;
        float tempyx2 = -transform.localScale.z;
		Vector3 f4 = transform.localScale;
		f4.x = tempyx2;
		transform.localScale = f4;
        transform.localScale = transform.localScale * fullsize;





        GameObject oh = GameObject.Find("GameBoard");
        GameBoard oho = (GameBoard)oh.GetComponent(typeof(GameBoard));

        float tempyi_z = transform.localScale.z * (GameBoard.levelWidth + 2) * 1.1f;
        Vector3 f5 = transform.localScale;
        f5.z = tempyi_z;
        transform.localScale = f5;
        float tempyi = transform.localScale.y * (GameBoard.levelHeight + 2) * 1.1f;
        Vector3 f6 = transform.localScale;
        f6.y = tempyi;
        transform.localScale = f6;
        float tempyj = -transform.localScale.z;
        Vector3 f7 = transform.localScale;
        f7.x = tempyj;
        transform.localScale = f7;


        endpos.z = 19.0f;
        transform.position = startpos;
    }


}
