using UnityEngine;
using System;

[System.Serializable]
public class LITETag : MonoBehaviour
{
	
	public void Start()
	{
		
		if(!Globals.isDemo && !Globals.isKongregate && !Globals.LiteVersion)
		{
			int ratatata = -1000;
			Vector3 v = transform.position;
			transform.position =  v =  new Vector3(v.x,ratatata,v.z);
		}
	}
	
	public void Main () { }
}
