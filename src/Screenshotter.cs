/*
 * Holds a resolution multiplier setting; Update does nothing.
 */
using UnityEngine;
using GooglePlayGames;

public class Screenshotter : MonoBehaviour {

	public int screenshotResMultiplier = 1;
	
	void Update () {
	
	}
}
