/*
 * Represents one player, human or bot, as a row in the lobby list: on creation it parents itself
 * under the matchmaking list, and the owning client sends its name, tank, weapon, colours and
 * ready state through buffered RPCs, so clients joining later replay them. The master client
 * records each row in MatchMaking's PlayerOnServer list the first time ChangeTank runs, and
 * MatchMaking's ready count reads that list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Entry read by MatchMaking's ready check; a null Player marks a row that has left.
/// </summary>
[Serializable]
public class PlayerLobbyList
{
    public GameObject Player;
    public PlayerInLobby PlayerRealy;
    public PhotonView View;
    public bool isBot;
    public PlayerLobbyList(GameObject Obj, bool bot, PhotonView View, PlayerInLobby p)
    {
        Player = Obj;
        isBot = bot;
        PlayerRealy = p;
        this.View = View;
    }
}
[Serializable]
public class ServerReady
{
	public GameObject All;
}
public class PlayerInLobby : MonoBehaviour
{
	public GameObject All;
	public Image TankImage;
	public Image TankHeadImage;
    public Image WeaponImage;
    public InputField PlayerName;
    public PhotonView PView;
    public GameObject KickKey;
	public bool ReadyState;
    public GameObject NotReady;
    public GameObject IsReady;
	public GameObject JoinKey;
    public Transform tr;
	public int TheTank;
	public GameObject go;
	public BotLobby Bot;
    public SaveController Save;
	public bool EnableAvatarOnThis;
	bool enabledAvatar;
	ulong userID;
    public Image AvatarImage;
    public Vector3 zero3;
    public static Type thisClassType = typeof(PlayerInLobby);
    public PhotonView View { get { return PView; } }
    public Vector3 one = Vector3.one;
    public Quaternion identity = Quaternion.identity;
    private static bool hasType;
    [PunRPC]
    public void ChangeTankColor(Color c)
    {
        TankImage.color = c;
    }
    [PunRPC]
    public void ChangeWeaponColor(Color c)
    {
        WeaponImage.color = c;
    }
    public virtual void Kick()
    {
        PhotonNetwork.CloseConnection(View.owner);
    }
    protected bool isMine
    {
        get
        {
            return this.View.isMine;
        }
    }
	protected virtual void SetAsFirst()
	{
		tr.SetAsFirstSibling ();
	}

	bool Ready;
	Vector2 zero;
    /// <summary>
    /// Places the row under PlayerChildHere, moves it first among siblings, resets its transform,
    /// then calls Start directly, so Virtual.MatchControl must already be registered.
    /// </summary>
    void Awake()
	{
		Save = Virtual.Save;
		tr.SetParent (Virtual.MatchControl.PlayerChildHere);
		SetAsFirst ();
        tr.position = zero3;
        tr.localScale = one;
        tr.localRotation = identity;
        Start ();
	}
	bool ReadyAvatar;
	bool Added;
	public virtual void Start()
	{
		// Non-owners get a read-only name and no join key; the owner sends its saved name, weapon
		// and tank to all clients, buffered, and resets its ready state to false.
		if (!Ready)
		{
			if (!Virtual.isServer)
			{
				KickKey.SetActive(false);
			}
			SaveState(false);
			if (!isMine)
			{
				PlayerName.enabled = false;
				PlayerName.interactable = false;
				JoinKey.SetActive(false);
			}
			else
			{
				bool can = false;
				ulong ID = 0;
                AvatarImage.enabled = false;
                if (SteamManager.Initialized)
                {
                    View.RPC("SyncAvatar", PhotonTargets.AllBuffered, can, ID);
                }
                string playerName = PlayerPrefs.GetString("PlayerName", "Player " + UnityEngine.Random.Range(1, 500));
                PhotonNetwork.player.name = playerName;
                View.RPC("SyncName", PhotonTargets.AllBuffered, playerName);
				PlayerName.enabled = true;
                // Colours travel as float arrays through casts of the saved colour values.
                View.RPC("ChangeWeapon", PhotonTargets.AllBuffered, Save.Data.CurTank.CurWeaponID, (float[])Save.Data.CurTank.WeaponColor, Save.Data.CurTankID);
                View.RPC("ChangeTank", PhotonTargets.AllBuffered, Save.Data.CurTankID, (float[])Save.Data.CurTank.TankColor);
                IsReady.SetActive(false);
                NotReady.SetActive(false);
				JoinKey.SetActive (true);
				View.RPC ("SaveState", PhotonTargets.AllBufferedViaServer, false);
			}
			All.SetActive(true);
		}
	}
	public void ChangeState()
	{
		// Toggles readiness; the join key is hidden while ready, and the buffered RPC updates
		// every copy, this one included.
		ReadyState = !ReadyState;
		JoinKey.SetActive (!ReadyState);
		View.RPC ("SaveState", PhotonTargets.AllBuffered, ReadyState);
	}
	[PunRPC]
	void SaveState(bool state)
	{
		ReadyState = state;
		// Only remote copies show the ready or not-ready badge; the owner sees the join key
		// instead.
		if (!isMine) {
			IsReady.SetActive (ReadyState);
			NotReady.SetActive (!ReadyState);
			All.SetActive (true);
		}
	}
	public void ChangeName(string newName)
	{
		View.RPC ("SyncName", PhotonTargets.AllBuffered, newName);
	}
    [PunRPC]
	void SyncAvatar(bool can, ulong ID)
	{
        enabledAvatar = false;
	}
    [PunRPC]
	public virtual void SyncName(string Name)
	{
		PlayerName.text = Name;
		PlayerName.textComponent.text = Name;
    }
    [PunRPC]
    public void ChangeTank(int newTank, float[] tankColor)
    {
        TheTank = newTank;
        Save = Virtual.Save;
        Color tankColors = new color(tankColor);
        // Only the master adds the row, and only once, though ChangeTank can run again; a row
        // counts as a bot when Bot is assigned.
        if (Virtual.isServer && !Added)
        {
            Virtual.MatchControl.PlayerOnServer.Add(new PlayerLobbyList(go, Bot != null, View, this));
            Added = true;
        }
        // newTank indexes Save.NullTanks, so both ends must share the same tank order.
        TankImage.sprite = Save.NullTanks[newTank].TankSprite;
        TankHeadImage.sprite = Save.NullTanks[newTank].TankHeadSprite;
        TankImage.color = tankColors;
    }
    [PunRPC]
    public void ChangeWeapon(int newWeapon, float[] headColor, int tankID)
    {
        Save = Virtual.Save;
        Color headColors = new color(headColor);
        WeaponImage.sprite = Save.Weapons[newWeapon].WeaponSprite;
        WeaponImage.color = headColors;
        TankHeadImage.color = headColors;
    }
}
