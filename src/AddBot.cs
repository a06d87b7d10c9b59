/*
 * Manages up to 15 networked bot slots in the lobby. On the server, InLobby spawns one BotLobby
 * object per slot through Photon and wraps each one in a Tanker, whose Active flag says whether
 * the slot holds a bot; on clients this object is simply hidden. DoAddBot turns on the first
 * inactive slot and tells every peer to show it, and Kick on a BotLobby turns it off again. Update
 * recounts the active slots into Virtual.SpawnAI each frame, and DoAddBot uses that count as its
 * limit. A BotLobby's id equals its slot index, and Tanks, Virtual.AITanks and Virtual.AIHas are
 * all indexed by it.
 */
using UnityEngine;

public class AddBot : Photon.PunBehaviour
{
    private System.Collections.Generic.List<Tanker> tanks = new System.Collections.Generic.List<Tanker>();
    public Transform ChildHere;
    public GameObject ReadyObject;
    public Tanker[] Tanks;
    Vector3 one = Vector3.one;
    Quaternion identity = Quaternion.identity;
    Vector3 zero;
    public PhotonView PView;
    public PhotonView View { get { return PView; } }
    BotLobby bot;
    int id;
    public void InLobby()
    {
        // Bot slots exist only on the server, so on a client this object is switched off.
        if (!Virtual.isServer) {
            gameObject.SetActive(false);
            
        }else {
            // The list and the 15-entry arrays are reset before spawning, so the lobby can be
            // rebuilt without stale slots. Virtual.AddBot is how BotLobby.Kick reaches the slots.
            tanks.Clear();
            Tanks = new Tanker[0];
            Virtual.AITanks = new string[15];
            Virtual.AIHas = new bool[15];
            Virtual.AddBot = this;
        }
        if (Virtual.isServer)
        {
            for (int i = 0; i < 15; i++)
            {
                // PhotonNetwork.Instantiate creates the slot on every peer from the prefab named
                // like ReadyObject. BotLobby.Start then sets the slot's parent and transform.
                GameObject slotObject = PhotonNetwork.Instantiate(ReadyObject.name, one, identity, 0);
                bot = slotObject.GetComponent<BotLobby>();
                // The id must equal the index i, because BotLobby indexes Tanks, AITanks and AIHas
                // with it.
                bot.id = i;
                tanks.Add(new Tanker(i, slotObject, bot.View));
                Tanks = tanks.ToArray();
            }
        }

    }
    void Update()
    {
        // The count is redone every frame so SpawnAI follows both DoAddBot and Kick; three active
        // slots make it 3.
        int activeBots = 0;
        foreach (Tanker tanker in Tanks)
        {
            if (tanker.Active)
            {
                activeBots++;
            }
        }
        Virtual.SpawnAI = activeBots;
        transform.SetAsLastSibling();
    }
    /// <summary>
    /// Returns the index of the first slot whose object is missing or destroyed, or -1 when every
    /// slot still has one.
    /// </summary>
    int GetFreeTanker()
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].Obj == null)
            {
                return i;
            }
        }
        return -1;
    }
    public void DoAddBot()
    {
        // SpawnAI comes from the last Update, so the limit of 15 is checked against last frame's
        // count. The loop itself only picks a slot that is not Active yet.
        if (Virtual.SpawnAI < 15)
        {
            if (Virtual.isServer)
            {
                for (int i = 0; i < Tanks.Length; i++)
                {
                    if (!Tanks[i].Active)
                    {
                        Tanks[i].Active = true;
                        Virtual.AIHas[i] = true;
                        // The call is buffered via the server so players who join later also see
                        // the bot. The slot is named by its view ID, which every peer resolves
                        // with PhotonView.Find.
                        View.RPC("SyncActivate", PhotonTargets.AllBufferedViaServer, Tanks[i].View.viewID);
                        break;
                    }
                }
            }
        }
    }
    [PunRPC]
    void SyncActivate(int viewID)
    {
        // Runs on every peer and enables both the slot object and its layout entry, so the row
        // takes up space in the list again.
        BotLobby CurBot = PhotonView.Find(viewID).GetComponent<BotLobby>();
        CurBot.go.SetActive(true);
        CurBot.Element.enabled = true;
    }
    static System.Type thisClassType= typeof(AddBot);
}
/// <summary>
/// Per-slot record. Active starts false, so a new slot holds no bot until DoAddBot sets it.
/// </summary>
[System.Serializable]
public class Tanker
{
    public int id;
    public GameObject Obj;
    public bool Active;
    public PhotonView View;
    public Tanker(int id, GameObject go, PhotonView view)
    {
        this.id = id;
        Obj = go;
        Active = false;
        this.View = view;
    }
}
public class BotLobby : PlayerInLobby
{
    public int id;
    public float[] white;
    public UnityEngine.UI.LayoutElement Element;
    /// <summary>
    /// Bot rows are moved to the end of their parent's children.
    /// </summary>
    protected override void SetAsFirst()
    {
        tr.SetAsLastSibling();
    }
    public override void Start()
    {
        // On every peer the row goes under the match's player list, with a zeroed position, unit
        // scale and identity rotation.
        Save = Virtual.Save;
        tr.SetParent(Virtual.MatchControl.PlayerChildHere);
        tr.position = zero3;
        tr.localScale = one;
        tr.localRotation = identity;
        // Only the owning peer sends the initial setup: the name Bot, weapon and tank 0 with the
        // white array, and then SyncDeactive. That last call keeps the slot hidden until DoAddBot
        // activates it.
        if (isMine)
        {
            ChangeName("Bot");
            PlayerName.enabled = false;
            View.RPC("ChangeWeapon", PhotonTargets.AllBufferedViaServer, 0, white, 0);
            View.RPC("ChangeTank", PhotonTargets.AllBufferedViaServer, 0, white);
            View.RPC("SyncDeactive", PhotonTargets.AllBufferedViaServer);
        }
    }
    void Update()
    {
        // The layout entry follows the object's active state, so a hidden slot leaves no gap in
        // the list.
        Element.enabled = go.activeSelf;
        try
        {
            if (go.activeSelf)
            {
                // The chosen tank's name is published for this slot. Any exception is logged, and
                // the next frame tries again.
                Virtual.AITanks[id] = Save.NullTanks[TheTank].Name;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
    [PunRPC]
    public override void SyncName(string Name)
    {
        base.SyncName(Name);
    }
    public void ChangeTankToNew()
    {
        // Only the server cycles the tank, wrapping to the first one: with three tanks, index 2
        // goes back to 0. The buffered ChangeTank keeps late joiners in step.
        if (Virtual.isServer)
        {
            if (TheTank < Save.NullTanks.Length - 1)
            {
                TheTank += 1;
                View.RPC("ChangeTank", PhotonTargets.AllBufferedViaServer, TheTank, white);
            }
            else
            {
                TheTank = 0;
                View.RPC("ChangeTank", PhotonTargets.AllBufferedViaServer, TheTank, white);
            }
            Virtual.AITanks[id] = Save.NullTanks[TheTank].Name;
        }
    }
    public override void Kick()
    {
        // Clears this slot in all three per-slot stores before hiding it everywhere, so Update's
        // count drops and DoAddBot can reuse the slot.
        Virtual.AddBot.Tanks[id].Active = false;
        Virtual.AITanks[id] = string.Empty;
        Virtual.AIHas[id] = false;
        View.RPC("SyncDeactive", PhotonTargets.AllBufferedViaServer);
    }
    [PunRPC]
    void SyncDeactive()
    {
        go.SetActive(false);
        Element.enabled = false;
    }
    public static System.Type thisClassType2 = typeof(BotLobby);
}
