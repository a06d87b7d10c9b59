/*
 * Shows a kill notice for each death reported through the ShowDeath RPC and, on the server,
 * updates scores. The notice is built by filling the Ready template with the killer's tank, head
 * and weapon sprites, the killer's colours and both names, and then cloning the template under its
 * parent.
 */
using Photon;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ReadyDeath{
	public GameObject All;
	public Image Tank;
	public Image TankHead;
	public Image Weapon;
	public Text Killer;
	public Text Death;
	public Transform ChildHere;
}
public class KillControl : MonoBehaviour {
	public PhotonView PView;
	public ReadyDeath Ready;
	public Color Enemy;
	public Color Friendly;
	SaveController Save;
	bool Server;
	public AllPlayerInfo AllPlayers;
	GameModeType gameMode;
	public PhotonView View{ get { return PView; } }
	/// <summary>
	/// The game mode is fetched on first use and then cached.
	/// </summary>
	public GameModeType GameModeMain { get { if (gameMode == null) { gameMode = Virtual.GameMode; } return gameMode; } }
	void Awake(){ Virtual.KillShow = this;}
	Quaternion identity = Quaternion.identity;
	Vector3 one = Vector3.one;
	Vector3 zero = Vector3.zero;
	void Start () {
		Server = Virtual.isServer;
		Save = Virtual.Save;
		AllPlayers = Virtual.AllPlayers;
	}
	public static System.Type thisClassType = typeof(KillControl);

	[PunRPC]
	void ShowDeath(int killer, int death, int KillerWeapon, int DeathWeapon){
		PlayerAInfo killerInfo = Virtual.AllPlayers.GetPlayer (killer);
		WeaponType weaponKiller = (WeaponType)KillerWeapon;
		PlayerAInfo deadInfo = Virtual.AllPlayers.GetPlayer (death);
		// Only the server scores: a kill gives +10, plus a team point in team deathmatch when the
		// victim is an enemy; killing yourself costs 10.
		if (Server) {
			if (killer != death) {
				if (GameModeMain.GameMode == GameMode.TDM && killerInfo.Team != deadInfo.Team) {
					GameModeMain.TDM.AddKill (killerInfo.Team);
				}
				AllPlayers.AddScore (killer, 10);
			} else {
				AllPlayers.AddScore (killer, -10);
			}
		}
		// The last saved weapon whose type matches wins; if none matches, the previous sprite
		// stays.
		foreach (SaveWeapon weapon in Save.Weapons) {
			if (weapon.Type == weaponKiller) {
				Ready.Weapon.sprite = weapon.WeaponSprite;
			}
		}
		Ready.Tank.sprite = Save.NullTanks[killerInfo.TankID].TankSprite;
		Ready.TankHead.sprite = Save.NullTanks[killerInfo.TankID].TankHeadSprite;
		Ready.Tank.color = killerInfo.TankColor;
		Ready.Weapon.color = killerInfo.WeaponColor;
		Ready.TankHead.color = killerInfo.WeaponColor;
		Ready.Killer.text = killerInfo.Name;
		Ready.Death.text = deadInfo.Name;
		// The template is filled before cloning, so each copy keeps this kill's data.
		GameObject go = GameObject.Instantiate (Ready.All);
		Transform tr = go.transform;
		tr.SetParent (Ready.ChildHere);
		tr.position = zero;
		tr.localScale = one;
		tr.localRotation = identity;
	}
}
