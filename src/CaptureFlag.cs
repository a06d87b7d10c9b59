/*
 * Runs a two-team flag mode on top of GameModeType. New players join the smaller team and spawn at
 * their team's flag, and each capture reported through MakeWinner raises a team tally that a
 * buffered RPC pushes to every client. On the server, DoStart schedules NoUpdate every two
 * seconds; it moves surplus players off the larger team and starts the round once a pass has
 * nothing to move. SyncTime ends the round when either tally reaches 5. EndGameMode rewards the
 * leading team, zeroes scores, swaps every player's side and clears the tallies everywhere.
 */
using UnityEngine;
using Photon;

public class CaptureFlag : GameModeType {
	public int Red;
	public int Blue;
	public FlagsControl FlagMain;
	/// <summary>
	/// A tie goes to Red, otherwise the team with fewer players; for example 3 red against 2 blue
	/// gives Blue.
	/// </summary>
	public override PlayerTeam GetNewTeam(){
		int redCount = CountTeam (PlayerTeam.Red);
		int blueCount = CountTeam (PlayerTeam.Blue);
		if (redCount == blueCount) {
			return PlayerTeam.Red;
		}
		if (redCount > blueCount) {
			return PlayerTeam.Blue;
		}
		return PlayerTeam.Red;
	}
	/// <summary>
	/// Returns the world origin when the player id is unknown; any team other than Red spawns at
	/// the blue flag.
	/// </summary>
	public override Vector3 GetSpawnPoint(int PlayerID){
		PlayerAInfo player = AllPlayers.GetPlayer (PlayerID);
		if (player != null) {
			if (player.Team == PlayerTeam.Red) {
				return FlagMain.RedTeam.position;
			} else {
				return FlagMain.BlueTeam.position;
			}
		}
		return Vector3.zero;
	}
	[PunRPC]
	void UpdateWiners(int red, int blue){
		Red = red;
		Blue = blue;
	}
	public void MakeWinner(PlayerTeam team){
		if (team == PlayerTeam.Red) {
			Red++;
		}else{
			Blue++;
		}
		// Sends both totals rather than an increment; AllBufferedViaServer also replays the call
		// to clients that join later.
		View.RPC ("UpdateWiners", PhotonTargets.AllBufferedViaServer, Red, Blue);
	}
	public override void DoStart(){
		base.DoStart ();
		FlagMain = Virtual.FlagsMain;
		// This calls the method directly, not through the RPC, so only the local copy is reset
		// here.
		UpdateWiners (0, 0);
		if (isServer) {
			// Only the server rebalances teams and starts the round.
			InvokeRepeating ("NoUpdate", 2f, 2f);
		}
	}
	public override void SyncTime(){
		if (!ClearGame) {
			// ClearGame stops EndGameMode from firing again on later ticks while a tally stays at
			// 5 or more.
			if (Red >= 5 || Blue >= 5) {
				ClearGame = true;
				EndGameMode ();
			}
		}
		base.SyncTime ();
	}
	PlayerAInfo[] Players;
	int more;
	int need;
	PlayerTeam BadTeam;
	void NoUpdate(){
		bool teamsChanged = false;
		int red = CountTeam (PlayerTeam.Red);
		int blue = CountTeam (PlayerTeam.Blue);
		// Even total that is unbalanced: for example 4 red and 2 blue gives teamSize 3, so the
		// first red player moves to Blue.
		float mod = (red + blue) % 2;
		if (red != blue && mod % 2 == 0) {
			int teamSize = (red + blue) / 2;
			if (red > teamSize) {
				Players = GetTeam (PlayerTeam.Red);
				BadTeam = PlayerTeam.Blue;
				more = red - teamSize;
			} else {
				Players = GetTeam (PlayerTeam.Blue);
				BadTeam = PlayerTeam.Red;
				more = blue - teamSize;
			}
			for (int i = 0; i < more; i++) {
				if (Players [i] != null) {
					AllPlayers.UpdateTeam (BadTeam, Players [i].ViewID);
				}
			}
			teamsChanged = true;
		} else if (mod != 0) {
			bool ok = false;
			need = (red + blue + 1) / 2;
			if (red > blue) {
				if (blue + 1 < red) {
					Players = GetTeam (PlayerTeam.Red);
					more = red - need;
					ok = true;
					BadTeam = PlayerTeam.Blue;
				}
			} else if(blue > red){
				if (red+1 < blue) {
					Players = GetTeam (PlayerTeam.Blue);
					ok = true;
					more = blue - need;
					BadTeam = PlayerTeam.Red;
				}
			}
			if (ok) {
				for (int i = 0; i < more; i++) {
					if (Players [i] != null) {
						AllPlayers.UpdateTeam (BadTeam, Players [i].ViewID);
					}
				}
				teamsChanged = true;
			}
		}
		// The round starts only on a pass that moved nobody, so a rebalance and the start are at
		// least one two-second tick apart.
		if (!GameModeReady && !teamsChanged) {
			RespawnTime = 15;
			StartGameMode ();
		}
	}
	[PunRPC]
	void NewTime(int time){
		EndTime = time;
	}
	public void ShowWiners(PlayerTeam team){
		if (team != PlayerTeam.None) {
			Virtual.Winner.ShowFLAGWinner (5, team);
		}
	}
	public override void EndGameMode(){
		if (Red != Blue) {
			PlayerAInfo[] players = null;
			if(Red > Blue){
				players = GetTeam (PlayerTeam.Red);
				ShowWiners(PlayerTeam.Red);
			}else{
				players = GetTeam (PlayerTeam.Blue);
				ShowWiners(PlayerTeam.Blue);
			}
			// Each player on the winning team gets AddWinStatistic on the client that owns their
			// view.
			foreach(PlayerAInfo info in players){
				info.View.RPC ("AddWinStatistic", info.View.owner);
			}
		}
		// Runs whether or not there was a winner: every score drops to 0, and every Red player
		// becomes Blue while every other player becomes Red.
		foreach (PlayerAInfo info in AllPlayers.AllPlayer) {
			AllPlayers.SetScore (info.ViewID, 0);
			if (info.Team == PlayerTeam.Red) {
				Virtual.AllPlayers.UpdateTeam (PlayerTeam.Blue, info.ViewID);
			} else {
				Virtual.AllPlayers.UpdateTeam (PlayerTeam.Red, info.ViewID);
			}
		}
		View.RPC ("RemoveCount", PhotonTargets.AllBufferedViaServer);
		base.EndGameMode ();
	}
	[PunRPC]
	void RemoveCount(){
		Red = Blue = 0;
	}
}
