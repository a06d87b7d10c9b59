/*
 * Keeps a networked roster of players and publishes itself as Virtual.AllPlayers on Awake. Players
 * are added through the AddPlayer RPC and looked up by their PhotonView ID. Score and team changes
 * go out as RPCs buffered via the server, so later joiners replay them, and each client applies
 * them to its own list. The server also raises two readiness flags on every client: one on Awake,
 * and one once the game mode reports ready. Once a second, entries whose player GameObject is gone
 * are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllPlayerInfo : MonoBehaviour
{
	private WaitForEndOfFrame endFrame = new WaitForEndOfFrame();

	public List<PlayerAInfo> AllPlayer = new List<PlayerAInfo>(0);

	public PhotonView PView;

	public bool ServerReady;

	public bool GameModeReady;

	public float LastSyncTime;

	public PhotonView View
	{
		get
		{
			return this.PView;
		}
	}

	public GameModeType GameMode
	{
		get
		{
			return Virtual.GameMode;
		}
	}

	private void Awake()
	{
		Virtual.AllPlayers = this;
		if (Virtual.isServer)
		{
			// Buffered, so clients that join later also get ServerReady set.
			this.View.RPC("SyncServer", PhotonTargets.AllBufferedViaServer, new object[0]);
		}
		base.InvokeRepeating("AutoUpdate", 1f, 1f);
	}

	private void Start()
	{
		if (Virtual.isServer)
		{
			base.StartCoroutine(this.WaitGameModeReady());
		}
	}

	/// <summary>
	/// Checks at each frame end until Virtual.GameMode exists and reports ready, then flags
	/// game-mode readiness on all clients.
	/// </summary>
	private IEnumerator WaitGameModeReady()
	{
		while (Virtual.GameMode == null)
		{
			yield return this.endFrame;
		}
		while (!this.GameMode.GameModeReady)
		{
			yield return this.endFrame;
		}
		this.View.RPC("SyncGameMode", PhotonTargets.AllBufferedViaServer, new object[0]);
		yield break;
	}

	[PunRPC]
	private void SyncServer()
	{
		this.ServerReady = true;
	}

	[PunRPC]
	private void SyncGameMode()
	{
		this.GameModeReady = true;
	}

	/// <summary>
	/// Builds a new list instead of removing entries inside the foreach, which would make the
	/// enumeration throw.
	/// </summary>
	private void AutoUpdate()
	{
		List<PlayerAInfo> presentPlayers = new List<PlayerAInfo>(0);
		foreach (PlayerAInfo playerAInfo in this.AllPlayer)
		{
			if (playerAInfo.Player != null)
			{
				presentPlayers.Add(playerAInfo);
			}
		}
		this.AllPlayer = presentPlayers;
	}

	[PunRPC]
	private void setScore(int playerID, int howMuch)
	{
		foreach (PlayerAInfo playerAInfo in this.AllPlayer)
		{
			if (playerAInfo.ViewID == playerID)
			{
				playerAInfo.Score = howMuch;
			}
		}
	}

	public void SetScore(int playerID, int howMuch)
	{
		this.View.RPC("setScore", PhotonTargets.AllBufferedViaServer, new object[]
		{
			playerID,
			howMuch
		});
	}

	public void AddScore(int playerID, int howMuch)
	{
		this.View.RPC("addScore", PhotonTargets.AllBufferedViaServer, new object[]
		{
			playerID,
			howMuch
		});
	}

	[PunRPC]
	private void addScore(int playerID, int howMuch)
	{
		foreach (PlayerAInfo playerAInfo in this.AllPlayer)
		{
			if (playerAInfo.ViewID == playerID)
			{
				playerAInfo.Score += howMuch;
				break;
			}
		}
	}

	[PunRPC]
	public void AddPlayer(string Name, float[] TankColor, float[] WeaponColor, int PlayerID, string TankName, int TankID)
	{
		// PlayerID must resolve to an existing PhotonView on this client, because .gameObject is
		// read from the Find result.
		this.AllPlayer.Add(new PlayerAInfo(Name, new color(TankColor), new color(WeaponColor), PhotonView.Find(PlayerID).gameObject, PlayerID, TankName, TankID));
		if (Virtual.isServer)
		{
			// Only the server picks the team, then spreads it to everyone through UpdateTeam.
			this.UpdateTeam(Virtual.GameMode.GetNewTeam(), PlayerID);
		}
	}

	/// <summary>
	/// Local only, with no RPC: stores the tank's view ID on the first entry whose ViewID matches.
	/// </summary>
	public void SyncTankID(int playerID, int TankViewID)
	{
		foreach (PlayerAInfo playerAInfo in this.AllPlayer)
		{
			if (playerAInfo.ViewID == playerID)
			{
				playerAInfo.TankViewID = TankViewID;
				break;
			}
		}
	}

	public void UpdateTeam(PlayerTeam team, int PlayerID)
	{
		// The team is applied locally first, and then the same call is buffered for everyone.
		// Because the RPC targets All, it also reaches this client.
		this.SetTeam((int)team, PlayerID);
		this.View.RPC("SetTeam", PhotonTargets.AllBufferedViaServer, new object[]
		{
			(int)team,
			PlayerID
		});
	}

	[PunRPC]
	private void SetTeam(int team, int playerID)
	{
		// Any exception, such as an entry with a null PlayerServer, is logged instead of thrown,
		// and LastSyncTime then keeps its old value.
		try
		{
			PlayerTeam newTeam = (PlayerTeam)team;
			foreach (PlayerAInfo playerAInfo in this.AllPlayer)
			{
				if (playerAInfo.ViewID == playerID)
				{
					playerAInfo.Team = newTeam;
					playerAInfo.PlayerServer.Team = newTeam;
				}
			}
			this.LastSyncTime = Time.time;
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}

	/// <summary>
	/// Linear search that returns the first entry with that ViewID, or null if none matches.
	/// </summary>
	public PlayerAInfo GetPlayer(int id)
	{
		foreach (PlayerAInfo playerAInfo in this.AllPlayer)
		{
			if (playerAInfo.ViewID == id)
			{
				return playerAInfo;
			}
		}
		return null;
	}

	public static Type thisClassType = typeof(AllPlayerInfo);
}
