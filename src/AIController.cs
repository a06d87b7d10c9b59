/*
 * Drives one computer-controlled tank each frame. It picks a goal cell from the game mode and the
 * weapon timer, asks a background worker for a grid path to that cell, and steers along the
 * returned waypoints while tracing shot rays to decide when to fire. Path results pass through the
 * static Paths list, which all AI instances share: AddMe claims a slot and its index becomes id,
 * UpdatePath registers a WorkPath job with AIThreading and marks the slot busy, and the worker's
 * call to UpdateThePath stores the path and raises HasPath, which the next Update copies into
 * Path. Copies that are not owned by this client's PhotonView disable themselves in Start. When
 * the MegaLaser is equipped, LateUpdate does the aiming and firing in a separate loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class AIController : MonoBehaviour
{
    /// <summary>
    /// Slot list indexed by each AI's id, written from worker callbacks through UpdateThePath.
    /// AddMe reuses a slot once Death has cleared its Used flag.
    /// </summary>
    public static List<PathByID> Paths = new List<PathByID>();
    /// <summary>
    /// Recreated together with Paths in Start if Paths has been set to null.
    /// </summary>
    public static List<ThreadStart> ReadyForWork = new List<ThreadStart>();
    public TankController MyTank;
    public Gun_All MyGun;
    /// <summary>
    /// Update replaces this with a fresh clone of the generator's matrix each frame, before any
    /// UpdatePath call passes it to a search.
    /// </summary>
    public int[,] LabirintMatrix;
    Vector3 Direction;
    Vector3 LastPoint;
    public Transform RayPosition;
    /// <summary>
    /// Current waypoints in world space, with the next target at index 0. It starts empty, so the
    /// Length checks in Update and CheckPathOptimization hold before the first path arrives.
    /// </summary>
    Vector3[] Path = new Vector3[0];

    /// <summary>
    /// Index of this AI's slot in Paths, assigned in AddMe. The first AI keeps the default 0.
    /// </summary>
    int id;
    /// <summary>
    /// Set in Start to twice the generator grid size plus one on each axis. A 5 by 4 grid gives 11
    /// by 9. Both values are handed to WorkPath.
    /// </summary>
    public int xLabirint;
    public int yLabirint;
    public Transform tr;
    GameObject enemySaved;
    GameObject NearestPowerup;
    Transform[] AllMazes;
    Cell enemyCell;
    Cell myCell;
    /// <summary>
    /// Running minimum for the nearest-powerup scans. It is reset to a large value before each
    /// scan, so the first powerup checked always wins at first.
    /// </summary>
    float Distance = 1000f;
    float curDistance;
    public Vector3 enemyPos;
    Vector3 position;
    Vector3 down = Vector3.down;
    Vector3 ToTarget = Vector3.zero;
    public Vector3 myMaze;
    public Vector3 enemyMaze;
    Vector3 v = Vector3.zero;
    WeaponState WeaponState;
    Brain MyBrain;
    GoState GoState;
    /// <summary>
    /// Picks a random player once and caches it in enemySaved until that object reads as null. If
    /// the pick is this tank, the index moves to another entry: any index above 0 becomes 0, and 0
    /// becomes 1. For example, with this tank at index 2 and 2 drawn, the first player is taken
    /// instead.
    /// </summary>
    GameObject NearestEnemy
    {
        get
        {
            if (enemySaved == null)
            {
                int index = UnityEngine.Random.Range(0, Info.Players.Count);
                if (Info.Players[index].Tank.PlayerID == MyTank.PlayerID)
                {
                    if (index > 0)
                    {
                        index = 0;
                    }
                    else
                    {
                        index = 1;
                    }
                }
                if (Info.Players.Count == 0 || Info.Players[index] == null)
                {
                    return null;
                }
                enemySaved = Info.Players[index].gameObject;
            }

            return enemySaved;
        }
    }
    /// <summary>
    /// Builds a new array from Generator.PowerupsSpawned on every read, so the Length check and the
    /// foreach in Update each take their own snapshot.
    /// </summary>
    GameObject[] Powerups
    {
        get
        {
            return Generator.PowerupsSpawned.ToArray();
        }
    }
    /// <summary>
    /// Together with LastAngle, records the last turn direction and the angle to the target at that
    /// time. The steering code keeps turning the same way while the angle shrinks and reverses when
    /// it grows.
    /// </summary>
    Rot LastUseRotation;
    float LastAngle;
    [SerializeField]
    public PhotonView PView;

    public PhotonView View
    {
        get
        {
            return PView;
        }
    }

    #region Server System
    public FlagPoint MyBase;
    public FlagPoint EnemyBase;
    /// <summary>
    /// True while this tank's FlagController holds a flag of any team other than None.
    /// </summary>
    bool HasFlag
    {
        get
        {
            return MyTank.FlagController.FlagTeam != PlayerTeam.None;
        }
    }
    bool Wait;
    WaitForEndOfFrame end;
    #endregion


    /// <summary>
    /// Reads and writes the busy flag of this AI's slot. UpdatePath sets it before registering a
    /// job, and UpdateThePath or Death clears it.
    /// </summary>
    bool WorkingInThread
    {
        get
        {
            return Paths[id].WorkInThread;
        }
        set
        {
            Paths[id].WorkInThread = value;
        }
    }

    /// <summary>
    /// Receives both the worker's finished path and the direct handbacks from UpdatePath. It stores
    /// a clone, so later edits to the caller's array do not reach the slot. It then clears the busy
    /// flag, raises HasPath for the next Update, and calls UnregisterThread on every call, direct
    /// ones included.
    /// </summary>
    public static void UpdateThePath(Vector3[] path, int id)
    {        
        Paths[id].Path = (Vector3[])path.Clone();
        Paths[id].WorkInThread = false;
        Paths[id].HasPath = true;
        AIThreading.instance.UnregisterThread();
    }

    #region Work Position
    /// <summary>
    /// Horizontal distance in the XZ plane, ignoring height. For example, (0,5,0) to (3,0,4) gives
    /// sqrt(9+16) = 5.
    /// </summary>
    float distance(Vector3 v1, Vector3 v2)
    {
        float Dx = v1.x - v2.x;
        Dx *= Dx;
        float Dz = v1.z - v2.z;
        Dz *= Dz;
        return Mathf.Sqrt(Dx + Dz);
    }

    /// <summary>
    /// Looks for the first waypoint within 0.2 of the tank. If one is found, rest holds only the
    /// waypoints after it. For example, with five waypoints and a match at index 1, RemoveRange(0,
    /// 2) leaves indices 2 to 4. With an empty Path or no match, it returns false and an empty
    /// rest.
    /// </summary>
    bool CheckPathOptimization(out Vector3[] rest)
    {
        if (Path.Length > 0)
        {
            Vector3 myPos = tr.position;
            int index = 0;
            bool onPath = false;

            for (; index < Path.Length; index++)
            {
                if (distance(myPos,Path[index]) < 0.2f)
                {
                    onPath = true;
                    break;
                }
            }

            if (onPath)
            {
                var remaining = new List<Vector3>(Path);
                remaining.RemoveRange(0, index + 1);
                rest = remaining.ToArray();
                return true;
            }
        }
        rest = new Vector3[0];
        return false;
    }

    /// <summary>
    /// Chooses one of three outcomes each call: hand back the part of Path that remains past the
    /// tank, start a new background search, or hand back the current Path unchanged. While a search
    /// is running and the tank is not on a waypoint, it does nothing.
    /// </summary>
    void UpdatePath(int xPos, int zPos, int xEnemy, int zEnemy, int[,] matrix)
    {
        // A path the worker delivered after this frame's Update read the slot is left for the
        // next frame, so the handback below cannot overwrite it.
        if (Paths[id].HasPath)
        {
            return;
        }

        Vector3[] rest;
        bool onPath = CheckPathOptimization(out rest);
        // When the tank and the goal share a cell, the search is restarted even though neither
        // endpoint changed since the last request.
        bool SamePosition = xPos == xEnemy && zPos == zEnemy;

        // Standing on a waypoint takes priority: the rest of the path is handed back through the
        // else branch and no search starts, even if the endpoints have moved.
        if (!onPath && !WorkingInThread)
        {
            // The Last* fields hold the endpoints of the last request. If they match and the cells
            // differ, the current Path is handed back instead of searching again.
            if (LastMyXPos != xPos || LastMyZPos != zPos || xEnemy != LastEnemyXPos || zEnemy != LastEnemyZPos || SamePosition)
            {
                LastMyXPos = xPos;
                LastMyZPos = zPos;
                LastEnemyXPos = xEnemy;
                LastEnemyZPos = zEnemy;

                if (lastThread != null)
                {
                    Thread previous = lastThread;
                    lastThread = null;
                    previous.Interrupt();
                }

                // The callback and id route the worker's result into this AI's own slot. The start
                // and goal are grid coordinates taken from Cell.Realy.
                var search = new WorkPath(xPos, zPos, xEnemy, zEnemy, matrix, UpdateThePath, id, xLabirint, yLabirint);

                // Until the worker calls back, the slot is busy: no new search and no handback.
                WorkingInThread = true;
                AIThreading.instance.RegisterThread(search.Work);
            }
            else
            {
                // Because UpdateThePath clones the array and raises HasPath, the next Update
                // reassigns an equal copy of the current Path.
                UpdateThePath(Path, id);
            }
        }
        else if (onPath)
        {
            UpdateThePath(rest, id);
        }
    }

    /// <summary>
    /// Frees the slot for the next AddMe and clears its busy flag. The stored Path and HasPath are
    /// not touched here.
    /// </summary>
    public void Death()
    {
        Paths[id].Used = false;
        Paths[id].WorkInThread = false;
    }

    /// <summary>
    /// The first AI takes a new slot with id 0; later ones a free slot or a new one. The slot taken
    /// is marked Used so no other AI shares it.
    /// </summary>
    void AddMe()
    {
        if (Paths.Count == 0)
        {
            Paths.Add(new PathByID());
        }
        else
        {
            bool HasFreePath = false;
            for (int counter = 0; counter < Paths.Count; counter++)
            {
                if (!Paths[counter].Used)
                {
                    HasFreePath = true;
                    id = counter;
                    Paths[counter].Used = true;
                    break;
                }
            }

            if (!HasFreePath)
            {
                // Count is read before Add, so id equals the index of the new slot. For example,
                // with three used slots, id becomes 3.
                id = Paths.Count;
                Paths.Add(new PathByID());
            }
        }
        // This repeats the mark for the empty-list case, where the loop never ran and id is still
        // 0.
        Paths[id].Used = true;
    }

    Thread lastThread;
    float lastUpdate;
    int LastMyXPos;
    int LastMyZPos;
    int LastEnemyXPos;
    int LastEnemyZPos;


    #endregion

    #region Get Position
    /// <summary>
    /// Casts down from one unit above the point to find the maze cell collider beneath it. It
    /// returns null on a miss: Update's own-cell lookup then ends the step, and the lookups inside
    /// its try throw on GetComponent, which the catch absorbs.
    /// </summary>
    Transform GetMazeTransform(Vector3 position)
    {
        position.y++;
        RaycastHit mazeHit;
        // The ray is 30 units long and tests only LayerMaze. The returned bool is not used,
        // because the null collider check below covers a miss.
        Physics.Raycast(position, down, out mazeHit, 30f, LayerMaze);
        if (mazeHit.collider == null)
        {
            Debug.Log(position);
            return null;
        }
        return mazeHit.collider.transform;
    }

    bool Mine;
    public LayerMask LayerMaze;
    #endregion

    #region Networking
    /// <summary>
    /// Start copies this into Mine once, and Update uses the cached value afterward.
    /// </summary>
    bool isMine
    {
        get
        {
            return View.isMine;
        }
    }
    #endregion

    InfoAll Info;
    public ThePlayer MyPlayer;
    ThePlayer TargetPlayer;

    GameModeType ServerGameMode;
    GameMode AiMode;
    /// <summary>
    /// Must run before Update, because it claims the Paths slot that Update indexes and caches the
    /// generator, maze list and matrix. The enemy team is Blue for a Red tank and Red for any other
    /// team, None included. Flag points are created only in CaptureTheFlag.
    /// </summary>
    void Start()
    {
        xLabirint = (int)(Virtual.Generator.GridSize.x * 2f) + 1;
        yLabirint = (int)(Virtual.Generator.GridSize.y * 2f) + 1;
        // If Paths has been set to null, both static lists are recreated empty.
        if (Paths == null)
        {
            Paths = new List<PathByID>(0);
            ReadyForWork = new List<ThreadStart>(0);
        }
        // The slot is claimed before anything reads Paths[id].
        AddMe();

        Mine = isMine;
        ServerGameMode = Virtual.GameMode;
        AiMode = ServerGameMode.GameMode;
        PlayerTeam enemyTeam = PlayerTeam.None;
        Generator = Virtual.Generator;
        if (Mine)
        {
            if (MyTank.MyPlayer.Team == PlayerTeam.Red)
            {
                enemyTeam = PlayerTeam.Blue;
            }
            else
            {
                enemyTeam = PlayerTeam.Red;
            }
            if (ServerGameMode.GameMode == GameMode.CaptureTheFlag)
            {
                EnemyBase = new FlagPoint(enemyTeam);
                MyBase = new FlagPoint(MyTank.MyPlayer.Team);
            }
            Info = Virtual.Info;
            AllMazes = Generator.CompletedSet.ToArray();
            LabirintMatrix = (int[,])Generator.LabirintMatrix.Clone();
        }
        else
        {
            // With the component disabled, Unity skips Update and LateUpdate for copies this
            // client does not own.
            enabled = false;
        }
    }
    /// <summary>
    /// Each frame it first takes a delivered path or drops a reached waypoint, then refreshes map
    /// data, finds its own cell, and decides whether it is armed. After that, the branch for the
    /// current mode picks a goal, requests a path and steers. Any exception inside the try ends the
    /// frame without effect on later frames.
    /// </summary>
    private void Update()
    {
        if (Mine)
        {
            // A delivery is used once: clearing HasPath sends later frames to the trimming branch
            // until the next handback.
            if (Paths[id].HasPath)
            {
                Path = Paths[id].Path;
                Paths[id].HasPath = false;
            }
            else if (Path.Length > 0)
            {
                var remaining = new List<Vector3>(Path);
                // Only the front waypoint is tested, so at most one waypoint is dropped per frame
                // when the tank is within 0.2 of it.
                if (distance(remaining[0], tr.position) < 0.2f)
                {
                    remaining.RemoveAt(0);
                }
                Path = remaining.ToArray();
            }


            // When the first cell object reads as null, as a destroyed Unity object does, the maze
            // list and matrix are reloaded and the rest of the frame is skipped.
            if (AllMazes[0] == null)
            {
                AllMazes = Generator.CompletedSet.ToArray();
                LabirintMatrix = Generator.LabirintMatrix;
                return;
            }
            if (TargetPlayer == null)
            {
                TargetPlayer = GetRandomTank();
            }
            // A fresh copy each frame means the worker never reads the generator's live matrix.
            LabirintMatrix = (int[,])Generator.LabirintMatrix.Clone();
            if (MyGun.CurWeapon == WeaponType.RocketControl)
            {
                // A RocketControl weapon is swapped for FireBall through a buffered RPC sent to
                // all clients via the server.
                View.RPC("ChangeWeapon", PhotonTargets.AllBufferedViaServer, (int)WeaponType.FireBall);
            }

            #region Base
            position = tr.position;
            // A miss under the tank ends the frame here, outside the try.
            Transform maze = GetMazeTransform(position);
            if (maze == null)
            {
                return;
            }
            myCell = maze.GetComponent<Cell>();
            myMaze = myCell.GlobalPosition;

            // Counts as armed when the weapon's timer is due within 0.1 s. An armed tank takes the
            // NoAmmo branches (chase and fire at an enemy), a reloading or unarmed one the HasAmmo
            // branches (pick up powerups).
            if (MyGun.curWeapon.Timer < Time.time + 0.1f && MyGun.CurWeapon != WeaponType.NoWeapon)
            {
                WeaponState = WeaponState.NoAmmo;
            }
            else
            {
                WeaponState = WeaponState.HasAmmo;
            }

            try
            {
                if (AiMode == GameMode.Deathmatch)
                {
                    #region Deathmatch
                    // Armed branch: it paths toward the cached enemy from NearestEnemy and sets
                    // MyBrain to Attack.
                    if (WeaponState == WeaponState.NoAmmo)
                    {
                        Distance = 1000000f;
                        if (NearestEnemy == null)
                        {
                            return;
                        }
                        Distance = 1000000f;
                        enemyPos = NearestEnemy.transform.position;
                        maze = GetMazeTransform(enemyPos);
                        enemyCell = maze.GetComponent<Cell>();
                        enemyMaze = enemyCell.GlobalPosition;
                        // Realy supplies grid coordinates; its y value serves as the z axis of the
                        // search.
                        UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                        MyBrain = Brain.Attack;
                    }
                    else if (Powerups.Length > 0)
                    {
                        Distance = 1000000f;
                        // Picks the powerup with the smallest XZ distance. For example, with
                        // powerups at 3 and 1.5 units, the second becomes NearestPowerup.
                        foreach (var powerup in Powerups)
                        {
                            curDistance = distance(position, powerup.transform.position);
                            if (curDistance < Distance)
                            {
                                NearestPowerup = powerup;
                                Distance = curDistance;
                            }
                        }
                        enemyPos = NearestPowerup.transform.position;
                        maze = GetMazeTransform(enemyPos);
                        enemyCell = maze.GetComponent<Cell>();
                        enemyMaze = enemyCell.GlobalPosition;
                        UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                        MyBrain = Brain.GetNearWeapon;
                    }
                    else if (MyBrain != Brain.GoAway)
                    {
                        //идти куда-либо
                        enemyCell = AllMazes[UnityEngine.Random.Range(0, AllMazes.Length)].GetComponent<Cell>();
                        // A wander goal is drawn only on entering GoAway. Later frames in that
                        // state issue no request, so the tank follows the remaining Path until
                        // another branch changes MyBrain.
                        UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                        MyBrain = Brain.GoAway;
                    }

                    LastPoint = RayPosition.position;
                    Vector3 myPos = tr.position;

                    // Within 0.7 of the front waypoint, and with another waypoint after it, the
                    // front point moves to their midpoint. For example, (0,0,0) and (2,0,0) give
                    // (1,0,0). Repeated each frame, this pulls the target toward the next
                    // waypoint, so the tank starts turning before it reaches the corner.
                    if (Path.Length > 1 && distance(tr.position, Path[0]) < 0.7f)
                    {
                        Path[0] = (Path[0] + Path[1]) / 2f;
                    }
                    // With no waypoints left, the tank gets no movement input this frame.
                    if (Path.Length == 0)
                    {
                        return;
                    }




                    // With the MegaLaser, this steering is skipped, and LateUpdate turns toward
                    // the target tank instead.
                    if (MyGun.CurWeapon != WeaponType.MegaLaser)
                    {
                        ToTarget = (Path[0] - position).normalized;
                        Direction = RayPosition.forward;
                        // Vector3.Angle returns an unsigned value from 0 to 180, so it does not
                        // say which way to turn. The LastAngle comparison below makes that choice.
                        float angle = Vector3.Angle(tr.forward, ToTarget);

                        // On the final waypoint and within 1 unit of the target player, MoveY(-1)
                        // is issued if the forward ray hits an enemy tank. It comes before the
                        // unconditional MoveY(1) that follows.
                        if (TargetPlayer != null && Path.Length == 1)
                        {
                            if (distance(myPos, TargetPlayer.tr.position) < 1f)
                            {
                                if (Physics.Raycast(LastPoint, Direction, out hit))
                                {
                                    var player = hit.collider.GetComponent<ThePlayer>();
                                    if (player != null)
                                    {
                                        if (player.Tank.PlayerID != MyPlayer.Tank.PlayerID)
                                        {
                                            PlayerTeam team = player.Tank.MyPlayer.Team;
                                            // A tank counts as an enemy if it is on another team,
                                            // or if it has team None.
                                            if (team != MyTank.MyPlayer.Team || team == PlayerTeam.None)
                                            {
                                                MyTank.MoveY(-1f);
                                            }
                                        }
                                    }
                                }
                            }
                        }



                        MyTank.MoveY(1f);
                        //поворот
                        if (angle > 5)
                        {
                            // Turns left while a left turn is shrinking the angle, or when no turn
                            // is recorded. Turns right while a right turn is shrinking it, or
                            // after a left turn made it grow. For example, with last turn Left,
                            // LastAngle 30 and angle 35, the first test fails and the second picks
                            // Right.
                            if ((LastUseRotation == Rot.Left && LastAngle > angle) || (LastUseRotation == Rot.Right && LastAngle < angle) || (LastUseRotation == Rot.None))
                            {
                                MyTank.MoveX(1f);
                                LastUseRotation = Rot.Left;
                            }
                            else if ((LastUseRotation == Rot.Right && LastAngle > angle) || (LastUseRotation == Rot.Left && LastAngle < angle) || (LastUseRotation == Rot.None))
                            {
                                MyTank.MoveX(-1f);
                                LastUseRotation = Rot.Right;
                            }
                        }
                        else
                        {
                            if (MyGun.CurWeapon != WeaponType.MegaLaser)
                            {
                                // Once aligned within 5 degrees, traces the shot for up to three
                                // segments, reflecting off every collider that is not a player. It
                                // fires and stops on the first other tank hit, even a teammate,
                                // and stops on a miss. A hit on this AI's own tank neither
                                // reflects nor fires, so the remaining iterations repeat the same
                                // cast.
                                for (int bounce = 0; bounce < 3; bounce++)
                                {
                                    if (Physics.Raycast(LastPoint, Direction, out hit, 50f))
                                    {
                                        var player = hit.collider.GetComponent<ThePlayer>();
                                        if (player == null)
                                        {
                                            Direction = Vector3.Reflect(Direction, hit.normal);
                                            LastPoint = hit.point;
                                        }
                                        else
                                        {
                                            if (player.Tank.PlayerID != MyPlayer.Tank.PlayerID)
                                            {
                                                MyGun.Fire(MyGun.curWeapon.NeedPress);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            //идти вперед
                            MyTank.MoveY(1f);
                            // Clearing the turn memory while aligned means the next turn always
                            // starts with the left-turn branch.
                            LastUseRotation = Rot.None;
                        }
                        LastAngle = angle;
                        #endregion
                    }
                }
                else if (AiMode == GameMode.CaptureTheFlag)
                {
                    #region CaptureTheFlag
                    // The fire trace below uses LastPoint and Direction as the previous frame's
                    // steering left them, because this branch sets them only after choosing a
                    // path.
                    maze = GetMazeTransform(position);
                    myCell = maze.GetComponent<Cell>();
                    myMaze = myCell.GlobalPosition;
                    // Unlike Deathmatch, it fires whenever the weapon is ready and the traced ray
                    // finds an enemy, without waiting for the body to be aligned with the path.
                    if (WeaponState == WeaponState.NoAmmo && MyGun.CurWeapon != WeaponType.MegaLaser)
                    {
                        for (int bounce = 0; bounce < 3; bounce++)
                        {
                            if (Physics.Raycast(LastPoint, Direction, out hit, 50f))
                            {
                                var player = hit.collider.GetComponent<ThePlayer>();
                                if (player == null)
                                {
                                    Direction = Vector3.Reflect(Direction, hit.normal);
                                    LastPoint = hit.point;
                                }
                                else
                                {
                                    if (player.Tank.PlayerID != MyPlayer.Tank.PlayerID)
                                    {
                                        if (player.Tank.MyPlayer.Team == PlayerTeam.None || player.Tank.MyPlayer.Team != MyTank.MyPlayer.Team)
                                        {
                                            MyGun.Fire(MyGun.curWeapon.NeedPress);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }


                    // While carrying any flag, the goal is this team's base cell.
                    if (HasFlag)
                    {
                        UpdatePath(myCell.Realy.x, myCell.Realy.y, MyBase.Maze.Realy.x, MyBase.Maze.Realy.y, LabirintMatrix);
                    }
                    else
                    {
                        if (WeaponState == WeaponState.NoAmmo)
                        {
                            // When EnemyBase.Flag.Flag.FlagHas is true, the goal is the enemy base
                            // cell. Otherwise it hunts TargetPlayer.
                            if (EnemyBase.Flag.Flag.FlagHas)
                            {
                                UpdatePath(myCell.Realy.x, myCell.Realy.y, EnemyBase.Maze.Realy.x, EnemyBase.Maze.Realy.y, LabirintMatrix);
                            }
                            else
                            {
                                if (TargetPlayer == null)
                                {
                                    TargetPlayer = GetRandomTank();
                                }

                                // Once chosen, TargetPlayer is kept across frames. It is replaced
                                // only when it reads as null.
                                if (TargetPlayer != null)
                                {
                                    var enemyTank = TargetPlayer.Tank;
                                    enemyPos = enemyTank.Tank.position;
                                    Distance = float.PositiveInfinity;
                                    curDistance = Distance;
                                    enemyCell = null;
                                    maze = GetMazeTransform(enemyPos);
                                    enemyCell = maze.GetComponent<Cell>();
                                    enemyMaze = enemyCell.GlobalPosition;
                                    UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                                }
                            }
                        }
                        else if (Powerups.Length > 0)
                        {
                            Distance = 1000000f;
                            foreach (var powerup in Powerups)
                            {
                                curDistance = distance(position, powerup.transform.position);
                                if (curDistance < Distance)
                                {
                                    NearestPowerup = powerup;
                                    Distance = curDistance;
                                }
                            }
                            enemyPos = NearestPowerup.transform.position;
                            maze = GetMazeTransform(enemyPos);
                            enemyCell = maze.GetComponent<Cell>();
                            enemyMaze = enemyCell.GlobalPosition;
                            UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                            MyBrain = Brain.GetNearWeapon;
                        }
                        else if (MyBrain != Brain.GoAway)
                        {
                            //идти куда-либо
                            enemyCell = AllMazes[UnityEngine.Random.Range(0, AllMazes.Length)].GetComponent<Cell>();
                            UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                            MyBrain = Brain.GoAway;
                        }
                    }



                    LastPoint = RayPosition.position;

                    // Same corner smoothing as in Deathmatch, applied to this mode's Path.
                    if (Path.Length > 1 && distance(tr.position, Path[0]) < 0.7f)
                    {
                        Path[0] = (Path[0] + Path[1]) / 2f;
                    }
                    if (Path.Length == 0)
                    {
                        return;
                    }




                    if (MyGun.CurWeapon != WeaponType.MegaLaser)
                    {
                        ToTarget = (Path[0] - position).normalized;
                        Direction = RayPosition.forward;
                        float angle = Vector3.Angle(tr.forward, ToTarget);
                        if (TargetPlayer != null && Path.Length == 1)
                        {
                            if (distance(tr.position, TargetPlayer.tr.position) < 1f)
                            {
                                if (Physics.Raycast(LastPoint, Direction, out hit))
                                {
                                    var player = hit.collider.GetComponent<ThePlayer>();
                                    if (player != null)
                                    {
                                        if (player.Tank.PlayerID != MyPlayer.Tank.PlayerID)
                                        {
                                            PlayerTeam team = player.Tank.MyPlayer.Team;
                                            if (team != MyTank.MyPlayer.Team || team == PlayerTeam.None)
                                            {
                                                MyTank.MoveY(-1f);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // This mode drives forward every frame and only turns when off by more
                        // than 5 degrees. It has no aligned branch, so the turn memory is never
                        // reset to None here.
                        MyTank.MoveY(1f);
                        if (angle > 5)
                        {
                            if ((LastUseRotation == Rot.Left && LastAngle > angle) || (LastUseRotation == Rot.Right && LastAngle < angle) || (LastUseRotation == Rot.None))
                            {
                                MyTank.MoveX(1f);
                                LastUseRotation = Rot.Left;
                            }
                            else if ((LastUseRotation == Rot.Right && LastAngle > angle) || (LastUseRotation == Rot.Left && LastAngle < angle) || (LastUseRotation == Rot.None))
                            {
                                MyTank.MoveX(-1f);
                                LastUseRotation = Rot.Right;
                            }
                        }

                        LastAngle = angle;
                    }
                    #endregion
                }
                else if (AiMode == GameMode.TDM)
                {
                    #region TDM
                    // Same structure as CaptureTheFlag without the flag goals: fire trace first,
                    // then choose a goal by armed state.
                    maze = GetMazeTransform(position);
                    myCell = maze.GetComponent<Cell>();
                    myMaze = myCell.GlobalPosition;
                    if (WeaponState == WeaponState.NoAmmo && MyGun.CurWeapon != WeaponType.MegaLaser)
                    {
                        for (int bounce = 0; bounce < 3; bounce++)
                        {
                            if (Physics.Raycast(LastPoint, Direction, out hit, 50f))
                            {
                                var player = hit.collider.GetComponent<ThePlayer>();
                                if (player == null)
                                {
                                    Direction = Vector3.Reflect(Direction, hit.normal);
                                    LastPoint = hit.point;
                                }
                                else
                                {
                                    if (player.Tank.PlayerID != MyPlayer.Tank.PlayerID)
                                    {
                                        if (player.Tank.MyPlayer.Team == PlayerTeam.None || player.Tank.MyPlayer.Team != MyTank.MyPlayer.Team)
                                        {
                                            MyGun.Fire(MyGun.curWeapon.NeedPress);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    // When armed, the goal is always the cell of TargetPlayer. A powerup or a
                    // wander goal is used only while reloading or unarmed.
                    if (WeaponState == WeaponState.NoAmmo)
                    {
                        if (TargetPlayer == null)
                        {
                            TargetPlayer = GetRandomTank();
                        }

                        if (TargetPlayer != null)
                        {
                            var enemyTank = TargetPlayer.Tank;
                            enemyPos = enemyTank.Tank.position;
                            Distance = float.PositiveInfinity;
                            curDistance = Distance;
                            enemyCell = null;
                            maze = GetMazeTransform(enemyPos);
                            enemyCell = maze.GetComponent<Cell>();
                            enemyMaze = enemyCell.GlobalPosition;
                            UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                        }
                    }
                    else if (Powerups.Length > 0)
                    {
                        Distance = 1000000f;
                        foreach (var powerup in Powerups)
                        {
                            curDistance = distance(position, powerup.transform.position);
                            if (curDistance < Distance)
                            {
                                NearestPowerup = powerup;
                                Distance = curDistance;
                            }
                        }
                        enemyPos = NearestPowerup.transform.position;
                        maze = GetMazeTransform(enemyPos);
                        enemyCell = maze.GetComponent<Cell>();
                        enemyMaze = enemyCell.GlobalPosition;
                        UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                        MyBrain = Brain.GetNearWeapon;
                    }
                    else if (MyBrain != Brain.GoAway)
                    {
                        //идти куда-либо
                        enemyCell = AllMazes[UnityEngine.Random.Range(0, AllMazes.Length)].GetComponent<Cell>();
                        UpdatePath(myCell.Realy.x, myCell.Realy.y, enemyCell.Realy.x, enemyCell.Realy.y, LabirintMatrix);
                        MyBrain = Brain.GoAway;
                    }



                    LastPoint = RayPosition.position;

                    if (Path.Length > 1 && distance(tr.position, Path[0]) < 0.7f)
                    {
                        Path[0] = (Path[0] + Path[1]) / 2f;
                    }
                    if (Path.Length == 0)
                    {
                        return;
                    }




                    if (MyGun.CurWeapon != WeaponType.MegaLaser)
                    {
                        ToTarget = (Path[0] - position).normalized;
                        Direction = RayPosition.forward;
                        float angle = Vector3.Angle(tr.forward, ToTarget);
                        if (TargetPlayer != null && Path.Length == 1)
                        {
                            if (distance(tr.position, TargetPlayer.tr.position) < 1f)
                            {
                                if (Physics.Raycast(LastPoint, Direction, out hit))
                                {
                                    var player = hit.collider.GetComponent<ThePlayer>();
                                    if (player != null)
                                    {
                                        if (player.Tank.PlayerID != MyPlayer.Tank.PlayerID)
                                        {
                                            PlayerTeam team = player.Tank.MyPlayer.Team;
                                            if (team != MyTank.MyPlayer.Team || team == PlayerTeam.None)
                                            {
                                                MyTank.MoveY(-1f);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        
                        // Forward and turning input as in CaptureTheFlag, with the same 5 degree
                        // threshold and no reset of the turn memory.
                        MyTank.MoveY(1f);
                        if (angle > 5)
                        {
                            if ((LastUseRotation == Rot.Left && LastAngle > angle) || (LastUseRotation == Rot.Right && LastAngle < angle) || (LastUseRotation == Rot.None))
                            {
                                MyTank.MoveX(1f);
                                LastUseRotation = Rot.Left;
                            }
                            else if ((LastUseRotation == Rot.Right && LastAngle > angle) || (LastUseRotation == Rot.Left && LastAngle < angle) || (LastUseRotation == Rot.None))
                            {
                                MyTank.MoveX(-1f);
                                LastUseRotation = Rot.Right;
                            }
                        }

                        LastAngle = angle;
                    }
                    #endregion
                }

            }
            catch (Exception)
            {
            }

            #endregion
        }
    }

    /// <summary>
    /// Returns the first player in Virtual.Info.Players, in list order, that is on a different team
    /// or has team None and is not MyPlayer. Returns null if there is no such player.
    /// </summary>
    ThePlayer GetRandomTank()
    {
        PlayerTeam myteam = MyTank.MyPlayer.Team;
        foreach (var player in Virtual.Info.Players)
        {
            PlayerTeam team = player.Tank.MyPlayer.Team;
            if (myteam != team || team == PlayerTeam.None)
            {
                if (player != MyPlayer)
                {
                    return player;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Shared by every raycast in Update, so each cast overwrites the previous result.
    /// </summary>
    RaycastHit hit;
    #region megalaser
    /// <summary>
    /// Assigned in Start from Virtual.Generator. Powerups and Update read it afterward.
    /// </summary>
    Grid Generator;
    Vector3 TargetPosition;
    ThePlayer HitPlayer;

    /// <summary>
    /// Runs only while the MegaLaser is equipped. It turns toward TargetPlayer with a 2 degree
    /// threshold, using the position Update stored last, then fires once for each enemy collider
    /// found along the barrel ray. Several enemies on that line mean several Fire calls in one
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (MyGun.CurWeapon == WeaponType.MegaLaser)
        {
            // поиск цели
            if (TargetPlayer == null)
            {
                TargetPlayer = GetRandomTank();
            }

            if (TargetPlayer != null)
            {
                //поворот и направление
                ToTarget = (TargetPlayer.Tank.Tank.position - position).normalized;
                Direction = RayPosition.forward;
                float angle = Vector3.Angle(tr.forward, ToTarget);

                //поворот
                if (angle > 2)
                {
                    // Same turn memory as in Update, with a tighter 2 degree threshold. When
                    // aligned, LastUseRotation is not reset.
                    if ((LastUseRotation == Rot.Left && LastAngle > angle) || (LastUseRotation == Rot.Right && LastAngle < angle) || (LastUseRotation == Rot.None))
                    {
                        MyTank.MoveX(1f);
                        LastUseRotation = Rot.Left;
                    }
                    else if ((LastUseRotation == Rot.Right && LastAngle > angle) || (LastUseRotation == Rot.Left && LastAngle < angle) || (LastUseRotation == Rot.None))
                    {
                        MyTank.MoveX(-1f);
                        LastUseRotation = Rot.Right;
                    }
                }
                LastAngle = angle;

                // RaycastAll has no length or layer limit and returns every collider on the line,
                // not only the first one hit, in no guaranteed order.
                var raycasts = Physics.RaycastAll(RayPosition.position, RayPosition.forward);

                foreach (var rayHit in raycasts)
                {
                    HitPlayer = rayHit.collider.GetComponent<ThePlayer>();
                    if ((HitPlayer != MyPlayer) && (HitPlayer != null))
                    {
                        if (HitPlayer.Tank.MyPlayer.Team == PlayerTeam.None || HitPlayer.Tank.MyPlayer.Team != MyTank.MyPlayer.Team)
                        {
                            MyGun.Fire(MyGun.curWeapon.NeedPress);
                        }
                    }
                }

            }
        }
    }
    #endregion
}
