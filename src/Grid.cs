/*
 * Builds a grid maze and shares it over Photon. The server fills the grid with cell prefabs, draws
 * one random direction order per cell, and carves passages depth-first by destroying whatever the
 * Layers mask hits between neighbours. It then sends the seeds, grid size, Maze-tagged positions
 * and weapon flags in one buffered RPC, and clients rebuild the same maze from those seeds. The
 * build order CreateGrid, SetAdjacents, SetStart, FindNext matters, because each step reads what
 * the previous one filled in. The server also spawns a random allowed powerup at a free maze point
 * every SpawnPowerupTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Grid : MonoBehaviour
{
    public Transform CellPrefab;
    public Vector2 GridSize;
    public float Buffer;
    public PhotonView PView;
    public PhotonView View { get { return PView; } }
    bool Started = false;
    public List<Vector3> Vector3s = new List<Vector3>();
    public float SpawnPowerupTime;
    public PowerupsContainer[] AllPowerups;
    /// <summary>
    /// Holds the prefabs left after Start's filtering; DoPowerups picks among them by index.
    /// </summary>
    GameObject[] Powerups;
    /// <summary>
    /// Spawn slots built from the Maze-tagged objects. A slot is free while its Spawned reference
    /// is null, which is also true once that powerup is destroyed.
    /// </summary>
    MazePoint[] Mazes;
    /// <summary>
    /// Sized (2x+1) by (2y+1) for an x by y grid, so a 5 by 4 grid gives 11 by 9. This leaves room
    /// for FindNext to mark both cells and the square between them.
    /// </summary>
    public int[,] LabirintMatrix;
    List<GameObject> AllCell = new List<GameObject>();
    public List<GameObject> PowerupsSpawned = new List<GameObject>();
    public CameraPosition CameraPosition;
    /// <summary>
    /// The cell count, x times y. FindSpawnPoint and IsValidMazeData both compare against it.
    /// </summary>
    int GridSizeRaw = 0;
    Transform[,] GridArr;
    // Use this for initialization
    void Awake()
    {
        // Registered in Awake so other scripts, such as PositionByMaze, can read GridSize through
        // Virtual.Generator.
        Virtual.Generator = this;
    }
    public static Type thisClassType = typeof(Grid);
    private void Start()
    {
        // Clients build nothing here; their maze arrives through SendVectors.
        if (!Virtual.isServer)
            return;
        GridSize.x = Virtual.MazeScale.x;
        GridSize.y = Virtual.MazeScale.y;
        GridSizeRaw = (int)(GridSize.x * GridSize.y);

        List<GameObject> allowed = new List<GameObject>();
        // An addon is always kept. Any other powerup is dropped only when the first WeaponBan
        // matching its Type is disabled, and it is kept when no ban names it.
        foreach (PowerupsContainer powerup in AllPowerups) {
            bool keep = true;
            if (!powerup.ItsAddon) {
                foreach (WeaponBan ban in Virtual.WeaponOnServer) {
                    if (ban.Weapon == powerup.Type) {
                        keep = ban.Enabled;
                        break;
                    }
                }
            }
            if (keep) {
                allowed.Add(powerup.gameObject);
            }
        }
        Powerups = allowed.ToArray();

        LabirintMatrix = new int[(int)(GridSize.x * 2) + 1, (int)(GridSize.y * 2) + 1];
        if (Virtual.isServer) {
            StartServer();
        }
    }
    void CheckOld() {
        if (AllCell.Count > 0) {
            foreach (GameObject go in AllCell) {
                Destroy(go);
            }
            AllCell.Clear();
        }
    }
    public void StartServer() {
        // Every list is emptied so a rebuild on the same object starts from a blank state; seeds
        // would otherwise keep the previous maze's directions.
        CompletedSet.Clear();
        seeds.Clear();
        Vector3s.Clear();
        Set.Clear();
        CheckOld();
        LabirintMatrix = new int[(int)(GridSize.x * 2) + 1, (int)(GridSize.y * 2) + 1];

        // Cancelled first so that a rebuild does not stack a second repeating spawner.
        CancelInvoke("DoPowerups");
        CreateGrid();
        SetAdjacents(true);
        // Carving starts from cell 0,0.
        SetStart(0, 0);
        FindNext();

        // Every Maze-tagged object becomes both a powerup slot and a candidate spawn position.
        GameObject[] tagged = GameObject.FindGameObjectsWithTag("Maze");
        List<MazePoint> points = new List<MazePoint>();
        foreach (GameObject point in tagged) {
            points.Add(new MazePoint(point));
        }
        Mazes = points.ToArray();
        foreach (MazePoint mazePoint in Mazes) {
            Vector3s.Add(mazePoint.positionMaze);
        }

        // The flags follow WeaponOnServer's order, and the receiver matches them by index against
        // Save.Weapons, so the two lists must line up.
        List<bool> weaponsEnabled = new List<bool>();
        foreach (WeaponBan ban in Virtual.WeaponOnServer) {
            weaponsEnabled.Add(ban.Enabled);
        }

        CheckOld();
        // The server also receives this call as master client and runs SendVectors itself, so its
        // own cells are rebuilt from the same seeds.
        View.RPC("SendVectors", PhotonTargets.AllBufferedViaServer, Vector3s.ToArray(), seeds.ToArray(), GridSize, GridSizeRaw, weaponsEnabled.ToArray());

        // The first powerup comes after SpawnPowerupTime seconds, then one more every
        // SpawnPowerupTime seconds.
        InvokeRepeating("DoPowerups", SpawnPowerupTime, SpawnPowerupTime);
        CameraPosition.DoStart();

    }
    /// <summary>
    /// Rebuilds the cells from the received seeds; no random numbers are drawn here, so every peer
    /// carves the same maze.
    /// </summary>
    void StartClient() {
        CheckOld();
        LabirintMatrix = new int[(int)(GridSize.x * 2) + 1, (int)(GridSize.y * 2) + 1];
        CreateGrid();
        SetAdjacents(false);
        SetStart(0, 0);
        FindNext();
    }
    /// <summary>
    /// Returns whether any slot is free and passes the number of free slots out through Counted.
    /// </summary>
    bool HasSpawnPoint(out int Counted) {
        int free = 0;
        foreach (MazePoint point in Mazes) {
            if (point.Spawned == null) {
                free++;
            }
        }
        Counted = free;
        if (free > 0) {
            return true;
        }
        return false;
    }
    List<int> seeds = new List<int>();
    public List<Transform> Set = new List<Transform>();
    public List<Transform> CompletedSet = new List<Transform>();
    [PunRPC]
    public void SendVectors(Vector3[] all, int[] i, Vector2 grid, int raw, bool[] weapons, PhotonMessageInfo info) {
        // Only the server's maze and weapon bans count; any other peer's call is ignored.
        if (!info.sender.isMasterClient) {
            return;
        }
        // Data that does not match its grid size is dropped, because SetAdjacents indexes seeds as
        // ix * GridSize.y + iz.
        if (!IsValidMazeData(all, i, grid, raw, weapons)) {
            Debug.LogWarning("SendVectors: received maze data does not match its grid size.");
            return;
        }
        // Bans are rebuilt by index, so weapons[g] decides Save.Weapons[g]; any extra flags are
        // ignored.
        List<WeaponBan> bans = new List<WeaponBan>();
        for (int g = 0; g < Virtual.Save.Weapons.Length; g++) {
            bans.Add(new WeaponBan() {
                Weapon = Virtual.Save.Weapons[g].Type,
                Enabled = weapons[g]
            });
        }
        Virtual.WeaponOnServer = bans.ToArray();

        GridSize = grid;
        GridSizeRaw = raw;

        // Fresh lists replace the old ones before StartClient reads the seeds.
        CompletedSet = new List<Transform>();
        seeds = new List<int>();
        Vector3s = new List<Vector3>();
        Set = new List<Transform>();

        Vector3s.AddRange(all);
        seeds.AddRange(i);
        StartClient();
        CameraPosition.DoStart();
    }
    /// <summary>
    /// Requires one seed per cell: for a 5x4 grid both seeds.Length and raw must be 20. NaN fails the
    /// &gt;= 0 tests.
    /// </summary>
    private bool IsValidMazeData(Vector3[] all, int[] seeds, Vector2 grid, int raw, bool[] weapons) {
        if (all == null || seeds == null || weapons == null)
            return false;
        if (weapons.Length < Virtual.Save.Weapons.Length)
            return false;
        if (!(grid.x >= 0) || !(grid.y >= 0))
            return false;
        int gx = (int)grid.x;
        int gy = (int)grid.y;
        if (gx < 0 || gy < 0)
            return false;
        // The product is taken as a long so a large grid cannot wrap around before the comparison.
        long cells = (long)gx * gy;
        return cells == seeds.Length && raw == seeds.Length;
    }
    public Vector3 FindSpawnPoint() {
        // Whole blocks of GridSizeRaw entries are dropped from the front until at most GridSizeRaw
        // remain. With 20 cells and 45 entries, 45 becomes 25 and then 5, and one of those 5 is
        // picked. An empty list makes the indexing throw.
        while (Vector3s.Count > GridSizeRaw) {
            Vector3s.RemoveRange(0, GridSizeRaw);
        }
        return Vector3s[UnityEngine.Random.Range(0, Vector3s.Count)];
    }
    public LayerMask Layers;
    void SpawnPowerup(int id) {
        int freeCount;
        if (HasSpawnPoint(out freeCount)) {
            // When fewer than a quarter of the cells' worth of slots are free, the first free slot
            // is taken. With 20 cells the threshold is 5, so 3 free slots are scanned in order.
            if (freeCount < GridSize.x * GridSize.y / 4) {
                for (int g = 0; g < Mazes.Length; g++) {
                    if (Mazes[g].Spawned == null) {
                        // The powerup is network-instantiated so it appears on every peer, and
                        // keeping the reference marks the slot as taken.
                        Mazes[g].Spawned = PhotonNetwork.Instantiate(Powerups[id].name, Mazes[g].positionMaze, Quaternion.identity, 0);
                        break;
                    }
                }
            } else {
                // Otherwise random slots are tried until a free one turns up; HasSpawnPoint has
                // already confirmed that at least one exists.
                bool done = false;
                while (!done) {
                    int g = UnityEngine.Random.Range(0, Mazes.Length);
                    if (Mazes[g].Spawned == null) {
                        Mazes[g].Spawned = PhotonNetwork.Instantiate(Powerups[id].name, Mazes[g].positionMaze, Quaternion.identity, 0);
                        done = true;
                    }
                }
            }
        }
    }
    void DoPowerups() {
        // Every allowed powerup has the same chance of being picked.
        SpawnPowerup(UnityEngine.Random.Range(0, Powerups.Length));
    }
    void CreateGrid() {
        int sizeX = (int)GridSize.x;
        int sizeZ = (int)GridSize.y;
        // Cells are placed Buffer apart, so with Buffer 3 cell 2,1 sits at 6,0,3. Cell.Position
        // keeps the grid coordinates.
        GridArr = new Transform[sizeX, sizeZ];
        Transform cell;
        for (int ix = 0; ix < sizeX; ix++) {
            for (int iz = 0; iz < sizeZ; iz++) {
                cell = Instantiate(CellPrefab, new Vector3(ix, 0, iz) * Buffer, Quaternion.identity);
                AllCell.Add(cell.gameObject);
                cell.GetComponent<Cell>().Position = new Vector3(ix, 0, iz);
                GridArr[ix, iz] = cell;
            }
        }
    }
    private void SetStart(int x, int z) {
        // The start cell goes on the front of Set and is removed from its neighbours' working
        // lists, so no later step carves back into it.
        Set.Insert(0, GridArr[x, z]);
        foreach (Transform adj in Set[0].GetComponent<Cell>().Adjacents) {
            adj.GetComponent<Cell>().Adjacents.Remove(Set[0]);
        }
    }
    private void SetAdjacents(bool isServer) {
        for (int ix = 0; ix < GridSize.x; ix++) {
            for (int iz = 0; iz < GridSize.y; iz++) {
                if (!GridArr[ix, iz])
                    continue;
                int randomID;
                // The server draws 0 to 3 per cell in x-major order and appends each value.
                // Clients read seeds[ix*GridSize.y+iz], which follows the same order: in a 5 by 4
                // grid, cell 2,3 uses entry 11.
                if (isServer) {
                    randomID = UnityEngine.Random.Range(0, 4);
                    seeds.Add(randomID);
                }
                else {
                    randomID = seeds[ix * (int)GridSize.y + iz];
                }
                // The seed only rotates the order in which the four directions are added. A seed
                // of 2 gives back, right, left, forward, and FindNext takes neighbours in that
                // order.
                for (int i = 0; i < 4; i++)
                    SetAdjacentsByID((randomID + i) % 4, ix, iz);
            }
        }
    }

    /// <summary>
    /// Adjacents is the working list that carving trims, while AllAdjacents keeps every real
    /// neighbour so those links can be undone later. Neighbours outside the grid or missing are
    /// skipped.
    /// </summary>
    private void SetAdjacentsByID(int direction, int ix, int iz) {
        Transform GridElem = GridArr[ix, iz];
        Cell thisCell = GridElem.GetComponent<Cell>();
        switch (direction) {
            case 0://left
                if ((ix - 1 >= 0) && GridArr[ix - 1, iz]) {
                    thisCell.Adjacents.Add(GridArr[ix - 1, iz]);
                    thisCell.AllAdjacents.Add(GridArr[ix - 1, iz]);
                }
                break;
            case 3://right
                if ((ix + 1 < GridSize.x) && GridArr[ix + 1, iz]) {
                    thisCell.Adjacents.Add(GridArr[ix + 1, iz]);
                    thisCell.AllAdjacents.Add(GridArr[ix + 1, iz]);
                }
                break;
            case 2://back
                if ((iz - 1 >= 0) && GridArr[ix, iz - 1]) {
                    thisCell.Adjacents.Add(GridArr[ix, iz - 1]);
                    thisCell.AllAdjacents.Add(GridArr[ix, iz - 1]);
                }
                break;
            case 1://forvard
                if ((iz + 1 < GridSize.y) && GridArr[ix, iz + 1]) {
                    thisCell.Adjacents.Add(GridArr[ix, iz + 1]);
                    thisCell.AllAdjacents.Add(GridArr[ix, iz + 1]);
                }
                break;
        }
    }
    /// <summary>
    /// Depth-first carving, with Set as a stack whose top is index 0. Each pass takes the current
    /// cell's first remaining neighbour and destroys what the Layers mask hits on a ray of length
    /// Buffer, one unit above the cell, aimed at that neighbour. It marks both cells and their
    /// midpoint in LabirintMatrix and pushes the neighbour. The neighbour is then removed from
    /// every cell's working list so it is entered only once. A cell with no neighbours left moves
    /// to CompletedSet, and once Set is empty the loop ends.
    /// </summary>
    private void FindNext() {
        while (Set.Count != 0) {
            if (Set.Count == 0) {
                return;
            }
            Transform CurrentCell = Set[0];
            Cell CurCell = Set[0].GetComponent<Cell>();
            if (CurCell.Adjacents.Count == 0)
                AddToCompletedSet(CurrentCell);
            Transform newCell;
            Cell CurNewCell;
            for (int i = 0; i < CurCell.Adjacents.Count; i++) {
                newCell = CurCell.Adjacents[0];
                CurNewCell = newCell.GetComponent<Cell>();

                RaycastHit[] hits = Physics.RaycastAll(CurrentCell.position + Vector3.up, newCell.position - CurrentCell.position, Buffer, Layers);
                foreach (RaycastHit hit in hits) {
                    Destroy(hit.transform.gameObject);
                }
                // The square between two cells is their average: Realy 1,1 and 3,1 also mark 2,1.
                LabirintMatrix[CurCell.Realy.x, CurCell.Realy.y] = LabirintMatrix[CurNewCell.Realy.x, CurNewCell.Realy.y] = LabirintMatrix[(CurCell.Realy.x + CurNewCell.Realy.x) / 2, (CurCell.Realy.y + CurNewCell.Realy.y) / 2] = 1;

                Set.Insert(0, newCell);
                foreach (Transform adj in CurNewCell.AllAdjacents)
                    adj.GetComponent<Cell>().Adjacents.Remove(newCell);
                CurNewCell.Adjacents.Remove(CurrentCell);
                if (CurNewCell.Adjacents.Count == 0)
                    AddToCompletedSet(newCell);
            }
        }
    }
    /// <summary>
    /// Takes the cell off the stack and unlinks it from every neighbour in both directions.
    /// </summary>
    private void AddToCompletedSet(Transform toAdd) {
        Set.Remove(toAdd);
        CompletedSet.Add(toAdd);
        Cell cell = toAdd.GetComponent<Cell>();
        for (int i = cell.AllAdjacents.Count - 1; i >= 0; i--) {
            Transform adj = cell.AllAdjacents[i];
            Cell adjCell = adj.GetComponent<Cell>();
            adjCell.Adjacents.Remove(toAdd);
            cell.Adjacents.Remove(adj);
        }
    }
    public Transform Parrent;
    private int curId = 0;
}
/// <summary>
/// A powerup slot. Its position is copied once when the slot is built, and Spawned starts null,
/// meaning free.
/// </summary>
[System.Serializable]
public class MazePoint
{
    public Vector3 positionMaze;
    public GameObject Spawned;
    public MazePoint(GameObject go)
    {
        positionMaze = go.transform.position;
    }
}
