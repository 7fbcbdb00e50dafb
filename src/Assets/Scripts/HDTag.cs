using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class HDTag : UnityEngine.MonoBehaviour
{
    public virtual void Start()
    {
        bool isTrue = true;
        if (!Globals.isTablet || Globals.isKongregate == isTrue)
        {
            int hide = -1000;
            UnityEngine.Vector3 hiddenPosition = this.transform.position;
            hiddenPosition.y = hide;
            this.transform.position = hiddenPosition;
        }
        if (!Globals.isDemo || Globals.isKongregate == isTrue)
        {
            float t = this.transform.position.x + 0.4f;
            UnityEngine.Vector3 shiftedPosition = this.transform.position;
            shiftedPosition.x = t;
            this.transform.position = shiftedPosition;
        }
    }
    public virtual void Main()
    {
    }
}
