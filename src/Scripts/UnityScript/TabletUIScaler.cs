/*
 * Shrinks the object's local scale to 60% once, in Awake.
 */
using System;
[System.Serializable]
public class TabletUIScaler : UnityEngine.MonoBehaviour
{
	public TabletUIScaler() 
	{
	}
	public virtual void  Awake()
	{
		transform.localScale = transform.localScale * 0.6f;
	}
}
