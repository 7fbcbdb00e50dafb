/*
 * Reads the Globals flags once in Start: moves this object to y -1000 unless isTablet is set and
 * isKongregate is not, and shifts it 0.4 right unless isDemo is set and isKongregate is not.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class HDTag : UnityEngine.MonoBehaviour
{
    public virtual void Start()
    {
        if (!Globals.isTablet || Globals.isKongregate)
        {
            UnityEngine.Vector3 hiddenPosition = this.transform.position;
            hiddenPosition.y = -1000;
            this.transform.position = hiddenPosition;
        }
        if (!Globals.isDemo || Globals.isKongregate)
        {
            UnityEngine.Vector3 shiftedPosition = this.transform.position;
            shiftedPosition.x += 0.4f;
            this.transform.position = shiftedPosition;
        }
    }
    public virtual void Main()
    {
    }
}
