/*
 * Shows the room's player count each second and a coin counter that eases up toward the saved
 * total but drops at once when coins fall.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerShow : MonoBehaviour {
	public Text Players;
	public Text Coins;
	float LastCoins;
	SaveController Save;
	void Start () {
		Save = Virtual.Save;
		InvokeRepeating ("NoUpdate", 1f, 1f);
		// The repeat interval is fixed from the smoothed frame time read at start.
		InvokeRepeating ("UpdateCoins", 0f, Time.smoothDeltaTime);
	}
	void UpdateCoins(){
		if (Save.Data.Profile.Coins > LastCoins) {
			// Each step covers a fraction of the remaining gap, so the count slows as it nears the
			// total.
			LastCoins = Mathf.Lerp (LastCoins, Save.Data.Profile.Coins, Time.deltaTime * 15f);
		}
		if (Save.Data.Profile.Coins < LastCoins) {
			LastCoins = Save.Data.Profile.Coins;
		}
		Coins.text = ""+Mathf.RoundToInt(LastCoins);
	}
	void NoUpdate(){
		Players.text = "" + PhotonNetwork.room.playerCount + "/" + PhotonNetwork.room.maxPlayers;
	}
}
