/*
 * Only the server runs the round. StartGameMode loads EndTime from Virtual.RoundTime and starts a
 * one-second SyncTime loop that counts down and broadcasts each value. At zero, EndGameMode
 * rebuilds the maze, removes and respawns every tank, then calls StartGameMode again, so the same
 * loop carries on into the next round. Subclasses can override team choice, spawn points and the
 * round end.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the game modes. The server runs the round clock (SyncTime each second) and starts a new
/// round when it ends: maze rebuilt, every tank removed and respawned, clock restarted.
/// </summary>
public class GameModeType : MonoBehaviour {
	public PhotonView PView;
	public PhotonView View { get { return PView; } }
	public AllPlayerInfo AllPlayers { get { return Virtual.AllPlayers; } }
	public bool isServer { get { return Virtual.isServer; } }
	public GameMode GameMode;
	public bool GameModeReady;
	public int RespawnTime;
	public int EndTime;
	public bool ClearGame;
	/// <summary>
	/// Stops InvokeRepeating from being started again each time StartGameMode runs for a new round,
	/// which would make the clock count down twice as fast.
	/// </summary>
	bool Syncing;
	/// <summary>
	/// These casts return null unless this component really is a CaptureFlag or a TeamDeathmatch.
	/// </summary>
	public CaptureFlag Flag { get { return this as CaptureFlag; } }
	public TeamDeathmatch TDM { get { return this as TeamDeathmatch; } }
	public virtual void DoStart(){
		Virtual.GameMode = this;
	}
	public virtual PlayerTeam GetNewTeam(){
		return PlayerTeam.None;
	}
	public virtual Vector3 GetSpawnPoint(int PlayerID){
		return Virtual.Generator.FindSpawnPoint ();
	}
	public virtual void SyncTime(){
		if (!ClearGame) {
			EndTime--;
			View.RPC ("NewTime", PhotonTargets.All, EndTime);
			// With RoundTime 300, the 300th tick sends 0 and ends the round; StartGameMode then
			// sets ClearGame back to false.
			if (EndTime <= 0) {
				ClearGame = true;
				EndGameMode ();
			}
		}
	}
	public virtual void EndGameMode(){
		Virtual.Generator.StartServer ();
		foreach (TankController tank in FindObjectsOfType<TankController> ()) {
			if (tank.AllGuns.isAI) {
				tank.MyAi.Death ();
			}
			// A carried flag is sent home before its carrier is destroyed.
			if (tank.FlagController.FlagTeam != PlayerTeam.None) {
				Virtual.FlagsMain.ReturnFlag (tank.FlagController.FlagTeam, false, PlayerTeam.None);
			}
			PhotonNetwork.Destroy (tank.gameObj);
		}
		foreach (PlayerAInfo info in AllPlayers.AllPlayer) {
			info.PlayerServer.RespawnNetwork (RespawnTime);
		}
		StartGameMode ();
	}
	public void StartGameMode(){
		GameModeReady = true;
		EndTime = (int)Virtual.RoundTime;
		ClearGame = false;
		if (isServer && !Syncing) {
			Syncing = true;
			InvokeRepeating ("SyncTime", 1f, 1f);
		}
	}
	public int CountTeam(PlayerTeam team){
		return GetTeam (team).Length;
	}
	public PlayerAInfo[] GetTeam(PlayerTeam team){
		List<PlayerAInfo> list = new List<PlayerAInfo> ();
		foreach (PlayerAInfo info in AllPlayers.AllPlayer) {
			if (info.Team == team) {
				list.Add (info);
			}
		}
		return list.ToArray ();
	}
}
