/*
 * Runs gameplay tests in the host's Game scene, stepping frames through EngineLoop and pressing
 * keys through a scripted Input. Play builds an offline Deathmatch lobby, adds bots, starts the
 * match and waits until the tanks exist. Helpers send RPCs to damage or arm a tank, park the bot
 * as a still target, and read maze walls back by raycast. Tests share the Virtual singletons, the
 * profile's Fires counter and the static AIController.Paths list, and they assert absolute values
 * taken from them.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Maze, tanks, weapons, bots and sync helpers in the host's Game scene.</summary>
public class TankTests : Fresh
{
    /// <summary>
    /// Captures the five arguments of a SendVectors RPC delivered to its game object, so the maze
    /// test can later replay the server's maze data to a client.
    /// </summary>
    class Tap : MonoBehaviour
    {
        /// <summary>
        /// Null until an RPC arrives; holds the vectors, ints, size, count and flags in call order.
        /// </summary>
        public object[] Got;
        [PunRPC] void SendVectors(Vector3[] a, int[] s, Vector2 g, int r, bool[] w) { Got = new object[] { a, s, g, r, w }; }
    }

    /// <summary>
    /// Queried again on each access, so counts follow deaths and respawns.
    /// </summary>
    static TankController[] Tanks => Object.FindObjectsOfType<TankController>();
    /// <summary>
    /// First throws when no AI tank is alive, so callers need a spawned bot.
    /// </summary>
    static TankController Bot => Tanks.First(t => t.AllGuns.isAI);
    /// <summary>
    /// Read from the saved profile; tests compare it with absolute counts, such as 1 after the
    /// first shot.
    /// </summary>
    static int Fires => Virtual.Save.Data.Profile.Fires;
    /// <summary>
    /// Matches the "(Clone)" suffix Unity gives instantiated copies, so Count("Explosion") counts
    /// spawned explosions and not a prefab.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<GameObject>().Count(g => g.name == name + "(Clone)");

    /// <summary>
    /// The lobby callback runs before bots are added, so size or ban changes apply to the match.
    /// After ChangeState on the local row, the loop waits until there are more tanks than bots,
    /// which is one per bot plus the player, and gives up after 1000 frames. Unless pickups are
    /// wanted, the generator's DoPowerups invoke is cancelled so random power-ups cannot change
    /// weapons.
    /// </summary>
    static TankController Play(Action<MatchMaking> lobby = null, int bots = 1, bool pickups = false)
    {
        MatchMaking match = OfflineLobby("Deathmatch");
        lobby?.Invoke(match);
        for (int i = 0; i < bots; i++)
            match.AddBot.DoAddBot();
        EngineLoop.Frame();
        MyRow().ChangeState();
        for (int f = 0; f < 1000 && Tanks.Length <= bots; f++)
            EngineLoop.Frame();
        if (!pickups)
            Virtual.Generator.CancelInvoke("DoPowerups");
        EngineLoop.Run(3);
        return Tanks.First(t => !t.AllGuns.isAI);
    }

    /// <summary>
    /// The extra frame after release lets release-driven logic run before the caller asserts.
    /// </summary>
    static void Hold(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        EngineLoop.Run(frames);
        Input.SetKey(key, false);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Tolerance is 0.01 units; the failure message prints both vectors.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < .01f, a + " " + b);

    /// <summary>
    /// Credits the attacker's PlayerID, which later decides who gets the kill and the score.
    /// </summary>
    static void Hit(TankController t, float damage, TankController by) => t.View.RPC("ApplyDamage", PhotonTargets.All, damage, 0, by.PlayerID);

    static void Arm(TankController me, WeaponType w) => me.View.RPC("ChangeWeapon", PhotonTargets.All, (int)w);

    /// <summary>
    /// The AI is disabled and the rigidbody made kinematic so the bot stays exactly where it is
    /// put, at ground height y = 0. Bullets the bot already owns are destroyed so they cannot hit
    /// the player or add to counts.
    /// </summary>
    static TankController Target(Vector3 at)
    {
        TankController bot = Bot;
        bot.MyAi.enabled = false;
        bot.TankRig.isKinematic = true;
        bot.transform.position = new Vector3(at.x, 0, at.z);
        foreach (BulletType b in Object.FindObjectsOfType<BulletType>())
            if (b.Tank == bot)
                Object.Destroy(b.gameObject);
        return bot;
    }

    /// <summary>
    /// Parking point for moving the bot out of the way.
    /// </summary>
    static readonly Vector3 Away = new Vector3(-9, 0, -9);

    /// <summary>
    /// Tests place targets along this transform's forward axis.
    /// </summary>
    static Transform Muzzle(TankController t) => t.AllGuns.curWeapon.SendHere.transform;

    /// <summary>
    /// Sorts cells by x*99+z, so cells come in x then z order while z stays below 99. For each
    /// right and forward neighbour inside GridSize, it casts a ray 1.5 units long on layer 8 from
    /// one unit above the cell. A hit must coincide with a closed joint in the matrix, where 1
    /// means open. The result is a W/o string, so two mazes can be compared as strings.
    /// </summary>
    static string Walls(Grid grid)
    {
        int[,] m = grid.LabirintMatrix;
        return string.Concat(Object.FindObjectsOfType<Cell>().OrderBy(c => c.Position.x * 99 + c.Position.z).SelectMany(c =>
            new[] { Vector3.right, Vector3.forward }.Where(d => c.Position.x + d.x < grid.GridSize.x && c.Position.z + d.z < grid.GridSize.y).Select(d =>
            {
                bool wall = Physics.Raycast(c.transform.position + Vector3.up, d, out _, 1.5f, 1 << 8);
                Assert.NotEqual(wall, m[c.Realy.x + (int)d.x, c.Realy.y + (int)d.z] == 1);
                return wall ? "W" : "o";
            })));
    }

    /// <summary>A 5x4 maze is a spanning tree matching its walls; a client rebuilds it from the server's valid data only.</summary>
    [Fact]
    public void MazeIsASpanningTreeAndAClientRebuildsItFromValidDataOnly()
    {
        // Drops both map size sliders to a minimum of 4 and sets X to 5 and the other to 4, giving
        // a 5x4 cell maze.
        Play(m =>
        {
            foreach (MapSize s in Object.FindObjectsOfType<MapSize>())
            {
                s.Slider.minValue = s.Minimal = 4;
                s.Slider.value = s.X ? 5 : 4;
            }
        });
        Grid grid = Virtual.Generator;
        Tap tap = grid.gameObject.AddComponent<Tap>();
        // Started again with Tap attached, so the SendVectors data goes into tap.Got.
        grid.StartServer();
        EngineLoop.Frame();
        int[,] m = grid.LabirintMatrix;
        // The matrix is 2n+1 per axis: 5 cells give 11 and 4 give 9, with cells on odd indices and
        // joints between them.
        Assert.Equal(new[] { 11, 9 }, new[] { m.GetLength(0), m.GetLength(1) });
        var seen = new bool[11, 9];
        // Flood fill over the open entries that counts only the odd/odd entries, which are the
        // cells.
        int Fill(int x, int y)
        {
            if (m[x, y] == 0 || seen[x, y]) return 0;
            seen[x, y] = true;
            return (x % 2 & y % 2) + Fill(x + 1, y) + Fill(x - 1, y) + Fill(x, y + 1) + Fill(x, y - 1);
        }
        // Reaching all 20 cells from (1,1) proves the maze is connected.
        Assert.Equal(20, Fill(1, 1));
        // The open entries minus the 20 cells leave 19 open joints, which is cells minus one;
        // connected with n-1 edges means a spanning tree.
        Assert.Equal(19, m.Cast<int>().Sum() - 20);
        // Expects 42 objects named Wall: 80 less two for each of the 19 open joints.
        Assert.Equal(80 - 2 * 19, Object.FindObjectsOfType<GameObject>().Count(g => g.name == "Wall"));
        string walls = Walls(grid);

        // Rejoins as a plain client of room "r" and reloads the scene, so the Generator now waits
        // for maze data.
        PhotonNetwork.Disconnect();
        PhotonNetwork.AddServerRoom("r", 1, 4);
        PhotonNetwork.ConnectUsingSettings("1");
        PhotonNetwork.JoinRoom("r");
        SceneManager.LoadScene(Scenes.Game);
        EngineLoop.Run(2);
        object[] v = tap.Got;
        void Send(object[] a, PhotonPlayer from) => Virtual.Generator.SendVectors((Vector3[])a[0], (int[])a[1], (Vector2)a[2], (int)a[3], (bool[])a[4], new PhotonMessageInfo(from, 0, Virtual.Generator.View));
        // There are three corrupt payloads: the int array with its first item dropped, the count
        // 19 replaced by 21, and a one-item flag array. Each is sent as coming from the master
        // client and must build no cells.
        foreach (object[] bad in new[] { new[] { v[0], ((int[])v[1]).Skip(1).ToArray(), v[2], 19, v[4] },
            new[] { v[0], v[1], v[2], 21, v[4] }, new[] { v[0], v[1], v[2], v[3], new bool[1] } })
        {
            Send(bad, PhotonNetwork.masterClient);
            Assert.Empty(Object.FindObjectsOfType<Cell>());
        }
        // Valid data from the local non-master player must also be ignored.
        Send(v, PhotonNetwork.player);
        Assert.Empty(Object.FindObjectsOfType<Cell>());
        // Only valid data from the master rebuilds the maze, with the same walls, the same matrix
        // and a spawn point on a cell.
        Send(v, PhotonNetwork.masterClient);
        EngineLoop.Frame();
        Assert.Equal(walls, Walls(Virtual.Generator));
        Assert.Equal(m.Cast<int>(), Virtual.Generator.LabirintMatrix.Cast<int>());
        Assert.Contains(Virtual.Generator.FindSpawnPoint(), Object.FindObjectsOfType<Cell>().Select(c => c.transform.position));
    }

    /// <summary>W/S drive along the tank's facing, A/D turn it, and a rebound key replaces its default.</summary>
    [Fact]
    public void KeysAndReboundKeysMoveAndTurnTheTank()
    {
        TankController me = Play();
        Target(Away);
        Vector3 at = me.transform.position;
        Input.SetKey(KeyCode.W, true);
        EngineLoop.Run(5);
        // After five held frames the rigidbody velocity is the tank's forward at speed 1.5.
        Near(me.Tank.forward * 1.5f, me.TankRig.velocity);
        Input.SetKey(KeyCode.W, false);
        EngineLoop.Frame();
        // Release stops the tank within one frame, without coasting.
        Near(Vector3.zero, me.TankRig.velocity);
        // The tank has moved 0.15 along its facing, the 1.5 speed over the held frames.
        Assert.True(Vector3.Distance(at + me.Tank.forward * .15f, me.transform.position) < .02f);
        Input.SetKey(KeyCode.S, true);
        EngineLoop.Frame();
        Near(me.Tank.forward * -1.5f, me.TankRig.velocity);
        Input.SetKey(KeyCode.S, false);

        float yaw = me.Tank.eulerAngles.y;
        Hold(KeyCode.D, 5);
        // Five frames of D turn the tank +18 degrees. Ten frames of A then end at -18, which is 36
        // back at the same rate.
        Assert.Equal(18f, Mathf.DeltaAngle(yaw, me.Tank.eulerAngles.y), 2);
        Hold(KeyCode.A, 10);
        Assert.Equal(-18f, Mathf.DeltaAngle(yaw, me.Tank.eulerAngles.y), 2);

        Virtual.Save.Data.Input.AddKey("Up", KeyCode.I);
        Input.SetKey(KeyCode.W, true);
        EngineLoop.Frame();
        Near(Vector3.zero, me.TankRig.velocity);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.I, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.I, false);
        Near(me.Tank.forward * 1.5f, me.TankRig.velocity);
    }

    /// <summary>The gun fires once per press, never before its timer, and never for a held key.</summary>
    [Fact]
    public void GunFiresOncePerPressAndNeverBeforeItsTimer()
    {
        TankController me = Play();
        // One pressed frame spawns exactly one bullet of the player's, tagged Gun and carrying the
        // player's id as killer.
        Input.SetKey(KeyCode.Space, true);
        EngineLoop.Frame();
        BulletType shot = Object.FindObjectsOfType<BulletType>().Single(b => b.Tank == me);
        Assert.Equal((WeaponType.Gun, me.PlayerID), (shot.Weapon, shot.KillerID));
        // Keeping the key down for 29 more frames adds no shot.
        Hold(KeyCode.Space, 29);
        Assert.Equal(1, Fires);
        // A fresh press right after the first is refused because the timer has not run out.
        Hold(KeyCode.Space, 1);
        Assert.Equal(1, Fires);
        // After 0.5 s the next press fires, bringing Fires to 2.
        RunSeconds(.5f);
        Hold(KeyCode.Space, 1);
        Assert.Equal(2, Fires);
        // Fire rebound to F; after a further second F fires the third shot.
        Virtual.Save.Data.Input.AddKey("Fire", KeyCode.F);
        RunSeconds(1f);
        Hold(KeyCode.F, 1);
        Assert.Equal(3, Fires);
    }

    /// <summary>The mega laser fires while held, hits every enemy on its ray through walls, and its clips give the gun back.</summary>
    [Fact]
    public void LaserFiresWhileHeldHitsAlongItsRayAndRunsOutToTheGun()
    {
        TankController me = Play();
        Arm(me, WeaponType.MegaLaser);
        TankController bot = Target(Muzzle(me).position + Muzzle(me).forward * 4);
        float health = bot.Health;
        Input.SetKey(KeyCode.Space, true);
        // 25 held frames give three shots and 60 damage to the bot four units ahead.
        EngineLoop.Run(25);
        Assert.Equal(3, Fires);
        Assert.Equal(health - 60, bot.Health);
        // The bot is moved under the floor, so later shots cannot reach it.
        bot.transform.position = Vector3.down * 9;
        // The laser keeps firing while held, up to 15 shots in all, then the weapon falls back to
        // Gun.
        Hold(KeyCode.Space, 150);
        Assert.Equal(15, Fires);
        Assert.Equal(WeaponType.Gun, me.AllGuns.CurWeapon);
        Assert.Equal(health - 60, bot.Health);
    }

    /// <summary>A shot lowers health after the shield, smoke then fire show, zero health kills once and the bot's path slot is reused.</summary>
    [Fact]
    public void ShotsHurtShieldFirstAndZeroHealthKillsOnce()
    {
        TankController me = Play();
        TankController bot = Target(Muzzle(me).position + Muzzle(me).forward * .2f);
        float full = bot.Health;
        // A gun shot from 0.2 units takes 25 health.
        Hold(KeyCode.Space, 2);
        Assert.Equal(full - 25, bot.Health);
        bot.View.RPC("AddAddon", PhotonTargets.All, "Shield");
        RunSeconds(1);
        Hold(KeyCode.Space, 2);
        // With the shield, the next shot takes 25 from the shield's 100 and none from health.
        Assert.Equal((75, full - 25), (bot.Shield.ShieldHealth, bot.Health));
        Assert.True(bot.DamageSmoke.activeSelf);
        // 95 damage empties the 75-point shield, and the 20 left lowers health to full-45. The
        // smoke effect then gives way to fire.
        Hit(bot, 95, me);
        EngineLoop.Frame();
        Assert.Equal((0, full - 45), (bot.Shield.ShieldHealth, bot.Health));
        Assert.Equal((false, true), (bot.DamageSmoke.activeSelf, bot.DamageFire.activeSelf));

        int booms = Count("Explosion"), feed = Virtual.KillShow.Ready.ChildHere.GetComponentsInChildren<Text>().Length;
        // Two lethal hits in one frame must give one explosion and one kill, worth 10 score.
        Hit(bot, 1000, me);
        Hit(bot, 1000, me);
        EngineLoop.Frame();
        Assert.Equal((booms + 1, feed + 2), (Count("Explosion"), Virtual.KillShow.Ready.ChildHere.GetComponentsInChildren<Text>().Length));
        Assert.Equal((1, 10), (Virtual.Save.Data.Profile.Kills, Virtual.AllPlayers.GetPlayer(me.PlayerID).Score));
        Assert.Single(Tanks);
        // The dead bot's path slot is freed, and the bot respawns after about 3 s and claims the
        // single slot again.
        Assert.False(AIController.Paths[0].Used);
        RunSeconds(3.1f);
        Assert.Equal(2, Tanks.Length);
        Assert.True(AIController.Paths.Single().Used);
    }

    /// <summary>A power-up arms only a tank holding its default; the bomb is held until the next fire sets it off.</summary>
    [Fact]
    public void PickupArmsTheDefaultHolderAndTheBombWaitsForTheNextFire()
    {
        TankController me = Play();
        TankController bot = Target(Muzzle(me).position + Muzzle(me).forward * .8f);
        PhotonNetwork.Instantiate("PowerupBomb", me.transform.position, Quaternion.identity, 0);
        EngineLoop.Run(2);
        // Holding the default gun, the player takes the bomb power-up, which disappears.
        Assert.Equal(WeaponType.Bomb, me.AllGuns.CurWeapon);
        Assert.Equal(0, Count("PowerupBomb"));
        PhotonNetwork.Instantiate("PowerupMine", me.transform.position, Quaternion.identity, 0);
        EngineLoop.Run(2);
        // Already holding a non-default weapon, the player leaves the mine power-up on the ground.
        Assert.Equal((WeaponType.Bomb, 1), (me.AllGuns.CurWeapon, Count("PowerupMine")));

        float mine = me.Health, its = bot.Health;
        // The first press lays one bomb and counts one fire, but for a second it neither explodes
        // nor hands back the gun.
        Hold(KeyCode.Space, 1);
        RunSeconds(1);
        Assert.Equal((1, 1, WeaponType.Bomb), (Count("ShotBomb"), Fires, me.AllGuns.CurWeapon));
        Assert.Equal((mine, its), (me.Health, bot.Health));
        // The next press detonates the bomb without counting a fire. Both the player and the bot
        // 0.8 units away lose 70, and the weapon returns to Gun.
        Hold(KeyCode.Space, 1);
        Assert.Equal((0, 1, WeaponType.Gun), (Count("ShotBomb"), Fires, me.AllGuns.CurWeapon));
        Assert.Equal((mine - 70, its - 70), (me.Health, bot.Health));
        RunSeconds(.2f);
        // After 0.2 s the gun fires normally, bringing Fires to 2.
        Hold(KeyCode.Space, 1);
        Assert.Equal(2, Fires);
    }

    /// <summary>A mine arms after fading and then hurts every tank in its radius.</summary>
    [Fact]
    public void MineArmsAfterItsFadeAndHurtsTanksAround()
    {
        TankController me = Play();
        Target(Away);
        Arm(me, WeaponType.Mine);
        Hold(KeyCode.Space, 1);
        Vector3 at = Object.FindObjectOfType<MineScript>().transform.position;
        // The bot is parked on the mine's spot, so the mine can be shown not to react while it
        // fades in.
        TankController bot = Target(at);
        float mine = me.Health, its = bot.Health;
        EngineLoop.Run(5);
        // The bot is moved away and then back after 1.1 s, so only the return sets the mine off.
        bot.transform.position = Vector3.down * 9;
        RunSeconds(1.1f);
        Assert.Equal((1, mine, its), (Count("ShotMine"), me.Health, bot.Health));
        bot.transform.position = new Vector3(at.x, 0, at.z);
        EngineLoop.Run(2);
        // The armed mine is used up and takes 60 from both the player and the bot.
        Assert.Equal((0, mine - 60, its - 60), (Count("ShotMine"), me.Health, bot.Health));
    }

    /// <summary>The guided rocket turns with the turret and holds the tank's fire until it ends; the homing one flies.</summary>
    [Fact]
    public void GuidedRocketTurnsWithTheTurretAndHoldsFireUntilItEnds()
    {
        TankController me = Play();
        Target(Away);
        Arm(me, WeaponType.RocketControl);
        Hold(KeyCode.Space, 1);
        Transform guided = Object.FindObjectOfType<RocketRadioAI>().transform;
        // Firing the guided rocket hands the tank back the gun at once, yet Fires stays 1.
        Assert.Equal((WeaponType.Gun, 1), (me.AllGuns.CurWeapon, Fires));
        float yaw = guided.eulerAngles.y;
        // Turning the turret by 0.5 for ten frames swings the rocket's heading by about 20
        // degrees.
        me.RotateWeapon(.5f);
        EngineLoop.Run(10);
        Assert.Equal(20, Mathf.DeltaAngle(yaw, guided.eulerAngles.y), 1);
        RunSeconds(1);
        // While the rocket flies, a press does not fire.
        Hold(KeyCode.Space, 1);
        Assert.Equal(1, Fires);
        // Placing the bot on the rocket ends it, deals 50 damage, and lets the next press fire
        // again.
        TankController bot = Target(guided.position);
        float its = bot.Health;
        EngineLoop.Run(2);
        Assert.Equal((0, its - 50), (Count("ShotRocketControl"), bot.Health));
        Hold(KeyCode.Space, 1);
        Assert.Equal(2, Fires);
        Target(Away);
        Arm(me, WeaponType.Rocket);
        Hold(KeyCode.Space, 1);
        Transform homing = Object.FindObjectOfType<RocketAI>().transform;
        Vector3 from = homing.position;
        EngineLoop.Run(2);
        // The Unity bool check requires the homing rocket to still exist and to have moved within
        // two frames.
        Assert.True(homing && Vector3.Distance(from, homing.position) > .01f);
    }

    /// <summary>
    /// ChangeActivate toggles every one of the first seven weapon entries except Mine, and
    /// power-ups are kept on. The gun is among those toggled, since the tests that follow expect no
    /// default weapon.
    /// </summary>
    static TankController BanAllButMine() => Play(m =>
    {
        WeaponBanController ban = Object.FindObjectOfType<WeaponBanController>();
        for (int i = 0; i < 7; i++)
            if (Virtual.Save.Weapons[i].Type != WeaponType.Mine)
                ban.ChangeActivate(i);
    }, 1, true);

    /// <summary>Power-ups of banned weapons never spawn, they stand on maze points, and a bot spawns without the banned gun.</summary>
    [Fact]
    public void OnlyAllowedPowerupsSpawnAndBotsSpawnUnarmed()
    {
        BanAllButMine();
        // Spawned with only Mine allowed, the bot has no weapon, not the gun.
        Assert.Equal(WeaponType.NoWeapon, Bot.UsedWeaponType);
        Assert.NotEqual(WeaponType.Gun, Bot.AllGuns.CurWeapon);
        // The AI is stopped so the bot cannot collect power-ups during the 16 s wait.
        Bot.MyAi.enabled = false;
        RunSeconds(16);
        Powerups[] spawned = Object.FindObjectsOfType<Powerups>();
        Assert.NotEmpty(spawned);
        Assert.All(spawned, p => Assert.Equal(WeaponType.Mine, p.Weapon));
        // Every spawned power-up is a mine and stands exactly on one of the generator's maze
        // points.
        Assert.All(spawned, p => Assert.Contains(p.transform.position, Virtual.Generator.Vector3s));
    }

    /// <summary>With the gun and the player's weapon banned the player holds no weapon and can pick one up.</summary>
    [Fact]
    public void PlayerSpawnsUnarmedWhenItsWeaponIsBanned()
    {
        TankController me = BanAllButMine();
        // With every ban applied, the player starts with NoWeapon and the mine pickup arms it.
        Assert.Equal(WeaponType.NoWeapon, me.AllGuns.CurWeapon);
        PhotonNetwork.Instantiate("PowerupMine", me.transform.position, Quaternion.identity, 0);
        EngineLoop.Run(2);
        Assert.Equal(WeaponType.Mine, me.AllGuns.CurWeapon);
    }

    /// <summary>WorkPath finds the shortest open path off the main thread, none through walls, and reports to UpdateThePath.</summary>
    [Fact]
    public void WorkPathFindsTheShortestOpenPathAndNoneThroughWalls()
    {
        Make<Grid>(g => g.Buffer = 2);
        Make<AIThreading>();
        // A slot marked busy; the worker must clear WorkInThread when it reports.
        AIController.Paths.Add(new PathByID { WorkInThread = true });
        var m = new int[5, 5];
        // Open ring around the centre (2,2), so (1,1) reaches (3,1) either directly or the long
        // way round.
        foreach (var (x, z) in new[] { (1, 1), (2, 1), (3, 1), (1, 2), (1, 3), (2, 3), (3, 3), (3, 2) })
            m[x, z] = 1;
        // Clears HasPath before each run, then waits up to 5 s for UpdateThePath to set it from
        // the worker thread.
        Vector3[] Search()
        {
            AIController.Paths[0].HasPath = false;
            AIThreading.instance.RegisterThread(new WorkPath(1, 1, 3, 1, m, AIController.UpdateThePath, 0, 5, 5).Work);
            Assert.True(SpinWait.SpinUntil(() => AIController.Paths[0].HasPath, 5000));
            Assert.False(AIController.Paths[0].WorkInThread);
            return AIController.Paths[0].Path;
        }
        // The direct route lists the cells after the start, each shifted down by one per axis:
        // (2,1)→(1,0) and (3,1)→(2,0).
        Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(2, 0, 0) }, Search());
        m[2, 1] = 0;
        // With (2,1) closed, the only route circles the ring. Each code is x*10+z, so 12 is
        // (1,0,2), the shifted (2,3).
        Assert.Equal(new[] { 1, 2, 12, 22, 21, 20 }.Select(v => new Vector3(v / 10, 0, v % 10)), Search());
        m[3, 2] = 0;
        // Closing (3,2) as well cuts off the goal and yields an empty path.
        Assert.Empty(Search());
    }

    /// <summary>
    /// Maze cells are 1.5 units apart, so dividing and rounding gives cell coordinates.
    /// </summary>
    static Vector2 CellOf(Component c) => new Vector2(Mathf.RoundToInt(c.transform.position.x / 1.5f), Mathf.RoundToInt(c.transform.position.z / 1.5f));

    /// <summary>A bot adopts the paths its searches deliver, drives through open joints only, and aims and fires a laser.</summary>
    [Fact]
    public void BotsAdoptTheirPathsDriveThroughOpenJointsAndFire()
    {
        TankController me = Play();
        // If the player shares the bot's cell, it is moved to a maze point more than 2 units away.
        if (CellOf(me).Equals(CellOf(Bot)))
            me.transform.position = Virtual.Generator.Vector3s.First(v => Vector3.Distance(v, me.transform.position) > 2);
        int moves = 0;
        Vector2 cell = Vector2.zero;
        TankController last = null;
        for (int f = 0; f < 500; f++)
        {
            EngineLoop.Frame();
            TankController bot = Tanks.FirstOrDefault(t => t.AllGuns.isAI);
            if (bot == null)
                continue;
            Vector2 now = CellOf(bot);
            float dx = now.x - cell.x, dz = now.y - cell.y;
            // Only steps made by the same bot object count; the first sighting and a respawn just
            // reset the tracked cell.
            if (bot == last && (dx != 0 || dz != 0))
            {
                moves++;
                Assert.Equal(1, Math.Abs(dx) + Math.Abs(dz));
                // A step of one cell with dx, dz crosses joint 2c+1+d; for example, cell (1,0)
                // moving +x checks matrix [4,1], which must be open.
                Assert.Equal(1, Virtual.Generator.LabirintMatrix[(int)(cell.x * 2 + 1 + dx), (int)(cell.y * 2 + 1 + dz)]);
            }
            (cell, last) = (now, bot);
        }
        Assert.NotEqual(0, moves);
        // The bot may have died during the drive, so the loop waits up to 400 frames for it to
        // come back.
        for (int f = 0; f < 400 && Tanks.Length < 2; f++)
            EngineLoop.Frame();
        last = Bot;
        Arm(last, WeaponType.MegaLaser);
        // The player is moved more than 3 units from the bot, which must aim and fire its laser
        // within 150 frames.
        Tanks.First(t => !t.AllGuns.isAI).transform.position = Virtual.Generator.Vector3s.First(v => Vector3.Distance(v, last.transform.position) > 3);
        bool fired = false;
        for (int f = 0; f < 150 && !fired; f++, EngineLoop.Frame())
            fired = Object.FindObjectsOfType<BulletType>().Any(b => b.Tank == last && b.Weapon == WeaponType.MegaLaser);
        Assert.True(fired);
    }

    /// <summary>LerpSync glides a remote copy to the sent place; DisableOn hides by ownership.</summary>
    [Fact]
    public void LerpSyncGlidesARemoteCopyAndDisableOnHidesByOwner()
    {
        PhotonNetwork.AddServerRoom("r", 1, 4);
        PhotonNetwork.ConnectUsingSettings("1");
        PhotonNetwork.JoinRoom("r");
        PhotonView View(Component c, int owner)
        {
            PhotonView v = c.gameObject.AddComponent<PhotonView>();
            v.ownerId = owner;
            return v;
        }
        LerpSync sync = Make<LerpSync>(s => { s.PView = View(s, 1); s.tr = s.transform; });
        // Three DisableOn objects: owner 1 with MineState false, owner 1 with true, and owner 2
        // with true.
        DisableOn[] hide = new[] { (1, false), (1, true), (2, true) }.Select(o => Make<DisableOn>(d => { d.PView = View(d, o.Item1); d.MineState = o.Item2; })).ToArray();
        EngineLoop.Frame();
        // Only owner 1 with MineState true stays active; the other two are hidden after one frame.
        Assert.Equal(new[] { false, true, false }, hide.Select(d => d.gameObject.activeSelf));
        sync.View.RPC("SyncAll", PhotonTargets.All, new Vector3(3, 0, 0), Quaternion.Euler(0, 90, 0));
        EngineLoop.Run(4);
        // After four frames the copy is only partway to x = 3, which shows gliding and not
        // snapping.
        Assert.InRange(sync.transform.position.x, .5f, 2.5f);
        EngineLoop.Run(5);
        Near(new Vector3(3, 0, 0), sync.transform.position);
        Assert.Equal(90, sync.transform.eulerAngles.y, 2);
    }
}
