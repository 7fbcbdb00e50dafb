/*
 * Removes the object when IAP.ProductOwned reports product 0 on a non-tablet device, or product 2
 * or 3 on any device.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DestroyMGButton : MonoBehaviour
{
    public DestroyMGButton()
    {
    }
    public void Start()
    {
        if (IAP.ProductOwned(0) && !Globals.isTablet)
            UnityEngine.Object.Destroy(gameObject);
        if (IAP.ProductOwned(2))
            UnityEngine.Object.Destroy(gameObject);
        if (IAP.ProductOwned(3))
            UnityEngine.Object.Destroy(gameObject);
    }
    /// <summary>
    /// Repeating the check on every physics step removes the object as soon as a purchase is
    /// recorded while it exists.
    /// </summary>
    public void FixedUpdate()
    {
        if (IAP.ProductOwned(0) && !Globals.isTablet)
            UnityEngine.Object.Destroy(gameObject);
        if (IAP.ProductOwned(2))
            UnityEngine.Object.Destroy(gameObject);
        if (IAP.ProductOwned(3))
            UnityEngine.Object.Destroy(gameObject);
    }
    public void Main()
    {
    }
}
