/*
 * Announces round results and keeps the team score labels current. Start waits for the game mode,
 * activates only the matching mode panel and polls the flag or team deathmatch tallies every two
 * seconds. ShowFLAGWinner and ShowDEATHMATCHWinner send RPCs to all clients. Each client then
 * compares the result with its own player, plays the winner or loser animation and sound, adjusts
 * saved coins and progress, and hides the animators after four seconds.
 */
using Photon;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WinShow : MonoBehaviour {
	public GameModeType GameModeMain;
	public GameModeObj[] Modes;
	public Text RedWin;
	public Text BlueWin;
	public float ShowTime;
	public PhotonView PView;
	public PhotonView View{ get { return PView; } }
	PlayerTeam WinFlag;
	public Sprite RedTeam;
	public Sprite BlueTeam;
	public Translator DMWin;
	public Translator RED;
	public Translator BLUE;
	public Animator DeathmatchWinnerAnimator;
	public Animator DeathmatchLoserAnimator;
	public AudioSource Loser;
	public AudioSource Winner;
	public GameObject AllAnimators;
	/// <summary>
	/// Modes must hold the flag entry at index 0 and the deathmatch entry at index 1.
	/// </summary>
	GameModeObj CaptureFlag{ get {return Modes [0];}}
	GameModeObj DM{get { return Modes [1]; }}
	void Awake(){ Virtual.Winner = this; }
	WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
	System.Collections.IEnumerator Start () {
		while (Virtual.GameMode == null) {
			yield return endFrame;
		}
		GameModeMain = Virtual.GameMode;
		ShowGameMode (GameModeMain.GameMode);
		if (GameModeMain.GameMode == GameMode.CaptureTheFlag) {
			InvokeRepeating ("FlagUpdate", 0f, 2f);
		} else if(GameModeMain.GameMode == GameMode.TDM){
			InvokeRepeating ("TDMUpdate", 0f, 2f);
		}
	}
	void FlagUpdate(){
		RedWin.text = "" + GameModeMain.Flag.Red;
		BlueWin.text = "" + GameModeMain.Flag.Blue;
	}
	void TDMUpdate(){
		RedWin.text = "" + GameModeMain.TDM.Red;
		BlueWin.text = "" + GameModeMain.TDM.Blue;
	}
	[PunRPC]
	void ShowDMWinner(int time, int playerID){
		ShowTime = Time.time + time;
		AllAnimators.SetActive (true);
		// Compares against this client's own view id, so each client judges its own result: losing
		// costs 100 coins, and winning gives 100 coins and 10 progress.
		if (playerID != Virtual.MyPlayer.View.viewID) {
			DeathmatchLoserAnimator.SetTrigger ("Play");
			Virtual.Save.Data.Profile.Coins -= 100;
			Loser.Play ();
		} else {
			DeathmatchWinnerAnimator.SetTrigger("Play");
			Virtual.Save.Data.Profile.Coins += 100;
			Virtual.Save.Data.Profile.Progress += 10f;
			Winner.Play();
			Virtual.Service.NewAchivement("DMWin");
		}
		Invoke ("DisableAnimators", 4f);
	}
	void DisableAnimators(){
		AllAnimators.SetActive (false);
		Loser.Stop ();
		Winner.Stop ();
	}
	[PunRPC]
	void ShowFlagWinner(int time, int team){
		WinFlag = (PlayerTeam)team;
		ShowTime = Time.time + time;
		AllAnimators.SetActive (true);
		// Team deathmatch wins also arrive here, so the achievement name is chosen from the
		// current mode.
		if (WinFlag != Virtual.MyPlayer.Team) {
			Virtual.Save.Data.Profile.Coins -= 100;
			DeathmatchLoserAnimator.SetTrigger ("Play");
			Loser.Play ();
		} else {
			Virtual.Save.Data.Profile.Coins += 100;
			Virtual.Save.Data.Profile.Progress += 10f;
			DeathmatchWinnerAnimator.SetTrigger("Play");
			Winner.Play();
			if(GameModeMain.GameMode == GameMode.CaptureTheFlag){
				Virtual.Service.NewAchivement("FLAGWin");
			}else{
				Virtual.Service.NewAchivement("TDMWin");
			}
		}
		Invoke ("DisableAnimators", 4f);
	}
	void ShowDM(){
		// Each call lowers ShowTime by one and hides the panel, stopping the repeat, once it
		// reaches zero.
		ShowTime--;
		if (ShowTime > 0) {
			DM.Winner.SetActive (true);
		} else {
			DM.Winner.SetActive (false);
			CancelInvoke ("ShowDM");
		}
	}
	void ShowFlag(){
		ShowTime--;
		if (ShowTime > 0) {
			CaptureFlag.Winner.SetActive (true);
			Sprite img = null;
			// Any team other than Red shows the blue sprite and text.
			if (WinFlag == PlayerTeam.Red) {
				img = RedTeam;
				CaptureFlag.Win.text = RED.LastText;
			} else {
				img = BlueTeam;
				CaptureFlag.Win.text = BLUE.LastText;
			}
			CaptureFlag.WinnerIMG.sprite = img;
		} else {
			CaptureFlag.Winner.SetActive (false);
			CancelInvoke ("ShowFlag");
		}
	}
	public void ShowFLAGWinner(int time, PlayerTeam team){
		View.RPC ("ShowFlagWinner", PhotonTargets.All, time, (int)team);
	}
	public void ShowDEATHMATCHWinner(int time, int playerID){
		View.RPC ("ShowDMWinner", PhotonTargets.All, time, playerID);
	}
	void ShowGameMode(GameMode mode){
		// First hides every mode panel, then shows each one whose Mode matches, so more than one
		// can be shown if entries share a mode.
		bool state = false;
		foreach (GameModeObj modeObj in Modes) {
			if (modeObj.All.activeSelf != state) {
				modeObj.All.SetActive (state);
			}
		}
		foreach (GameModeObj modeObj in Modes) {
			state = modeObj.Mode == mode;
			if (state) {
				modeObj.All.SetActive (true);
			}
		}
	}
	public static System.Type thisClassType = typeof(WinShow);
}
[System.Serializable]
public class GameModeObj{
	public GameObject All;
	public GameObject Winner;
	public Text Win;
	public Image WinnerIMG;
	public GameMode Mode;
}
