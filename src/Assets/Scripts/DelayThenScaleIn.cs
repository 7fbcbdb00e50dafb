/*
 * Keeps a reference to its own transform from Awake. Because Start is a coroutine, the private
 * started flag is set only once delay seconds (4 by default) have passed.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DelayThenScaleIn : MonoBehaviour
{
    public Transform starttransform;
    public float delay = 4;
    private bool started;
    public bool Started;
    public void Awake()
    {
        starttransform = transform;
    }
    public IEnumerator Start()
    {
        yield return new WaitForSeconds(delay);
        started = true;
    }
    public void Update()
    {
    }
    public void Main()
    {
    }
}
