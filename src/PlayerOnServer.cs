/*
 * Represents one participant, human or bot, in the match: the owning client registers it with the
 * shared player list, waits until the game mode is ready, and spawns a networked tank at the
 * mode's spawn point, respawning through DoSpawn after a delay. Statistic RPCs update the local
 * profile and leaderboards only on the human owner's copy, so bots and remote copies ignore them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
/// <summary>
/// Prefabs spawned by name through PhotonNetwork.Instantiate, one for humans and one for bots.
/// </summary>
[Serializable]
public class SpawnTank
{
    public GameObject SpawnObject;
    public GameObject SpawnObjectAI;
}
public class PlayerOnServer : MonoBehaviour
{
	public string Name;
	public color Weapon;
	public color Tank;
	public PhotonView PView;
    SaveController Save;
	public string TankName;
	public int TankID;
	public bool isAI;
	public SpawnTank Tanks;
	AllPlayerInfo AllPlayers;
	ShowTime TimeShow;
	public PlayerTeam Team;
    GameModeType GameModeMain;
	public static Type thisClassType = typeof(PlayerOnServer);
    public PhotonView View { get { return PView; } }
    WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
    public bool initEnded
    {
        get
        {
            return true;
        }
    }
    private bool isMine
    {
        get
        {
            return this.View.isMine;
        }
    }
    int ViewID;
    void Start()
    {
        Save = Virtual.Save;
		AllPlayers = Virtual.AllPlayers;
		TimeShow = Virtual.TimeShow;
        GameModeMain = Virtual.GameMode;
        if (isMine)
        {
            // The owner's human copy becomes Virtual.MyPlayer; bots leave that slot to the human.
            if (!isAI && isMine)
            {
                Virtual.MyPlayer = this;
            }
			StartCoroutine (SpawnReady ());
            if (!isAI)
            {
                Virtual.Chat.PlayerWasConnected(Name);
                View.RPC("SyncName", PhotonTargets.AllBufferedViaServer, Name);
            }
        }
    }
    [PunRPC]
    public void SyncName(string playerName)
    {
        Name = playerName;
    }
    [PunRPC]
    public void AddDeathStatistic()
    {
        if (!isAI && isMine)
        {
            Virtual.Save.Data.Profile.Deaths++;
            Virtual.Service.NewLeaderboard("Deaths", Virtual.Save.Data.Profile.Deaths);
        }
    }
    [PunRPC]
    public void AddWinStatistic()
    {
        if (!isAI && isMine)
        {
            if (GameModeMain.GameMode == GameMode.CaptureTheFlag)
            {
				Virtual.Service.NewAchivement ("FLAGWin");
            }
			else if (GameModeMain.GameMode == GameMode.TDM)
            {
				Virtual.Service.NewAchivement ("TDMWin");
			} else
			{
				Virtual.Service.NewAchivement ("DMWin");
			}
            Virtual.Save.Data.Profile.Wins++;
        }
    }
    [PunRPC]
    public void AddKillStatistic()
    {
        if (!isAI && isMine)
        {
            Virtual.Save.Data.Profile.Kills++;
        }
    }
    [PunRPC]
    public void AddEXP(float exp, float money)
    {
        if (!isAI && isMine)
        {
            Virtual.Profile.AddEXP(exp, money);
            // Score is Level times 150 plus whole progress, e.g. level 3 with progress 40.7
            // reports 490.
            Virtual.Service.NewLeaderboard("Exps", Virtual.Save.Data.Profile.Level * 150 + (int)Virtual.Save.Data.Profile.Progress);
        }
    }
    public void AddFire()
    {
        if (!isAI && isMine)
        {
			Virtual.Save.Data.Profile.Fires++;
			Virtual.Service.NewLeaderboard("Fires", Virtual.Save.Data.Profile.Fires);
        }
    }
    IEnumerator SpawnReady()
    {
        // Waits until the server is marked ready and a game mode exists; finding any object tagged
        // Player also marks the server ready and leaves the loop at once.
        while (!AllPlayers.ServerReady || Virtual.GameMode == null)
        {
            if (GameObject.FindGameObjectsWithTag("Player").Length > 0)
            {
                AllPlayers.ServerReady = true;
				break;
            }
            yield return endFrame;
        }
        // Looks TankName up in NullTanks; with no match, TankID keeps its previous value.
        for (int i = 0; i < Save.NullTanks.Length; i++)
        {
            if (Save.NullTanks[i].Name == TankName)
            {
				TankID = i;
				break;
            }
        }
        ViewID = View.viewID;
        // Announces this player to all clients, buffered, with colours as float arrays and the
        // view ID as its identity.
        Virtual.AllPlayers.View.RPC("AddPlayer", PhotonTargets.AllBufferedViaServer, Name, (float[])Tank, (float[])Weapon, ViewID, TankName, TankID);
		while (!AllPlayers.GameModeReady)
        {
            yield return endFrame;
        }
        // The mode may have been synced after Start, so it is read again here.
        GameModeMain = Virtual.GameMode;
        // First spawn follows a 2-second delay.
        DoSpawn(2);
    }
    public void RespawnNetwork(int time)
    {
        // Sends DoSpawn only to this object's owner, since only the owner instantiates the tank.
        View.RPC("DoSpawn", View.owner, time);
    }
    [PunRPC]
    public void DoSpawn(int RespawnTime)
    {
        if (View.isMine)
        {
            StartCoroutine(SpawnPlayer(RespawnTime));
        }
    }
    Vector3 GetSpawnPoint()
    {
        // The game mode chooses the spawn point from the player's view ID.
        return GameModeMain.GetSpawnPoint(ViewID);
    }
    GameObject ReadyPlayer;
    IEnumerator SpawnPlayer(int RespawnTime)
    {
        Debug.Log("Spawning started ");
        if (!isAI)
        {
            TimeShow.ShowTheTime(RespawnTime);
        }
        yield return new WaitForSeconds(RespawnTime);
        // A tank is created only when none is held; ReadyPlayer compares equal to null once the
        // spawned tank is destroyed, which allows the next spawn.
        if (ReadyPlayer == null)
        {
            GameObject go;
            if (isAI)
            {
                go = PhotonNetwork.Instantiate(Tanks.SpawnObjectAI.name, GetSpawnPoint(), Quaternion.identity, 0);
            }
            else
            {
                go = PhotonNetwork.Instantiate(Tanks.SpawnObject.name, GetSpawnPoint(), Quaternion.identity, 0);
            }
            ReadyPlayer = go;
            TankController tankController = go.GetComponent<TankController>();
            tankController.MyPlayer = this;
            // Every client learns which player owns this tank, buffered for late joiners.
            tankController.View.RPC("SyncPlayerID", PhotonTargets.AllBufferedViaServer, ViewID);
        }
    }
    public void OnDestroy()
    {
        // On the server, each leaving player is announced in chat and the owner's buffered RPCs
        // are cleared.
        if (Virtual.isServer)
        {
            Virtual.Chat.PlayerWasDisconnected(Name);
            PhotonNetwork.RemoveRPCs(this.View.owner);
        }
    }
}
