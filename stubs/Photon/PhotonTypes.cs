// Stand-in for Photon PUN (classic): players, the sender of an RPC, rooms, options, enums, the PunRPC attribute and Photon.PunBehaviour.
using System;

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public string name = "";
    public readonly bool isLocal;
    internal int id;
    internal PhotonPlayer(bool isLocal, int id) { this.isLocal = isLocal; this.id = id; }
    public int ID { get { return id; } }
    public bool isMasterClient
    {
        get { var r = PhotonNetwork.room; return PhotonNetwork.offlineMode ? isLocal : r != null && r.masterClientId == id; }
    }
}

/// <summary>Handed to an RPC method whose last parameter takes it: who sent the call.</summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view) { sender = player; }
}

public class RoomInfo
{
    public string name;
    public int playerCount, maxPlayers;
    public bool open = true, visible = true;
    public string Name { get { return name; } }
}

public class Room : RoomInfo
{
    internal int masterClientId;
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true, IsOpen = true;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

namespace Photon
{
    /// <summary>Receives the PhotonNetwork callbacks, which are sent as messages to every MonoBehaviour.</summary>
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
    }
}
