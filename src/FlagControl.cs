using UnityEngine;

/// <summary>
/// A team's flag at its base. On the server, an enemy tank without a flag takes it; a carrier
/// touching its own team's flag at home scores and the carried flag goes home.
/// </summary>
public class FlagControl : MonoBehaviour {
	public PlayerTeam Team;
	public GameObject Model;
	public bool FlagHas = true;
	public void UpdateFlag(bool has){
		FlagHas = has;
		Model.SetActive (has);
	}
	void OnTriggerEnter(Collider col){
		if (!Virtual.isServer || !FlagHas || col.tag != "Player") {
			return;
		}
		TankController tank = col.GetComponentInParent<TankController> ();
		PlayerTeam carried = tank.FlagController.FlagTeam;
		if (carried == PlayerTeam.None && tank.MyPlayer.Team != Team) {
			tank.FlagController.FlagTeam = Team;
			UpdateFlag (false);
		} else if (carried != PlayerTeam.None && tank.MyPlayer.Team == Team) {
			tank.FlagController.FlagTeam = PlayerTeam.None;
			Virtual.FlagsMain.ReturnFlag (carried, true, Team);
		}
	}
}
