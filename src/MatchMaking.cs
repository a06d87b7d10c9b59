/*
 * Drives the multiplayer menu: connects to Photon, lists rooms seven per page, creates rooms whose
 * name is a JSON InfoServer, joins them with an optional password check, and runs the lobby
 * countdown. Listing and joining parse room.name back into InfoServer. On the master client,
 * Update counts ready lobby players and starts or cancels a countdown that, on reaching zero,
 * loads the match level for everyone. ChangePage keeps active only the page GameObject that
 * matches the requested MatchPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Ties a menu page identifier to the GameObject shown for it.
/// </summary>
[Serializable]
public class MatchPages
{
	public MatchPage Page;
	public GameObject All;
}
/// <summary>
/// Room settings, serialized to JSON as the Photon room name and parsed back when listing or
/// joining.
/// </summary>
[Serializable, ProtoBuf.ProtoContract]
public class InfoServer
{
    [ProtoBuf.ProtoMember(1)]
    public string Name;
    [ProtoBuf.ProtoMember(2)]
    public bool UsePassword;
    [ProtoBuf.ProtoMember(3)]
    public string Password;
    [ProtoBuf.ProtoMember(4)]
    public GameMode GameMode;
    [ProtoBuf.ProtoMember(5)]
    public int Code;
    [ProtoBuf.ProtoMember(6)]
    public int Players;
    [ProtoBuf.ProtoMember(7)]
    public string IP;
    [ProtoBuf.ProtoMember(8)]
    public ushort Port;
    [ProtoBuf.ProtoMember(6)]
    public int MaxPlayers;
    [ProtoBuf.ProtoMember(9)]
    public string comment;
    public InfoServer()
    {
    }
    public InfoServer(bool UsePassword, string Password, string ServerName, GameMode GameMode, int Maxplayers, string IP, ushort port)
    {
        Name = ServerName;
        this.UsePassword = UsePassword;
        this.GameMode = GameMode;
        // Code is drawn before the hash below, which depends on it.
        Code = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        // The room name is public, so it carries the password only hashed with the room's Code.
        this.Password = PasswordHash(Password);
        Players = 1;
        MaxPlayers = Maxplayers;
        this.IP = IP;
        this.Port = port;
    }
    /// <summary>
    /// Hashes the Code, a colon and the password as UTF-8 with SHA-256 and returns Base64; the join
    /// check recomputes this with the entered text and compares strings, so Code must survive the
    /// JSON round trip unchanged.
    /// </summary>
    public string PasswordHash(string password)
    {
        using (var sha = System.Security.Cryptography.SHA256.Create())
        {
            return Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Code + ":" + password)));
        }
    }
    public static InfoServer GetInfo(string Info)
    {
        return JsonUtility.FromJson<InfoServer>(Info);
    }
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
/// <summary>
/// Base for menu pages that can be opened generically; the default does nothing.
/// </summary>
public class PageControl : Photon.PunBehaviour
{
    public virtual void OpenPage()
    {
    }
}

public class MatchMaking : PageControl
{
    public string Version = "1.0";
    public GameObject InfoPanel;
	public GameObject CountDown;
	public Text CoundDownNaw;
    public InputField ServerName;
	public GameObject PlayerLobbyPrefab;
	public Transform PlayerChildHere;
    public List<JoinHelper> ReadyServerList = new List<JoinHelper>(0);
	public List<PlayerLobbyList> PlayerOnServer;
	public PhotonView PView;
    public GameObject NoServers;
    RoomInfo[] Rooms;
    public GameObject SpawnReadyServer;
    public Transform ServerParrent;
    int Page, MaxPage;
    JoinHelper Helper;
    public string MatchLevel;
	public MenuController Menu;
	public AddBot AddBot;
	Vector3 zero = Vector3.zero;
	Vector3 one = Vector3.one;
	Quaternion identity = Quaternion.identity;
	WaitForEndOfFrame EndFrame = new WaitForEndOfFrame ();
	public MatchPage CurPage;
	public MatchPages[] Pages;
	public Translator[] GameMode;
	public Toggle UsePassword;
	public InputField PasswordField;
	static Type thisClassType = typeof(MatchMaking);
	public PhotonView View {get{return PView;}}
    public InputField MaxPlayers;
	public InputField EnterPasswordField;
	public GameObject PasswordHelper;
    public GameObject WrongPassword;
    /// <summary>
    /// Wraps to page 0 after the last page; with MaxPage 0 the next page is also 0.
    /// </summary>
    public void PlusPage()
    {
        Page++;
        if (Page >= MaxPage)
        {
            Page = 0;
        }
    }
    /// <summary>
    /// Wraps back to the last page, or to 0 when there are no pages.
    /// </summary>
    public void MinusPage()
    {
        Page--;
        if (Page < 0)
        {
            Page = Mathf.Max(0, MaxPage - 1);
        }
    }
    public override void OpenPage()
    {
        ChangePage(MatchPage.NextStep);
    }
    /// <summary>
    /// A page is shown only if its Page matches, and SetActive runs only on a change. An exception
    /// ends the loop and is discarded.
    /// </summary>
    public void ChangePage(MatchPage NewPage)
    {
		bool Open = false;
		try
		{
	        for (int i = 0; i < Pages.Length; i++)
	        {
	            Open = Pages[i].Page == NewPage;
				if (Pages [i].All.activeSelf != Open)
				{
					Pages[i].All.SetActive(Open);
				}
	        }
		} catch (Exception)
		{
		}
    }
    public void UpdateServerList()
    {
        // While disconnected the call only starts connecting; rooms are listed on a later call,
        // which Start repeats every three seconds.
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            PhotonNetwork.ConnectUsingSettings(Version);
        }
        else
        {
            Rooms = PhotonNetwork.GetRoomList();
            RoomInfo room;
            int roomCount = Rooms.Length;
            if (roomCount > 0)
            {
                NoServers.SetActive(false);
                // E.g. 15 rooms give 15/7 = 2, plus 1 for the remainder, so 3 pages; with fewer
                // than 7 rooms MaxPage stays 0, because the extra page is added only when MaxPage
                // is already positive.
                MaxPage = roomCount / 7;
                if ((roomCount % 7) > 0 && MaxPage > 0)
                {
                    MaxPage++;
                }
                int slot = 0;
                Debug.Log("servers " + roomCount);
                // Fills the seven slots for the current page: on page 1, rooms 7 to 13 go to slots
                // 0 to 6, and slots past the last room are hidden. ReadyServerList must hold at
                // least seven entries, which Start creates.
                for (int i = 7 * Page; i < (7 * Page) + 7; i++)
                {
                    Helper = ReadyServerList[slot];
                    if (i < roomCount)
                    {
                        room = Rooms[i];
                        InfoServer info = InfoServer.GetInfo(room.name);
                        Helper.Name.text = info.Name;
						Helper.Players.text = room.playerCount + "/" + room.maxPlayers;
                        Helper.UsePassword.enabled = info.UsePassword;
                        // ID keeps the absolute room index so Join can look the room up in Rooms.
                        Helper.ID = i;
                        // The GameMode enum value indexes the Translator array, so their orders
                        // must match.
                        Helper.GameMode.text = GameMode[(int)info.GameMode].LastText;
                        Helper.Obj.SetActive(true);
                    }
                    else
                    {
                        Helper.Obj.SetActive(false);
                    }
                    slot++;
                }
            }
            else
            {
                Page = 0;
                MaxPage = 0;
                for (int i = 0; i < 7; i++)
                {
                    ReadyServerList[i].Obj.SetActive(false);
                }
                NoServers.SetActive(true);
            }
        }
    }
    bool TimerEnabled;
	int time;
	/// <summary>
	/// Runs once per second through Invoke: shows the current count, mirrors it to other clients,
	/// then decrements. Starting from 5, the numbers 5 to 1 are shown; at 0 the remote timers are
	/// hidden and every client is told, buffered, to load the match level.
	/// </summary>
	void DoStart()
	{
		// Marks the countdown as running so Update does not restart it each frame.
		Started = true;
		CountDown.SetActive(true);
		TimerEnabled = true;
		CoundDownNaw.text = time.ToString();
		View.RPC("ShowBackTimer", PhotonTargets.Others, true, time);
        time--;
        if (time > 0)
        {
			Invoke ("DoStart", 1f);
        } else
        {
			View.RPC("ShowBackTimer", PhotonTargets.Others, false, time);
            PhotonNetwork.automaticallySyncScene = true;
            View.RPC("LoadLevel", PhotonTargets.AllBufferedViaServer, MatchLevel);
        }
    }
    void Awake()
    {
		// Keeps a single MatchMaking: a later instance destroys itself once one is registered.
		if (Virtual.MatchControl != null)
        {
            Destroy(gameObject);
            return;
        }
        Virtual.MatchControl = this;
    }
    void Start()
    {
		Virtual.Service.NewAchivement ("Start");
        // Creates the seven pooled list slots that UpdateServerList fills, then refreshes the list
        // every three seconds.
        for (int i = 0; i < 7; i++)
        {
            GameObject go = Instantiate(SpawnReadyServer);
            Transform Tr = go.transform;
            Tr.SetParent(ServerParrent);
            Tr.position = zero;
            Tr.localScale = one;
            ReadyServerList.Add(go.GetComponent<JoinHelper>());
        }
        InvokeRepeating("UpdateServerList", 0f, 3f);
    }
    bool ReadersSeted;
    bool isServer
    {
        get
        {
            return PhotonNetwork.isMasterClient;
        }
    }
    bool onServer
    {
        get
        {
            return PhotonNetwork.room != null;
        }
    }
    void leaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }
    bool inOfflineMode()
    {
        return PhotonNetwork.offlineMode;
    }
    int readyPlayers;
    bool Started;
    void Update()
	{
		// Only the master client inside a room evaluates readiness.
		if (isServer && onServer) {
            readyPlayers = 0;
            List<PlayerLobbyList> presentPlayers = new List<PlayerLobbyList>(0);
            bool isRoomMasterReady = false;
            // Entries whose lobby object was destroyed are dropped by rebuilding the list from
            // those still present; the master's own state comes from its non-bot entry.
            foreach (PlayerLobbyList netPlayer in PlayerOnServer)
            {
                if (netPlayer.Player != null)
                {
                    presentPlayers.Add(netPlayer);
                    if (netPlayer.PlayerRealy.ReadyState)
                    {
						readyPlayers++;
                    }
					if (!netPlayer.isBot && netPlayer.PlayerRealy.View.owner.isMasterClient)
                    {
                        isRoomMasterReady = netPlayer.PlayerRealy.ReadyState;
                    }
                }
            }
			PlayerOnServer = presentPlayers;
			// Needs the master ready and more than one participant, counting bots plus ready
			// players; e.g. a ready master with one bot gives 1 + 1 = 2.
			if (isRoomMasterReady && CountPlayers() > 1) {
				if (!Started) {
					time = 5;
					DoStart ();
				}
			} else {
				if (Started) {
					// The countdown stops when the master turns unready or players leave.
					CancelInvoke ("DoStart");
					CountDown.SetActive (false);
					TimerEnabled = false;
					View.RPC ("ShowBackTimer", PhotonTargets.Others, false, time);
				}
				Started = false;
			}
        }
	}
	public int CountPlayers()
	{
		return Virtual.SpawnAI + readyPlayers;
	}
	[PunRPC]
	void LoadLevel(string lvl)
	{
        PhotonNetwork.LoadLevel(MatchLevel);
    }
	[PunRPC]
	void ShowBackTimer(bool Enable, int time)
	{
		TimerEnabled = Enable;
		CountDown.SetActive(Enable);
		CoundDownNaw.text = time.ToString();
	}
	public override void OnLeftRoom()
	{
		base.OnLeftRoom ();
		onLeft ();
	}
	public void Disconnect()
	{
		onLeft ();
	}
	void onLeft()
	{
        try
        {
            ChangePage(MatchPage.ServerList);
            InfoPanel.SetActive(false);
            CountDown.SetActive(false);
        }
        catch (Exception)
        {
        }
    }
	bool SetGameMode;
	GameMode ServerMode;
	public void SetTheGameMode(string NewGameMode)
	{
		// Enum.Parse throws on an unknown mode name; on success a room is created at once.
		ServerMode = (GameMode)Enum.Parse (typeof(GameMode), NewGameMode);
		CreateServer ();
	}
    public void BackButton()
    {
        // Back is ignored while the countdown is showing.
        if (!TimerEnabled)
        {
            if (onServer == true)
            {
                leaveRoom();
                if (!inOfflineMode())
                {
                    ChangePage(MatchPage.ServerList);
                }
                else
                {
                    // In offline mode the local player's network objects are removed and the flow
                    // returns to NextStep instead of the server list.
                    PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
                    ChangePage(MatchPage.NextStep);
                }
                InfoPanel.SetActive(false);
                CountDown.SetActive(false);
                if (SceneManager.GetActiveScene().name != "Menu")
				{
                    SceneManager.LoadScene("Menu");
                }
            }
            else
            {
				Menu.ChangePage(menuPage.Menu.ToString());
            }
        }
    }
	bool RunInOfflineMode;
	/// <summary>
	/// Offline mode disconnects and goes to mode selection; online mode connects if needed and
	/// shows the server list. offlineMode is set last, after any Disconnect call.
	/// </summary>
	public void SetWorkMode(bool Offline)
	{
        RunInOfflineMode = Offline;
        if (Offline)
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            ChangePage(MatchPage.GameMode);
        }
        else
        {
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Version);
            }
            Virtual.Service.NewAchivement("MPGame");
            ChangePage(MatchPage.ServerList);
        }
        PhotonNetwork.offlineMode = Offline;
    }
    public void OpenGameMode(bool offline)
    {
        if (offline != RunInOfflineMode)
        {
            SetWorkMode(offline);
        }
		ChangePage (MatchPage.GameMode);
    }
    public void CreateServer()
    {
        // An empty field defaults to 24 and larger values are capped, e.g. 30 becomes 24; a
        // non-numeric entry makes int.Parse throw.
        if (MaxPlayers.text.Length == 0)
        {
            MaxPlayers.text = "24";
        }
        Dictionary<string, object> Params = new Dictionary<string, object>();
        Params.Add("Name", ServerName.text);
        Params.Add("GameMode", ServerMode.ToString());
        Params.Add("UsePassword", UsePassword.isOn.ToString());
        Params.Add("Players", Mathf.Min(24, int.Parse(MaxPlayers.text)).ToString());
        TheAnalytics.LogEvent("CreateServer", Params);
        InfoServer info = new InfoServer(UsePassword.isOn, PasswordField.text, ServerName.text, ServerMode, Mathf.Min(24, int.Parse(MaxPlayers.text)), string.Empty, 0);
        // The room info is also kept in PlayerPrefs under RoomInfo.
        PlayerPrefs.SetString("RoomInfo", info.ToString());
        RoomOptions room = new RoomOptions();
        room.MaxPlayers = (byte)info.MaxPlayers;
        // The JSON of info becomes the room name, which is how other clients read its settings.
        PhotonNetwork.CreateRoom(info.ToString(), room, TypedLobby.Default);
        PhotonNetwork.automaticallySyncScene = true;
    }
    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        onJoined();
	}
	/// <summary>
	/// Shows the lobby page and creates this client's lobby entry over the network; the master also
	/// calls AddBot.InLobby.
	/// </summary>
	void onJoined()
	{
        ChangePage(MatchPage.Lobby);
        InfoPanel.SetActive(false);
        CountDown.SetActive(false);
        PhotonNetwork.Instantiate(PlayerLobbyPrefab.name, zero, identity, 0);
		if (isServer) {
			AddBot.InLobby ();
		}
    }
    public void Join(int id)
    {
        InfoPanel.SetActive(true);
        StartCoroutine(TryJoin(id));
    }
    private IEnumerator TryJoin(int id)
    {
        // The room clicked, even if the list refreshes before the next frame.
        RoomInfo room = Rooms[id];
        yield return EndFrame;
		// Rooms without a password are joined directly; otherwise the room is kept in lastRoom and
		// the prompt opens for CheckPasswordAndConnect.
		bool usePassword = InfoServer.GetInfo(room.Name).UsePassword;
        if (!usePassword)
        {
            DoConnect(room);
        }
		else
		{
            lastRoom = room;
            EnterPasswordField.text = string.Empty;
			PasswordHelper.SetActive(true);
		}
        yield return EndFrame;
        InfoPanel.SetActive(false);
    }
    
    void DoConnect(RoomInfo room)
    {
        PhotonNetwork.JoinRoom(room.name);
    }
    public static InfoServer lastData;
    public RoomInfo lastRoom;
    public void CheckPasswordAndConnect()
    {
        // The entered text is hashed with the room's own Code and compared with the stored hash;
        // on a mismatch nothing happens and the prompt stays open.
        InfoServer info = InfoServer.GetInfo(lastRoom.Name);
        if (info.PasswordHash(EnterPasswordField.text) == info.Password)
        {
            PhotonNetwork.JoinRoom(lastRoom.name);
            PasswordHelper.SetActive(false);
        }
    }
	public void ClosePasswordEnter()
	{
		PasswordHelper.SetActive(false);
	}
}
