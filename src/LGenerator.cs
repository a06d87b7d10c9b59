/*
 * Builds a random maze of wall flags at Start, turns it into NavMesh carving and wall objects, and
 * then asks the respawner to place a tank. WallX holds High*2-1 rows of Width*2-2 walls and WallY
 * holds High*2-2 rows of Width*2-1, all filled at first. A seeded pass clears one of two walls at
 * each interior position, and ScanLaberint then clears one random wall around each interior cell.
 * SpawnAll reads only the final Empty flags, so it must run after both passes.
 */
using UnityEngine;
using UnityEngine.AI;
using System;

public class LGenerator : MonoBehaviour {

    public GameObject CubeX;
    public GameObject CubeY;
    public int Width;
    public int High;
    public Wall[][] WallX;
    public Wall[][] WallY;
    public int RandomSeed;
    public Transform Parrent;
    public NavMeshObstacle[] NavigationX;
    public NavMeshObstacle[] NavigationY;
    public Respawner Respawn;
    Vector3 zero = Vector3.zero;

    /// <summary>
    /// Around interior cell (i, j) the four walls are WallX[i][j], WallX[i+1][j], WallY[i][j] and
    /// WallY[i][j+1]; Random.Range(0, 4) picks one to clear. Clearing a wall that is already empty
    /// changes nothing.
    /// </summary>
    void ScanLaberint()
    {
        Wall left, right, above, below;
        int side;
        for(int i = 1; i < WallX.Length-2; i++)
        {
            for(int j = 1; j < WallX[i].Length-1; j++)
            {
                below = WallX[i][j];
                above = WallX[i + 1][j];
                left = WallY[i][j];
                right = WallY[i][j + 1];
                side = UnityEngine.Random.Range(0, 4);
                    if (side == 0) below.Empty = true;
                    else if (side == 1) above.Empty = true;
                    else if (side == 2) left.Empty = true;
                    else if (side == 3) right.Empty = true;
                
            }
        }
    }
    /// <summary>
    /// Samples a random point within 10 units of Parrent and returns the closest NavMesh position
    /// within 1000 units, over all areas.
    /// </summary>
    public Vector3 FindSpawnPoint()
    {
        NavMeshHit hit;
        Vector3 randomPoint = Parrent.position + UnityEngine.Random.insideUnitSphere * 10f;
        NavMesh.SamplePosition(randomPoint, out hit, 1000f, NavMesh.AllAreas);
        return hit.position;
    }
    void Start () {
        // Replaces any value set in the Inspector. The seed is kept in RandomSeed, and every wall
        // draw comes after InitState, so the same seed gives the same layout.
        RandomSeed = UnityEngine.Random.Range(Int32.MinValue + 1, Int32.MaxValue);
        WallX = new Wall[High * 2 - 1][];
        WallY = new Wall[High * 2 - 2][];
        for (int i = 0; i < WallX.Length; i++)
        {
            WallX[i] = new Wall[Width * 2 - 2];
            for (int j = 0; j < WallX[i].Length; j++)
            {
                WallX[i][j] = new Wall();
            }
        }
        for (int i = 0; i < WallY.Length; i++)
        {
            WallY[i] = new Wall[Width * 2 - 1];
            for (int j = 0; j < WallY[i].Length; j++)
            {
                WallY[i][j] = new Wall();
            }
        }
        UnityEngine.Random.InitState(RandomSeed);
        // Starts at 1 and stops one short of the row end, so border walls are never cleared. Each
        // position clears either its WallY or its WallX; with Width 3, j runs from 1 to 3.
        for (int i = 1; i < WallY.Length; i++)
        {
            for (int j = 1; j < WallY[i].Length-1; j++)
            {
                if (UnityEngine.Random.Range(0, 2) == 0) WallY[i][j].Empty = true;
                else WallX[i][j].Empty = true;
            }
        }
        ScanLaberint();
        SpawnAll();
       
    }
    void SpawnAll()
    {
        for (int i = 0; i < WallX.Length; i++)
        {
            for (int j = 0; j < WallX[i].Length; j++)
            {
                // Obstacles are stored flat, row by row. WallX[i][j] maps to index
                // i*(Width*2-2)+j, so NavigationX needs (High*2-1)*(Width*2-2) entries and
                // NavigationY (High*2-2)*(Width*2-1), 20 each for a 3×3 maze. A filled wall carves
                // and an empty one does not.
                NavigationX[i * (Width * 2 - 2) + j].carving = !WallX[i][j].Empty;
            }
        }
        for (int i = 0; i < WallY.Length; i++)
        {
            for (int j = 0; j < WallY[i].Length; j++)
            {
                NavigationY[i * (Width * 2 - 1) + j].carving = !WallY[i][j].Empty;
            }
        }
        GameObject cube;
        Vector3 pos;
        // WallY pieces are turned 90 degrees about z and sit at x = j*1.5. WallX pieces sit at x =
        // 0.75 + j*1.5, half a 1.5 step further along.
        Quaternion rotX = Quaternion.Euler(new Vector3(0, 0, 90));
        for (int i = 0; i < WallY.Length; i++)
        {
            for (int j = 0; j < WallY[i].Length; j++)
            {
                if (WallY[i][j].Empty == false)
                {
                    pos = new Vector3(j * 1.5f, 0.71f + i * 1.5f, 0f);
                    cube = Instantiate(CubeY, pos, rotX);
                    cube.transform.SetParent(this.Parrent);
                }
            }
        }
        for (int i = 0; i < WallX.Length; i++)
        {
            for (int j = 0; j < WallX[i].Length; j++)
            {
                if (WallX[i][j].Empty == false)
                {
                    pos = new Vector3(0.75f + j * 1.5f, i * 1.5f-0.04f, 0f);
                    cube = Instantiate(CubeX, pos, Quaternion.identity);
                    cube.transform.SetParent(this.Parrent);
                }
            }
        }
        // The walls are laid out in the XY plane under Parrent. Resetting its position and
        // rotating it 90 degrees about x turns the whole maze onto the horizontal XZ plane before
        // the tank is respawned.
        Parrent.position = zero;
        Parrent.rotation = Quaternion.Euler(new Vector3(90f, 0, 0f));
        Respawn.RespawnTank(5f);
    }
}
/// <summary>
/// Empty marks a wall position as open; filled walls are spawned as objects and carve the NavMesh.
/// </summary>
[Serializable] public class Wall
{
    public bool Empty;
    public bool Connected;
}
[Serializable]public class PowerupsContainer
{
    public string Name;
    public GameObject gameObject;
    public WeaponType Type;
    public bool ItsAddon;
}
