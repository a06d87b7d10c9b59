/*
 * Keeps a scoreboard panel of pooled DMHelper rows in step with the player list. Start waits until
 * at least two players exist, builds rows for them plus two spares, and then refreshes every 0.8
 * seconds; OpenInfo toggles the panel and refreshes at once. Each refresh sorts a copy of the
 * players, adds rows if players outnumber them, fills one row per player and hides the rest.
 */
using Photon;
using UnityEngine;

public class DeathmatchControl : MonoBehaviour {
	public DMHelper ReadyHelper;
	public Transform ChildHere;
	public System.Collections.Generic.List<DMHelper> Helpers = new System.Collections.Generic.List<DMHelper>();
	AllPlayerInfo AllPlayers;
	SaveController Save;
	WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
	Vector3 zero = Vector3.zero;
	Vector3 one = Vector3.one;
	Quaternion identity = Quaternion.identity;
	public GameObject Panel;
	bool active;
	void Awake(){ Panel.SetActive (false); }
	System.Collections.IEnumerator Start(){
		Save = Virtual.Save;
		AllPlayers = Virtual.AllPlayers;
		while (AllPlayers.AllPlayer.Count < 2) {
			yield return endFrame;
		}
		AddHelper (AllPlayers.AllPlayer.Count + 2);
		InvokeRepeating ("NoUpdate", 0.8f, 0.8f);
	}
	public void OpenInfo(){
		active = !active;
		NoUpdate ();
	}
	void NoUpdate(){
		if (active != Panel.activeSelf) {
			Panel.SetActive (active);
		}
		System.Collections.Generic.List<PlayerAInfo> ranking = new System.Collections.Generic.List<PlayerAInfo> ();
		ranking.AddRange (AllPlayers.AllPlayer);
		System.Collections.Generic.Comparer<PlayerAInfo> comp = System.Collections.Generic.Comparer<PlayerAInfo>.Default;
		// The order comes from PlayerAInfo's default comparison; sorting a copy leaves the shared
		// player list unchanged.
		ranking.Sort (comp);
		// Rows are only ever added, never destroyed; extra rows are hidden below.
		if (Helpers.Count < ranking.Count) {
			AddHelper(ranking.Count - Helpers.Count);
		}
		for (int i = 0; i < Helpers.Count; i++) {
			if (i < ranking.Count) {
				if(!Helpers[i].Helper.activeSelf){ Helpers[i].Helper.SetActive (true); }
				Helpers [i].PlayerName.text = ranking [i].Name;
				Helpers [i].Score.text = ""+ranking[i].Score;
				Helpers[i].Tank.color = ranking[i].TankColor;
				Helpers[i].Weapon.color = ranking[i].WeaponColor;
				Helpers [i].Tank.sprite = Save.NullTanks [ranking [i].TankID].TankSprite;
				// The weapon sprite is always the first saved weapon, while the tank sprites are
				// indexed by TankID.
				Helpers [i].Weapon.sprite = Save.Weapons [0].WeaponSprite;
				Helpers [i].TankHead.sprite = Save.NullTanks [ranking [i].TankID].TankHeadSprite;
				Helpers[i].TankHead.color = ranking[i].WeaponColor;
			} else if(Helpers[i].Helper.activeSelf) {
				Helpers [i].Helper.SetActive (false);
			}
		}
	}
	void AddHelper(int howMuch){
		for (int i = 0; i < howMuch; i++) {
			GameObject NewHelper = Instantiate (ReadyHelper.Helper);
			Transform tr = NewHelper.transform;
			tr.SetParent (ChildHere);
			tr.localRotation = identity;
			tr.localScale = one;
			tr.position = zero;
			tr.SetAsLastSibling ();
			Helpers.Add (NewHelper.GetComponent<DMHelper> ());
		}
	}
}
