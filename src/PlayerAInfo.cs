/*
 * Per-player record with name, colours, tank choice, team, score and references to the player's
 * object and view. Sorting a list of these puts the highest score first.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerAInfo : IComparable<PlayerAInfo>
{
	public string Name;

	public int ViewID;

	public Color WeaponColor;

	public Color TankColor;

	public string Tank;

	public int TankID;

	public GameObject Player;

	public PlayerOnServer PlayerServer;

	public PlayerTeam Team;

	public int Score;

	public PhotonView View;

	public int TankViewID;

	public PlayerAInfo(string Name, Color TankColor, Color WeaponColor, GameObject go, int ViewId, string Tank, int TankID)
	{
		// Errors are logged, not thrown. A null go leaves PlayerServer, Player and View unset,
		// while the fields assigned before it keep their values.
		try
		{
			this.ViewID = ViewId;
			this.Name = Name;
			this.TankColor = TankColor;
			this.WeaponColor = WeaponColor;
			this.Tank = Tank;
			this.TankID = TankID;
			this.PlayerServer = go.GetComponent<PlayerOnServer>();
			this.Player = go;
			this.View = PhotonView.Find(this.ViewID);
		}
		catch (Exception e)
		{
			Debug.LogError("Error in PlayerAInfo " + e);
		}
	}

	/// <summary>
	/// Reversed comparison: a higher Score sorts earlier, and equal scores compare as 0.
	/// </summary>
	public int CompareTo(PlayerAInfo other)
	{
		if (other.Score < this.Score)
		{
			return -1;
		}
		if (other.Score > this.Score)
		{
			return 1;
		}
		return 0;
	}

	public static Type thisClassType = typeof(PlayerAInfo);
}
