/*
 * Component with an empty Update that holds no state.
 */
using UnityEngine;

[System.Serializable]
public class BoardAnim : MonoBehaviour {
	
	public void Update () {}
}
