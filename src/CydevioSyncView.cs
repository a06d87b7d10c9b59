/*
 * Tracks networked views in a shared static list and calls methods on the same object's components
 * by reflection. A view becomes findable once SetOther stores its player and view IDs and adds it
 * to SyncViewList. OnDestroy removes it, and both steps take a lock on the list. FindView looks
 * views up by those two IDs, or by the "PlayerID ViewID" text that UnicalViewValue builds.
 * ExecuteNearScript resolves a type name and a method name through a static MethodInfo cache and
 * invokes the method on the matching component. NetworkUpdate drains queued SendArrow messages,
 * and ReSend or ReSendBefore replays the ReRPC calls held in WaitThis through RPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using AlmeDor.Network;
using Random = UnityEngine.Random;
/// <summary>
/// One outgoing call: method name, arguments, target, class name and the view and player IDs it
/// belongs to; it is queued in MessagesInThisFrame.
/// </summary>
internal class SendArrow
{
    public string Method;
    public object[] objects;
    public SyncViewTarget Target;
    public string ClassName;
    public int ViewID;
    public ulong PlayerID;
}
/// <summary>
/// Per-type reflection cache holding the resolved Type and each method looked up so far, keyed by
/// method name.
/// </summary>
internal class RPCMethods
{
    public Type Type;
    public Dictionary<string, MethodInfo> MethodList = new Dictionary<string, MethodInfo>();
}

[DisallowMultipleComponent]
public class CydevioSyncView : MonoBehaviour
{
    static public List<CydevioSyncView> SyncViewList = new List<CydevioSyncView>();
    /// <summary>
    /// Shared by all views and emptied in FIFO order by NetworkUpdate.
    /// </summary>
    static private Queue<SendArrow> MessagesInThisFrame = new Queue<SendArrow>();
    static WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
    public  bool isReady;

    public bool DestroyOnDisconnected = true;
    public ulong PlayerID { get; private set; }
    public bool isMine { get; private set; }
    public int ViewID { get; private set; }
    public bool isServer {
        get { return false; }
    }
    static public int MyViewLastID = 0;

    /// <summary>
    /// A call held back in WaitThis until it can be passed to RPC again.
    /// </summary>
    private class ReRPC
    {
        public string Method;
        public Type className;
        public SyncViewTarget Target;
        public object[] objects;
    }

    /// <summary>
    /// Keyed by the type name string passed to ExecuteNearScript; it is static, so one lookup
    /// serves every view.
    /// </summary>
    static private Dictionary<string, RPCMethods> ScriptDatabase = new Dictionary<string, RPCMethods>();
    static private Dictionary<Type, string> ClassNames = new Dictionary<Type, string>();
    private Queue<ReRPC> WaitThis = new Queue<ReRPC>();
    public ulong UnicalSceneID;
    /// <summary>
    /// Example: PlayerID 7 and ViewID 3 give "7 3", which FindView(string) splits back into the two
    /// IDs.
    /// </summary>
    public string UnicalViewValue { get { return PlayerID + " " + ViewID; } }
    private void Start()
    {
        // Polls: Invoke re-runs Start every 0.1 s while Virtual.onServer is true and CheckHas
        // returns false.
        if (Virtual.onServer && !CheckHas())
        {
            Invoke("Start", 0.1f);
        }
    }
    static public void NetworkUpdate()
    {
        // The loop re-checks Count, so messages enqueued during the drain are also sent in the
        // same call.
        if (MessagesInThisFrame.Count > 0)
        {
            while (MessagesInThisFrame.Count > 0)
            {
                RPCAll(MessagesInThisFrame.Dequeue());
            }
        }
    }
    public int SetMe(bool isScene)
    {
        return ViewID;
    }

    public void SetOther(int ViewID, ulong PlayerID, bool isScene)
    {
        // isReady makes this one-shot: later calls keep the first IDs and leave the list alone.
        if (!isReady)
        {
            this.ViewID = ViewID;

            this.PlayerID = PlayerID;

            lock (SyncViewList)
            {
                // Contains guards against a second entry for the same view.
                if (!SyncViewList.Contains(this))
                    SyncViewList.Add(this);
            }
            isReady = true;
        }
    }
    private bool added;
    public bool CheckHas()
    {
        return false;
    }
    private void OnDestroy()
    {
        lock (SyncViewList) SyncViewList.Remove(this);
    }
    static public void UpdateSceneSyncView()
    {
    }
    public void RPC(string MethodName, Type className, SyncViewTarget TargetType, params object[] objects)
    {

    }
    private bool NotResended;

    private IEnumerator ReSend()
    {
        // Runs as a coroutine and checks once per frame end until SetOther has set isReady.
        while (!isReady)
        {
            yield return endFrame;
        }
        NotResended = false;
        // Dequeue empties WaitThis as it goes, so each held call is passed to RPC once.
        while (WaitThis.Count > 0)
        {
            ReRPC pending = WaitThis.Dequeue();
            UnityEngine.Debug.LogError("Send method " + pending.Method);
            RPC(pending.Method, pending.className, pending.Target, pending.objects);
        }
    }
    void ReSendBefore()
    {
        // Same replay as ReSend, but it runs at once, without waiting for isReady and without
        // logging.
        NotResended = false;
        while (WaitThis.Count > 0)
        {
            ReRPC pending = WaitThis.Dequeue();
            RPC(pending.Method, pending.className, pending.Target, pending.objects);
        }
    }
    public void ExecuteNearScript(string Method, object[] objects, string typeName)
    {
        RPCMethods Methods = null;
        // On a cache miss the type is resolved and cached only if the requested method exists on
        // it.
        if (!ScriptDatabase.ContainsKey(typeName))
        {
            Type scriptType = Type.GetType(typeName);
            MethodInfo methodInfo = scriptType.GetMethod(Method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (methodInfo != null)
            {
                Methods = new RPCMethods();
                Methods.MethodList.Add(Method, methodInfo);
                Methods.Type = scriptType;

                ScriptDatabase.Add(typeName, Methods);
            }
        }
        else
        {
            Methods = ScriptDatabase[typeName];
        }
        object ScriptObject = null;
        try
        {
            // Any exception here, including one from a null Methods left by a failed first lookup,
            // ends the call without logging.
            ScriptObject = GetComponent(Methods.Type);
        }
        catch(Exception)
        {
            return;
        }

        // A cached type may still lack this method, so it is looked up once and added to the
        // shared entry.
        if (!Methods.MethodList.ContainsKey(Method))
        {
            MethodInfo methodInfo = Methods.Type.GetMethod(Method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (methodInfo != null)
            {
                ScriptDatabase[typeName].MethodList.Add(Method, methodInfo);
                Methods = ScriptDatabase[typeName];
            }
            else
            {
                UnityEngine.Debug.LogError("Method not found " + Method + " Script " + Methods.Type);
                return;
            }

        }
        // An empty argument array is invoked with null, which reflection treats as a call with no
        // arguments.
        if (objects.Length == 0)
            Methods.MethodList[Method].Invoke(ScriptObject, null);
        else
        {
            try
            {
                Methods.MethodList[Method].Invoke(ScriptObject, objects);
            }
            catch (Exception e)
            {
                // Builds a log that lists the type of each passed argument (or null) next to the
                // method's declared parameter names and types, so a signature mismatch shows.
                string parms = " ";
                foreach(object obj in objects)
                {
                    parms += "\n Type " + (obj == null ? "null" : obj.GetType().ToString());
                }
                parms += " items " + Methods.MethodList[Method].Name + "\n BUT NEED \n";

                if (Methods.MethodList[Method] != null)
                {
                    try
                    {
                        foreach (ParameterInfo info in Methods.MethodList[Method].GetParameters())
                        {
                            parms += " " + info.Name + " " + info.ParameterType;
                        }
                    }
                    catch (Exception er)
                    {
                        UnityEngine.Debug.LogError("Error get parm " + er);
                    }
                }
                else parms += "\n Empty";
                UnityEngine.Debug.LogError("ERROR IN INVOKE METHOD \n" + typeName + " \n" + Method + " \n" +  parms + " \n" + e);
            }
        }
    }
    static private void RPCAll(SendArrow message)
    {

    }

    static public CydevioSyncView FindView(ulong PlayerID, int viewID, out bool found)
    {
        try
        {
            // Searches a snapshot, so the list may change during the loop. If nothing matches, the
            // result is null with found false.
            CydevioSyncView[] snapshot = SyncViewList.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                if (snapshot[i].PlayerID == PlayerID && snapshot[i].ViewID == viewID)
                {
                    found = true;
                    return snapshot[i];
                }
            }
        }
        catch (Exception e)
        {
            // Errors are logged and reported as not found.
            UnityEngine.Debug.LogError("Finding ERROR " + e);
        }
            found = false;
            return null;
        
    }
    public static CydevioSyncView FindView(string UnicalViewValue, out bool found)
    {
        // Text has the form "PlayerID ViewID". Empty text gives null with found false, and
        // RemoveEmptyEntries drops extra spaces.
        if (UnicalViewValue.Length > 0)
        {
            string[] parts = UnicalViewValue.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            ulong playerID = ulong.Parse(parts[0]);
            int viewID = int.Parse(parts[1]);

            return FindView(playerID, viewID, out found);
        }
        else
        {
            found = false;
            return null;
        }
    }
    public static CydevioSyncView FindView(string UnicalViewValue)
    {
        // Same parsing as the overload above, but the found flag is discarded.
        if (UnicalViewValue.Length > 0)
        {
            string[] parts = UnicalViewValue.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            ulong playerID = ulong.Parse(parts[0]);
            int viewID = int.Parse(parts[1]);
            bool found;
            return FindView(playerID, viewID, out found);
        }
        else
        {
            return null;
        }
    }
    
    public void ClearBuffer()
    {

    }
}
