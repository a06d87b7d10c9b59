/*
 * Runs the match scene: the server broadcasts the room's game mode, each client waits for that
 * mode before spawning its own network player, and the server also spawns bots. Once the maze has
 * points a heartbeat starts, and clients return to the menu when it stops for over five seconds or
 * the master client changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class MainController : Photon.PunBehaviour
{
	public Grid Labirint;
	public GameObject ThePlayer;
	public Vector3 one = Vector3.one;
	public Quaternion identity = Quaternion.identity;
	public Vector3 zero;
    SaveController Save;
    public GameModeObj[] Gamemodes;
    bool GameModeWasSync;
	WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
	bool isServer;
    public PhotonView PView;	
	public static Type thisClassType = typeof(MainController);
	public PhotonView View {get{return PView;}}
	int botID;
    float LastTime;
    IEnumerator Start()
	{
        // Gives the first heartbeat a five-second grace window.
        LastTime = Time.time + 5f;
		isServer = Virtual.isServer;
        if (isServer)
        {
            // The room name holds the serialized InfoServer, so the mode is read from it; buffered
            // delivery reaches clients that join later.
            View.RPC("SyncGameMode", PhotonTargets.AllBufferedViaServer, (int)InfoServer.GetInfo(PhotonNetwork.room.name).GameMode);
		}
        Save = Virtual.Save;
        // SyncGameMode sets this flag, so the player object is created only after a mode is
        // active.
        while (!GameModeWasSync)
        {
            yield return endFrame;
        }
        GameObject go = PhotonNetwork.Instantiate(ThePlayer.name, zero, identity, 0);
		PlayerOnServer player = go.GetComponent<PlayerOnServer> ();
		player.TankName = Save.Data.CurTank.Name;
		player.Name = PlayerPrefs.GetString ("PlayerName", "Player " + UnityEngine.Random.Range (1, 500));
		player.Weapon = Save.Data.CurTank.WeaponColor;
		player.Tank = Save.Data.CurTank.TankColor;
		if (Virtual.isServer && Virtual.SpawnAI > 0) {
			for (int i = 0; i < Virtual.AITanks.Length; i++) {
				// Only slots flagged in AIHas get a bot, named by its 1-based slot, e.g. slot 0
				// becomes "Bot 1", with random opaque colours.
				if (Virtual.AIHas [i]) {
					go = PhotonNetwork.Instantiate (ThePlayer.name, zero, identity, 0);
					player = go.GetComponent<PlayerOnServer> ();
					player.Name = "Bot " + (i+1);
					player.Weapon = new color (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f);
					player.Tank = new color (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f);
					player.TankName = Virtual.AITanks[i];
                    player.isAI = true;
				}
			}
		}
        yield return endFrame;
        while (Labirint.Vector3s.Count == 0)
        {
            yield return endFrame;
        }
        InvokeRepeating("NoUpdate", 1f, 1.1f);
    }
    [PunRPC]
    void SyncGameMode(int id)
    {
        for (int i = 0; i < Gamemodes.Length; i++)
        {
            Gamemodes[i].All.SetActive(false);
        }
        // The id is used directly as an index, so it must match the order of Gamemodes.
        Gamemodes[id].All.SetActive(true);
        Gamemodes[id].All.GetComponent<GameModeType>().DoStart();
        GameModeWasSync = true;
    }
    [PunRPC]
    void UpdateSyncTime()
    {
        LastTime = Time.time + 5f;
    }
    void NoUpdate()
    {
        // On a client, a passed deadline means no UpdateSyncTime arrived in the last five seconds.
        if (LastTime < Time.time && !isServer)
        {
            Exit();
        } else if (isServer)
        {
            // Only the server's heartbeat keeps the clients in.
            View.RPC("UpdateSyncTime", PhotonTargets.All);
        }
    }
    void OnMasterClientSwitched()
    {
        Exit();
    }
    public void Exit()
    {
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("Menu");
    }
}
