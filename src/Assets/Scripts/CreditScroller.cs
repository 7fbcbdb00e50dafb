/*
 * Scrolls the object upward at scrollSpeed units per second and loops it back when it reaches the
 * top.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class CreditScroller : MonoBehaviour
{
    public float scrollSpeed;
    public float starty;
    public float endy;
    
    public CreditScroller()
    {
        starty = (-1);
        endy = 7.7f;
    }
    public void Update()
    {
        var position = transform.position;
        position.y += Time.deltaTime * scrollSpeed;
        transform.position = position;
        // Movement is in world space but the limit is checked on local y. Once y passes endy (7.7
        // by default), it jumps back to starty (-1).
        if (!(transform.localPosition.y <= endy))
        {
            var localPosition = transform.localPosition;
            localPosition.y = starty;
            transform.localPosition = localPosition;
        }
    }
    public void Main()
    {
    }
}
