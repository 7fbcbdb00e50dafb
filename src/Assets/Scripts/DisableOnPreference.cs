/*
 * Destroys the object at start when the PlayerPrefs integer stored under the key Preference equals
 * the equals field. A missing key reads as 0.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class DisableOnPreference : MonoBehaviour
{
    public string Preference;
    public int equals;
    public DisableOnPreference()
    {
    }
    public void Start()
    {
        if (PlayerPrefs.GetInt(Preference) == equals)
            UnityEngine.Object.Destroy(gameObject);
    }
    public void Main()
    {
    }
}
