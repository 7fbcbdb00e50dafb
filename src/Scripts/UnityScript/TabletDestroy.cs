/*
 * On non-tablets it shifts local position by Move and scales each axis by Scale; the object then
 * survives only on a non-tablet with aspect at most 1.5.
 */
using System;
[System.Serializable]
public class TabletDestroy : UnityEngine.MonoBehaviour
{
	public UnityEngine.Vector3 Move;
	public UnityEngine.Vector3 Scale;
	public TabletDestroy() 
	{
	}
	public virtual void  Awake()
	{
		if (!(Globals.isTablet)) {
			transform.localPosition = transform.localPosition + Move;
			UnityEngine.Vector3 scale = transform.localScale;
			scale.x = scale.x * Scale.x;
			scale.y = scale.y * Scale.y;
			scale.z = scale.z * Scale.z;
			transform.localScale = scale;
		}
		if (!(Globals.aspect <= 1.5f))
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
		if (Globals.isTablet) UnityEngine.Object.Destroy(this.gameObject);
	}
}
