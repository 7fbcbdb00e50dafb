using System;
[System.Serializable]
public class TabletUIScaler : UnityEngine.MonoBehaviour
{
	public TabletUIScaler() 
	{
	}
	public virtual void  Awake()
	{
		float scale = 0.6f;
		transform.localScale = transform.localScale * scale;
	}
}
