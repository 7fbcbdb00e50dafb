/*
 * Passes OnClicked on to TargetObject, with no error when nothing there handles it.
 */
using UnityEngine;

public class OnClickResponder : MonoBehaviour
{

    public GameObject TargetObject;

    public virtual void OnClicked()
    {
        if (TargetObject)
            TargetObject.SendMessage("OnClicked", 0, SendMessageOptions.DontRequireReceiver);

    }


}
