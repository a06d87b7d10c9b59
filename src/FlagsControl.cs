using UnityEngine;

public class FlagsControl : MonoBehaviour {
	public TheFlag[] Flags;
	void Awake(){
		Virtual.FlagsMain = this;
		foreach (TheFlag fl in Flags) {
			fl.position = fl.tr.position;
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
	public void ReturnFlag(PlayerTeam Team, bool Taked, PlayerTeam Winner){
		TheFlag f = null;
		if (Team == PlayerTeam.Red) {
			f = RedTeam;
		} else {
			f = BlueTeam;
		}
		f.Flag.UpdateFlag (true);
		if (Taked) {
			GameMode = Virtual.GameMode;
			GameMode.Flag.MakeWinner (Winner);
		}
	}
	public void RefindMaze(){
		if (Flags [0].MyMaze == null) {
			Transform[] cells = Virtual.Generator.CompletedSet.ToArray ();
			float dist = Mathf.Infinity;
			float newDist = dist;
			Cell MyCell = null;
			foreach (var item in Flags) {
				newDist = Mathf.Infinity;
				foreach (var item2 in cells) {
					dist = Vector3.Distance (item.position, item2.position);
					if (dist < newDist) {
						newDist = dist;
						MyCell = item2.GetComponent<Cell> ();
					}
				}
				item.MyMaze = MyCell;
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
