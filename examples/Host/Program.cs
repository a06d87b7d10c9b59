// The start: from the menu, presses what a player presses to start an offline match with two bots and
// runs frames until the first round ends, printing the maze, tanks, kills, scoreboard and the game's log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] args)
    {
        // With no argument the match is a Deathmatch. Any other first argument is passed as it
        // stands to SetTheGameMode.
        string mode = args.Length > 0 ? args[0] : "Deathmatch";
        // Each run saves under a new temp folder named with a fresh GUID, so nothing saved by an
        // earlier run is read back.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "tankmaze-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        // The game's time server settings point at this loopback server for the whole run. The
        // using block disposes of it on every return path.
        using (var daytime = new DaytimeServer())
        {
            Virtual.TimeServer = "127.0.0.1";
            Virtual.TimePort = daytime.Port;
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.Menu);
            // Each step is followed by Run(3), which gives the menu frames to act on the last
            // change before the next object is looked up.
            EngineLoop.Run(3);

            Say("choose PC input, open Multiplayer, play offline, create a " + mode + " game");
            Object.FindObjectOfType<InputChanger>().ChangeInputType(0);
            Object.FindObjectOfType<MenuController>().ChangePage("Multiplayer");
            EngineLoop.Run(3);
            var match = Object.FindObjectOfType<MatchMaking>();
            match.OpenGameMode(true);
            EngineLoop.Run(3);
            match.SetTheGameMode(mode);
            EngineLoop.Run(3);
            Say("add two bots");
            match.AddBot.DoAddBot();
            match.AddBot.DoAddBot();
            EngineLoop.Run(3);
            Say("set the round time to 150 s, get ready");
            var round = Object.FindObjectOfType<RoundTime>();
            // The slider and OnChange both get 5. With one slider step being a 30 s round
            // (RoundTime's setup in Scenes), 5 × 30 = 150 s, which is what the message says.
            round.TimeSlider.value = 5;
            round.OnChange(5);
            // This readies the first lobby row that is not a BotLobby. First throws if every row
            // is a bot.
            Object.FindObjectsOfType<PlayerInLobby>().First(p => !(p is BotLobby)).ChangeState();
            // The countdown gets up to 1000 frames to switch to the Game scene. The loop exits as
            // soon as the scene changes, and the check after it tells a timeout apart.
            for (int f = 0; f < 1000 && SceneManager.GetActiveScene().name != Scenes.Game; f++)
                EngineLoop.Frame();
            if (SceneManager.GetActiveScene().name != Scenes.Game)
                return Fail("the countdown did not load " + Scenes.Game);
            Say("scene " + Scenes.Game + " loaded, round time " + Virtual.RoundTime + " s");
            return PlayRound();
        }
    }

    /// <summary>Runs frames until the first round ends (the clock restarts), with a frame cap, while the
    /// player's tank is driven by keys along the maze's passages (Route, Steer), firing.</summary>
    static int PlayRound()
    {
        // These sets remember every tank and shot already seen. HashSet.Add returns false for an
        // old one, so each one is reported or counted once.
        var tanks = new HashSet<TankController>();
        var shots = new HashSet<BulletType>();
        var fired = new Dictionary<string, int>();
        bool mazeShown = false;
        // A clock of -1 means no EndTime has been read yet. The coins are read before the round so
        // the change can be reported at the end.
        int kills = 0, captures = 0, clock = -1, coins = Virtual.Save.Data.Profile.Coins;
        string board = null;
        // The cap gives the round 30 s of slack. For example, a 150 s round with a deltaTime of
        // 0.02 gives (150 + 30) / 0.02 = 9000 frames.
        int cap = (int)((Virtual.RoundTime + 30) / Time.deltaTime);
        for (int f = 0; f < cap; f++)
        {
            // The route is rebuilt every 50 frames because the goal moves. Between rebuilds, Steer
            // uses up its points.
            if (f % 50 == 0)
                route = Route();
            Steer();
            // Space is down only on every 25th frame, so each shot is a single-frame press with
            // releases in between.
            Input.SetKey(KeyCode.Space, f % 25 == 0);
            EngineLoop.Frame();
            var grid = Virtual.Generator;
            // The maze is printed once, on the first frame after the generator's CompletedSet has
            // entries.
            if (!mazeShown && grid != null && grid.CompletedSet.Count > 0)
            {
                mazeShown = true;
                PrintMaze(grid);
            }
            foreach (var tank in Object.FindObjectsOfType<TankController>())
                if (tanks.Add(tank))
                    Say("tank spawned: " + (tank.MyPlayer != null ? tank.MyPlayer.Name : "?") + " at " + tank.transform.position);
            // Shots with no tank or player behind them are not counted. The key is the player's
            // name and the weapon, for example "Bot1 Gun".
            foreach (var shot in Object.FindObjectsOfType<BulletType>())
                if (shots.Add(shot) && shot.Tank != null && shot.Tank.MyPlayer != null)
                {
                    string key = shot.Tank.MyPlayer.Name + " " + shot.Weapon;
                    fired[key] = fired.TryGetValue(key, out int n) ? n + 1 : 1;
                }
            if (f % 500 == 0 && fired.Count > 0)
                Say("shots so far: " + string.Join(", ", fired.Select(p => p.Key + " x" + p.Value)));
            if (Virtual.KillShow != null)
            {
                // The feed's texts come in pairs: 2k is the killer and 2k + 1 the victim. `kills`
                // counts the pairs printed, so only new complete pairs are shown. With 5 texts,
                // pairs 0 and 1 print, and pair 2 waits because 2·2 + 1 = 5 is not below 5.
                var feed = Virtual.KillShow.Ready.ChildHere.GetComponentsInChildren<Text>(true);
                for (; 2 * kills + 1 < feed.Length; kills++)
                    Say("kill: " + feed[2 * kills].text + " -> " + feed[2 * kills + 1].text);
            }
            var mode = Virtual.GameMode;
            // Flags, the clock and the board are read only once the game mode reports ready.
            if (mode == null || !mode.GameModeReady)
                continue;
            // Flag is a Unity object, so its bool test checks that it exists. A capture is
            // reported whenever the red plus blue total rises.
            if (mode.Flag && mode.Flag.Red + mode.Flag.Blue > captures)
            {
                captures = mode.Flag.Red + mode.Flag.Blue;
                Say("flag captured: red " + mode.Flag.Red + " : blue " + mode.Flag.Blue);
            }
            // EndTime counts down (the board shows it as seconds left). A reading above the last
            // one means the clock has restarted, and that marks the end of the round. For example,
            // last frame 1, this frame 30. The clock >= 0 test needs one earlier reading.
            if (clock >= 0 && mode.EndTime > clock)
            {
                Say("round over at " + Time.time.ToString("0.0") + " s; shots: " + string.Join(", ", fired.Select(p => p.Key + " x" + p.Value)));
                // The board printed here is the one built on the previous frame, before the
                // restart reset it.
                Console.Write(board);
                var win = Virtual.Winner;
                // The winner animator is checked first, then the loser animator. A verdict needs
                // triggers recorded on one of them.
                string verdict = win.DeathmatchWinnerAnimator.Triggers.Count > 0 ? "won" : win.DeathmatchLoserAnimator.Triggers.Count > 0 ? "lost" : "no winner shown";
                Say("the game's verdict for " + Virtual.MyPlayer.Name + ": " + verdict + ", coins " + coins + " -> " + Virtual.Save.Data.Profile.Coins);
                return 0;
            }
            // These are saved only after the end check, so the next frame compares against this
            // frame and prints this board.
            clock = mode.EndTime;
            board = Board(mode);
        }
        Console.Write(board);
        return Fail("frame cap reached before the round ended");
    }

    /// <summary>
    /// Route writes this and Steer reads it. Steer removes each point as the tank reaches it.
    /// </summary>
    static List<Vector3> route = new List<Vector3>();

    /// <summary>The way a player would take along the maze's passages: to the enemy flag and home
    /// again in capture the flag, else to the nearest other tank (the maze's own path search).</summary>
    static List<Vector3> Route()
    {
        var me = Virtual.Tank;
        var grid = Virtual.Generator;
        // An empty route makes Steer release W, A and D until a tank, a player and a maze matrix
        // exist.
        if (me == null || me.MyPlayer == null || grid.LabirintMatrix == null)
            return new List<Vector3>();
        Vector3 goal;
        if (Virtual.GameMode.Flag)
        {
            bool red = me.MyPlayer.Team == PlayerTeam.Red, carrying = me.FlagController.FlagTeam != PlayerTeam.None;
            // When red == carrying is true the goal is the red base. A red tank without a flag
            // heads for blue, and with a flag heads home to red. A blue tank without a flag heads
            // for red, and with a flag heads home to blue.
            goal = (red == carrying ? Virtual.FlagsMain.RedTeam : Virtual.FlagsMain.BlueTeam).tr.position;
        }
        else
        {
            var others = Object.FindObjectsOfType<TankController>().Where(t => t != me).ToList();
            if (others.Count == 0)
                return new List<Vector3>();
            // The goal is the nearest other tank, compared by squared distance.
            goal = others.OrderBy(t => (t.transform.position - me.transform.position).sqrMagnitude).First().transform.position;
        }
        Vector3[] found = new Vector3[0];
        // This maps a world coordinate to a matrix index. With Buffer 1.5 (as Scenes sets it), x =
        // 4.5 gives RoundToInt(3) = 3, and 2·3 + 1 = 7.
        int Index(float v) { return 2 * Mathf.RoundToInt(v / grid.Buffer) + 1; }
        Vector3 at = me.transform.position;
        // The callback's path is stored in `found`. If Work never calls it, the route comes back
        // empty.
        new WorkPath(Index(at.x), Index(at.z), Index(goal.x), Index(goal.z), grid.LabirintMatrix, (p, id) => found = p, 0,
            grid.LabirintMatrix.GetLength(0), grid.LabirintMatrix.GetLength(1)).Work();
        return found.ToList();
    }

    /// <summary>Holds W and turns with A/D toward the next point of the route.</summary>
    static void Steer()
    {
        var me = Virtual.Tank;
        // All points within 0.3 of the tank on the ground plane are dropped, so the tank steers
        // for the first point it has not yet reached.
        while (me != null && route.Count > 0 && Vector3.Distance(Flat(route[0]), Flat(me.transform.position)) < 0.3f)
            route.RemoveAt(0);
        bool go = me != null && route.Count > 0;
        Vector3 to = go ? Flat(route[0]) - Flat(me.transform.position) : Vector3.zero;
        // A positive y of Cross(forward, to) means the target is to the right. For forward (0,0,1)
        // and to (1,0,0), the cross product is (0,1,0), so D is pressed.
        float side = go ? Vector3.Cross(me.transform.forward, to).y : 0, angle = go ? Vector3.Angle(me.transform.forward, to) : 0;
        // The tank drives only while facing within 60° of the point. Within 8° it stops turning,
        // which keeps it from swinging back and forth.
        Input.SetKey(KeyCode.W, go && angle < 60);
        Input.SetKey(KeyCode.D, go && angle > 8 && side > 0);
        Input.SetKey(KeyCode.A, go && angle > 8 && side < 0);
    }

    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

    /// <summary>The game's scoreboard rows (DeathmatchControl, sorted by score) and team counters.</summary>
    static string Board(GameModeType mode)
    {
        // Only active helper rows are listed. A row's team is found by matching names, and the
        // team column is blank if no player has that name.
        var sb = new StringBuilder("[host] scoreboard (" + mode.GameMode + ", " + mode.EndTime + " s left):\n");
        foreach (var row in Object.FindObjectOfType<DeathmatchControl>().Helpers.Where(h => h.Helper.activeSelf))
        {
            var info = Virtual.AllPlayers.AllPlayer.FirstOrDefault(p => p.Name == row.PlayerName.text);
            sb.AppendFormat("[host]   {0,-12} {1,-5} {2,4}\n", row.PlayerName.text, info != null ? info.Team.ToString() : "", row.Score.text);
        }
        // TDM and Flag are Unity objects, so each line appears only when that mode's counter
        // exists.
        if (mode.TDM)
            sb.AppendFormat("[host] kills red {0} : blue {1}\n", mode.TDM.Red, mode.TDM.Blue);
        if (mode.Flag)
            sb.AppendFormat("[host] captures red {0} : blue {1}\n", mode.Flag.Red, mode.Flag.Blue);
        return sb.ToString();
    }

    static void PrintMaze(Grid grid)
    {
        int[,] m = grid.LabirintMatrix;
        Say("maze " + grid.GridSize.x + " x " + grid.GridSize.y + " (Grid.LabirintMatrix, # = wall):");
        // Rows run from the highest z down, so +z is at the top of the printout. A nonzero entry
        // prints as open space, and zero prints as a wall.
        for (int z = m.GetLength(1) - 1; z >= 0; z--)
        {
            var line = new StringBuilder("[host]   ");
            for (int x = 0; x < m.GetLength(0); x++)
                line.Append(m[x, z] != 0 ? "  " : "##");
            Console.WriteLine(line);
        }
    }

    static void Say(string text) { Console.WriteLine("[host] " + text); }
    /// <summary>
    /// The return value is Main's exit code: 1 for a failure, and PlayRound returns 0 when a round
    /// ends.
    /// </summary>
    static int Fail(string text) { Say("FAILED: " + text); return 1; }
}
