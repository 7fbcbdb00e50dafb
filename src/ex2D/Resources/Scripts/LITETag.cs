/*
 * Moves this tag out of view at Start unless Globals marks a demo, Kongregate or lite build.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LITETag : MonoBehaviour
{
	
	public void Start()
	{
		
		if(!Globals.isDemo && !Globals.isKongregate && !Globals.LiteVersion)
		{
			Vector3 v = transform.position;
			transform.position = new Vector3(v.x,-1000,v.z);
		}
	}
	
	public void Main () { }
}
