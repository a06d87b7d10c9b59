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
	GameModeType g;
	public PhotonView View{ get { return PView; } }
	public GameModeType GameModeMain { get { if (g == null) { g = Virtual.GameMode; } return g; } }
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
		PlayerAInfo Killer = Virtual.AllPlayers.GetPlayer (killer);
		WeaponType weaponKiller = (WeaponType)KillerWeapon;
		PlayerAInfo Death = Virtual.AllPlayers.GetPlayer (death);
		if (Server) {
			if (killer != death) {
				if (GameModeMain.GameMode == GameMode.TDM && Killer.Team != Death.Team) {
					GameModeMain.TDM.AddKill (Killer.Team);
				}
				AllPlayers.AddScore (killer, 10);
			} else {
				AllPlayers.AddScore (killer, -10);
			}
		}
		foreach (SaveWeapon w in Save.Weapons) {
			if (w.Type == weaponKiller) {
				Ready.Weapon.sprite = w.WeaponSprite;
			}
		}
		Ready.Tank.sprite = Save.NullTanks[Killer.TankID].TankSprite;
		Ready.TankHead.sprite = Save.NullTanks[Killer.TankID].TankHeadSprite;
		Ready.Tank.color = Killer.TankColor;
		Ready.Weapon.color = Killer.WeaponColor;
		Ready.TankHead.color = Killer.WeaponColor;
		Ready.Killer.text = Killer.Name;
		Ready.Death.text = Death.Name;
		GameObject go = GameObject.Instantiate (Ready.All) as GameObject;
		Transform tr = go.transform;
		tr.SetParent (Ready.ChildHere);
		tr.position = zero;
		tr.localScale = one;
		tr.localRotation = identity;
	}
}
