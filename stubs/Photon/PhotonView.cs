// Stand-in for Photon PUN (classic): PhotonView, the network identity of a GameObject, and RPC dispatch
// (calls sent from here name the local player as their sender).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    public int viewID;
    /// <summary>Actor ID of the owner; 0 for a scene view.</summary>
    public int ownerId;

    public PhotonPlayer owner
    {
        get { return ownerId == 0 ? null : ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : new PhotonPlayer(false, ownerId); }
    }

    public bool isMine
    {
        get { return PhotonNetwork.offlineMode || (ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID); }
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView v;
        return views.TryGetValue(viewID, out v) ? v : null;
    }

    void Awake()
    {
        if (viewID == 0)
            for (viewID = 1; views.ContainsKey(viewID); viewID++) { }
        views[viewID] = this;
    }

    void OnDestroy()
    {
        PhotonView v;
        if (views.TryGetValue(viewID, out v) && ReferenceEquals(v, this)) views.Remove(viewID);
    }

    internal static bool Used(int id) { return views.ContainsKey(id); }

    /// <summary>
    /// Only calls meant for this client run, and targets meant for other clients reach no one,
    /// unlike PUN, which sends them to the other players in the room.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend()) return;
        bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
            || target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (local) Execute(methodName, parameters ?? new object[0]);
    }

    /// <summary>
    /// A call to any player but the local one is dropped, unlike PUN, which delivers it to that
    /// player.
    /// </summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend()) return;
        if (targetPlayer != null && targetPlayer.isLocal) Execute(methodName, parameters ?? new object[0]);
    }

    bool CanSend()
    {
        if (PhotonNetwork.offlineMode || PhotonNetwork.room != null) return true;
        Debug.LogError("PhotonView.RPC: not in a room and not in offline mode.");
        return false;
    }

    void Execute(string name, object[] args)
    {
        bool found = false;
        foreach (var mb in GetComponents<MonoBehaviour>())
        {
            if (!mb) continue;
            MethodInfo pick = null;
            bool fitsPick = false;
            foreach (var m in Methods(mb.GetType(), name))
            {
                var ps = m.GetParameters();
                bool info = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
                if (ps.Length != args.Length && !info || !Attribute.IsDefined(m, typeof(PunRPC), true)) continue;
                bool fits = true;
                for (int i = 0; i < args.Length; i++)
                    if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) fits = false;
                if (pick == null || fits && !fitsPick) { pick = m; fitsPick = fits; }
            }
            if (pick == null) continue;
            found = true;
            EngineLoop.Invoke(mb, pick, pick.GetParameters().Length == args.Length ? args : new List<object>(args) { new PhotonMessageInfo(PhotonNetwork.player, 0, this) }.ToArray());
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no [PunRPC] method \"" + name + "\" that takes " + args.Length + " argument(s).");
    }

    /// <summary>Methods of that name, private and inherited ones too, each virtual method once.</summary>
    internal static List<MethodInfo> Methods(Type t, string name)
    {
        var list = new List<MethodInfo>();
        var seen = new HashSet<MethodInfo>();
        for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && seen.Add(m.GetBaseDefinition())) list.Add(m);
        return list;
    }
}
