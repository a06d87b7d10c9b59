// Stand-in for Photon PUN (classic): PhotonNetwork, the client and the cloud server in one process with one local peer.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    static bool offline, online;
    static readonly List<Room> serverRooms = new List<Room>();
    static readonly List<GameObject> spawned = new List<GameObject>();
    static int lastViewId = 1000;

    public static readonly PhotonPlayer player = new PhotonPlayer(true, -1);
    public static Room room { get; private set; }
    public static bool automaticallySyncScene;

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && online) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            offline = value;
            room = null;
            player.id = -1;
        }
    }

    public static bool connected { get { return offline || online; } }
    public static ConnectionState connectionState { get { return connected ? ConnectionState.Connected : ConnectionState.Disconnected; } }
    public static bool isMasterClient { get { return offline || room != null && room.masterClientId == player.ID; } }
    public static PhotonPlayer masterClient
    {
        get { return room == null ? null : isMasterClient ? player : new PhotonPlayer(false, room.masterClientId); }
    }

    /// <summary>Tests: a room some other player opened on the stand-in server.</summary>
    public static void AddServerRoom(string name, int playerCount, int maxPlayers)
    {
        serverRooms.Add(new Room { name = name, playerCount = playerCount, maxPlayers = maxPlayers, masterClientId = 1 });
    }

    /// <summary>Tests: the stand-in server closes every room (a fresh server for a test).</summary>
    public static void ClearServerRooms() { serverRooms.Clear(); }

    /// <summary>
    /// Marks the client online at once and sends no callback, unlike PUN, which connects in the
    /// background and reports through callbacks such as OnConnectedToMaster.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (online) { Debug.LogWarning("ConnectUsingSettings: already connected."); return false; }
        if (offline) { offlineMode = false; Debug.LogWarning("ConnectUsingSettings() disabled the offline mode."); }
        online = true;
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        if (room != null) LeaveRoom();
        offline = online = false;
    }

    /// <summary>
    /// Reads the rooms straight from the server whenever online, unlike PUN, which returns the list
    /// it keeps while in a lobby.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        var list = new List<RoomInfo>();
        if (online)
            foreach (var r in serverRooms)
                if (r.visible && r.open) list.Add(new RoomInfo { name = r.name, playerCount = r.playerCount, maxPlayers = r.maxPlayers });
        return list.ToArray();
    }

    /// <summary>
    /// Enters the room at once, sends only OnJoinedRoom, and answers a taken name with a plain
    /// false, unlike PUN, which answers later, also sends OnCreatedRoom and reports failure through
    /// OnPhotonCreateRoomFailed.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        if (!connected || room != null) { Debug.LogError("CreateRoom: not connected or already in a room."); return false; }
        options = options ?? new RoomOptions();
        var r = new Room { name = roomName ?? Guid.NewGuid().ToString(), playerCount = 1, maxPlayers = options.MaxPlayers,
            open = options.IsOpen, visible = options.IsVisible, masterClientId = 1 };
        if (online)
        {
            if (serverRooms.Exists(x => x.name == r.name)) return false;
            serverRooms.Add(r);
        }
        Enter(r, 1);
        Send("OnJoinedRoom");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || room != null) { Debug.LogError("JoinRoom: not connected or already in a room."); return false; }
        if (offline) return CreateRoom(roomName, null, null);
        var r = serverRooms.Find(x => x.name == roomName);
        if (r == null || !r.open || r.maxPlayers > 0 && r.playerCount >= r.maxPlayers) return false;
        r.playerCount++;
        Enter(r, r.playerCount);
        Send("OnJoinedRoom");
        return true;
    }

    static void Enter(Room r, int actorId)
    {
        room = r;
        player.id = actorId;
    }

    public static bool LeaveRoom()
    {
        if (room == null) { Debug.LogWarning("LeaveRoom: not in a room."); return false; }
        DestroyPlayerObjects(player);
        if (--room.playerCount <= 0) serverRooms.Remove(room);
        room = null;
        player.id = -1;
        Send("OnLeftRoom");
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (room == null) { Debug.LogError("PhotonNetwork.Instantiate: not in a room."); return null; }
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources."); return null; }
        var views = prefab.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate: prefab \"" + prefabName + "\" has no PhotonView."); return null; }
        var saved = new int[views.Length * 2];
        for (int i = 0; i < views.Length; i++)
        {
            saved[2 * i] = views[i].viewID;
            saved[2 * i + 1] = views[i].ownerId;
            // View IDs count up from 1001 here, skipping IDs in use, not from the owner's actor
            // number times PhotonNetwork.MAX_VIEW_IDS as in PUN.
            do lastViewId++; while (PhotonView.Used(lastViewId));
            views[i].viewID = lastViewId;
            views[i].ownerId = player.ID;
        }
        GameObject go;
        try { go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally
        {
            for (int i = 0; i < views.Length; i++) { views[i].viewID = saved[2 * i]; views[i].ownerId = saved[2 * i + 1]; }
        }
        spawned.RemoveAll(g => !g);
        spawned.Add(go);
        return go;
    }

    public static void Destroy(GameObject go)
    {
        if (!go) return;
        var v = go.GetComponent<PhotonView>();
        if (v == null || !(v.isMine || isMasterClient)) { Debug.LogError("PhotonNetwork.Destroy: no PhotonView of this client on " + go.name); return; }
        spawned.Remove(go);
        UnityEngine.Object.Destroy(go);
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (targetPlayer == null || !targetPlayer.isLocal) return;
        foreach (var go in spawned) if (go) UnityEngine.Object.Destroy(go);
        spawned.Clear();
    }

    // Buffered RPCs only matter to peers that join later; there are none here.
    public static void RemoveRPCs(PhotonView targetPhotonView) { }
    public static void RemoveRPCs(PhotonPlayer targetPlayer) { }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient || kickPlayer == null) { Debug.LogError("CloseConnection: only the master client can kick a player."); return false; }
        if (kickPlayer.isLocal) Disconnect();
        else if (room != null && room.playerCount > 1) room.playerCount--;
        return true;
    }

    /// <summary>
    /// Only loads the scene, unlike PUN, which also pauses the message queue and, with
    /// automaticallySyncScene on the master, has the other clients load it too.
    /// </summary>
    public static void LoadLevel(string levelName) { SceneManager.LoadScene(levelName); }

    /// <summary>Sends a callback as a message to every active MonoBehaviour, private methods too.</summary>
    static void Send(string name)
    {
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (mb)
                foreach (var m in PhotonView.Methods(mb.GetType(), name))
                    if (m.GetParameters().Length == 0) EngineLoop.Invoke(mb, m, null);
    }
}
