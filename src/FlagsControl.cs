/*
 * Owns the two team flags, with index 0 as Red and index 1 as Blue. On Awake it registers itself
 * globally and records each flag's start position. Every second, RefindMaze links each flag to its
 * nearest generated maze cell until the red flag has one. ReturnFlag resets a flag and, when it
 * scored, credits the capture to the winning team through the game mode.
 */
using UnityEngine;

public class FlagsControl : MonoBehaviour {
	public TheFlag[] Flags;
	void Awake(){
		Virtual.FlagsMain = this;
		foreach (TheFlag flag in Flags) {
			flag.position = flag.tr.position;
		}
	}
	void Start(){
		InvokeRepeating ("RefindMaze", 1f, 1f);
	}
	public TheFlag RedTeam {
		get{ return Flags [0];}
		set{ Flags [0] = value;}
	}
	public TheFlag BlueTeam{
		get{ return Flags [1];}
		set{ Flags [1] = value;}
	}
	GameModeType GameMode;
	public void ReturnFlag(PlayerTeam Team, bool scored, PlayerTeam Winner){
		TheFlag flag = null;
		// Any team other than Red resets the blue flag.
		if (Team == PlayerTeam.Red) {
			flag = RedTeam;
		} else {
			flag = BlueTeam;
		}
		flag.Flag.UpdateFlag (true);
		if (scored) {
			GameMode = Virtual.GameMode;
			GameMode.Flag.MakeWinner (Winner);
		}
	}
	public void RefindMaze(){
		// Only the red flag's link is checked; once it is set, the search stops for both flags.
		if (Flags [0].MyMaze == null) {
			Transform[] cells = Virtual.Generator.CompletedSet.ToArray ();
			float dist = Mathf.Infinity;
			float nearestDist = dist;
			Cell nearestCell = null;
			foreach (var flag in Flags) {
				nearestDist = Mathf.Infinity;
				foreach (var cell in cells) {
					// Distance is measured from the start position stored on Awake, not the flag's
					// current transform.
					dist = Vector3.Distance (flag.position, cell.position);
					if (dist < nearestDist) {
						nearestDist = dist;
						nearestCell = cell.GetComponent<Cell> ();
					}
				}
				flag.MyMaze = nearestCell;
			}
		}
	}
}
[System.Serializable]
public class TheFlag{
	public Transform tr;
	public Vector3 position;
	public FlagControl Flag;
	public PlayerTeam FlagTeam;
	public Cell MyMaze;
}
