/*
 * Shows the game mode's remaining time as minutes:seconds once a second, after waiting for the
 * mode to exist.
 */
using Photon;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimeShow : MonoBehaviour {
	public Text Time;
	WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
	GameModeType GameMode{ get { return Virtual.GameMode;} }
	System.Collections.IEnumerator Start(){
		while (Virtual.GameMode == null) {
			yield return endFrame;
		}
		InvokeRepeating ("NoUpdate", 1.1f, 1f);
	}
	void NoUpdate () {
		// Seconds are not zero-padded; for example 125 shows as 2:5.
		Time.text = "" + GameMode.EndTime / 60 + ":" + GameMode.EndTime % 60;
	}
}
