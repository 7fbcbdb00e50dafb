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
        var num = transform.position.y + Time.deltaTime * scrollSpeed;
        var position = transform.position;
        var num2 = num;
        var position2 = position;
        position2.y = num2;
        transform.position = position2;
        if (!(transform.localPosition.y <= endy))
        {
            var num3 = starty;
            var localPosition = transform.localPosition;
            var num4 = num3;
            var localPosition2 = localPosition;
            localPosition2.y = num4;
            transform.localPosition = localPosition2;
        }
    }
    public void Main()
    {
    }
}
