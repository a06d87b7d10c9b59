/*
 * Free-for-all mode: it starts at once with a 3-second respawn time, and at the end it announces
 * the highest scorer and zeroes everyone's score.
 */
using UnityEngine;
public class Deathmatch : GameModeType {
	
	public override void DoStart(){
		RespawnTime = 3;
		base.DoStart ();
		StartGameMode ();
	}
	[PunRPC]
	void NewTime(int time){
		EndTime = time;
	}
	public void ShowWiners(int player){
		Virtual.Winner.ShowDEATHMATCHWinner (5, player);
	}
	public override void EndGameMode(){
		PlayerAInfo winner = null;
		int bestScore = -1;
		foreach (PlayerAInfo info in AllPlayers.AllPlayer) {
			if (info.Score > bestScore) {
				bestScore = info.Score;
				winner = info;
			}
			AllPlayers.SetScore(info.ViewID, 0);
		}
		// winner stays null when there are no players; the exception is logged and the base end
		// still runs.
		try{
			ShowWiners(winner.ViewID);
		}catch (System.Exception e){
			UnityEngine.Debug.LogError("Error in Winner Show " + e);
		}
		base.EndGameMode ();
	}
}
