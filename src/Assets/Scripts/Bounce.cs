/*
 * Bounces the object away from its start local position by the absolute sine of game time, so
 * offsets only go one way. Each bounce lasts 1/Speed units of GameTime, which is 0.25 at Speed 4.
 */
using UnityEngine;

[System.Serializable]
public class Bounce : MonoBehaviour {

	private Vector3 start;
	
	public float BounceY;
	public float BounceX;
	public float Speed = 4;
		// Initialization
	public void Start () {
		start = transform.localPosition;
	}
	
	// Update 
	public void Update () {
		float shake = Mathf.Abs(Mathf.Sin(GameBoard.GameTime*Speed*3.141f));
		
		float BounceAmountx = shake  * BounceX;
		float BounceAmounty = shake * BounceY;

		float newX = start.x + BounceAmountx;
		Vector3 newPosition = transform.localPosition;
		newPosition.x=newX;
		transform.localPosition=newPosition;
		float newY = start.y + BounceAmounty;
		newPosition = transform.localPosition;
		newPosition.y=newY;
		transform.localPosition=newPosition;
			
	}
}
