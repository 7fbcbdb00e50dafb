using UnityEngine;

public class AttachToObjectOnStart : MonoBehaviour
{
    public GameObject Obj;

    public void Start () 
    {
            Obj = GameObject.Find("MagicCounter");//use the magic counter as a standard widget
            
            if(Obj)
            {
                
                // Parenting keeps the world position, so the object stays at the world origin
                // rather than moving onto the counter.
                transform.position =new Vector3(0,0,0);
                
                transform.parent = Obj.transform;//attach to it
            }
    }
}
