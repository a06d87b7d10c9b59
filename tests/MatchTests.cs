/*
 * Drives full matches in the host's Game scene, each reached from the menu through Fresh.Match
 * with a number of bots. Play starts the match and runs three more frames, and with alone set it
 * kills every bot with damage credited to the player. Hit sends the ApplyDamage RPC with the Gun
 * weapon and a killer id, which is how the tests cause kills, suicides and round results. Enter
 * moves a tank onto a flag and runs a frame so the flag logic can react. Round endings are forced
 * by setting GameMode.EndTime low and running just past it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The match in the host's Game scene, reached through the menu.</summary>
public class MatchTests : Fresh
{
    /// <summary>
    /// After Match every tank exists; the extra frames let the scene settle before the test acts. A
    /// bot's death is credited to Virtual.Tank's PlayerID.
    /// </summary>
    static TankController Play(string mode, int bots, bool alone = false)
    {
        Match(mode, bots);
        EngineLoop.Run(3);
        if (alone)
            foreach (TankController bot in Tanks.Where(t => t.AllGuns.isAI))
                Hit(bot, 1000f, Virtual.Tank.PlayerID);
        return Virtual.Tank;
    }

    static TankController[] Tanks => Object.FindObjectsOfType<TankController>();
    static TankController Bot => Tanks.First(t => t.AllGuns.isAI);
    static PlayerAInfo[] Players => Virtual.AllPlayers.AllPlayer.ToArray();
    static ProfileSave Profile => Virtual.Save.Data.Profile;
    static PlayerAInfo P(int id) => Virtual.AllPlayers.GetPlayer(id);

    /// <summary>
    /// 1000 damage is a sure kill, since the HUD test shows a tank with 80 health.
    /// </summary>
    static void Hit(TankController tank, float damage, int killer)
    {
        tank.View.RPC("ApplyDamage", PhotonTargets.All, damage, (int)WeaponType.Gun, killer);
    }

    /// <summary>
    /// The last two texts of the feed hold the newest entry's two names, killer and victim, as the
    /// suicide test shows.
    /// </summary>
    static string[] LastFeed()
    {
        Text[] texts = Virtual.KillShow.Ready.ChildHere.GetComponentsInChildren<Text>();
        return texts.Skip(texts.Length - 2).Select(t => t.text).ToArray();
    }

    /// <summary>
    /// Setting the position alone does nothing until a frame has run.
    /// </summary>
    static void Enter(TankController tank, TheFlag flag)
    {
        tank.transform.position = flag.tr.position;
        EngineLoop.Frame();
    }

    [Fact]
    public void MatchStartsTheRoomModeSpawnsEveryPlayerAndExitLeaves()
    {
        Play("TDM", 2);
        MainController main = Object.FindObjectOfType<MainController>();
        // The mode panels come in a fixed order, and TDM is the second of the three.
        Assert.Equal(new[] { false, true, false }, main.Gamemodes.Select(m => m.All.activeSelf));
        Assert.IsType<TeamDeathmatch>(Virtual.GameMode);
        PlayerOnServer[] servers = Object.FindObjectsOfType<PlayerOnServer>();
        // Bots are named "Bot 1", "Bot 2" and so on, and the only non-AI PlayerOnServer is the
        // local player.
        Assert.Equal(new[] { "Bot 1", "Bot 2" }, servers.Where(s => s.isAI).Select(s => s.Name).OrderBy(n => n));
        Assert.Same(Virtual.MyPlayer, servers.Single(s => !s.isAI));
        Assert.Equal(3, Players.Length);
        Assert.All(Players, p => Assert.Equal(p.Team, p.PlayerServer.Team));
        // Three players split 2 red and 1 blue.
        Assert.Equal(new[] { 2, 1 }, new[] { PlayerTeam.Red, PlayerTeam.Blue }.Select(t => Virtual.GameMode.CountTeam(t)));

        // Exit should load the menu on the next frame and leave the room.
        main.Exit();
        EngineLoop.Frame();
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void SuicideLosesTenAndTheFeedNamesThePlayerTwice()
    {
        TankController me = Play("Deathmatch", 1);
        int my = me.PlayerID;
        Hit(me, 1000f, my);
        // A suicide costs 10 points and is counted in the profile as a death, not a kill.
        Assert.Equal(-10, P(my).Score);
        Assert.Equal(new[] { P(my).Name, P(my).Name }, LastFeed());
        Assert.Equal((0, 1), (Profile.Kills, Profile.Deaths));
    }

    [Fact]
    public void RoundClockEndsWithTheWinnerPaidScoresResetAndANewMaze()
    {
        TankController me = Play("Deathmatch", 1);
        int my = me.PlayerID, its = Bot.PlayerID;
        // The bot kills the player, so the bot wins the round.
        Hit(me, 1000f, its);
        int coins = Profile.Coins;
        Cell oldCell = Object.FindObjectOfType<Cell>();
        Virtual.RoundTime = 60;
        // The next round lasts 60 s; this one ends after 2 s, and running 2.05 s goes just past
        // that point.
        Virtual.GameMode.EndTime = 2;
        RunSeconds(2.05f);
        // The losing player pays 100 coins, and every score goes back to 0.
        Assert.Equal(coins - 100, Profile.Coins);
        Assert.All(Players, p => Assert.Equal(0, p.Score));
        // The clock restarts from RoundTime, so 59 to 60 allows for the frames run past the end.
        Assert.InRange(Virtual.GameMode.EndTime, 59, 60);
        // The old maze's cells are destroyed and new ones built; both tanks are back after 3.1 s.
        Assert.True(oldCell == null);
        Assert.NotNull(Object.FindObjectOfType<Cell>());
        RunSeconds(3.1f);
        Assert.Equal(2, Tanks.Length);

        Hit(Bot, 1000f, my);
        (coins, float progress) = (Profile.Coins, Profile.Progress);
        Virtual.GameMode.EndTime = 1;
        RunSeconds(1.05f);
        // This time the player wins: +100 coins and +10 progress.
        Assert.Equal((coins + 100, progress + 10), (Profile.Coins, Profile.Progress));
    }

    [Fact]
    public void TeamDeathmatchBalancesAndCountsKillsOfTheEnemyTeam()
    {
        // Four players: the player and three bots.
        Play("TDM", 3);
        TeamDeathmatch tdm = Virtual.GameMode.TDM;
        TankController[] live = Tanks;
        PlayerAInfo victim = P(live[0].PlayerID), other = P(live[1].PlayerID);
        // enemy is on a different team from the victim; mate is on the same team as other but is
        // not other.
        PlayerAInfo enemy = Players.First(p => p.Team != victim.Team), mate = Players.First(p => p.Team == other.Team && p != other);
        int red = tdm.Red, blue = tdm.Blue;
        Hit(live[0], 1000f, enemy.ViewID);
        // An enemy kill adds 1 to the killer's team score, while a teammate kill leaves both team
        // scores unchanged.
        Hit(live[1], 1000f, mate.ViewID);
        Assert.Equal(enemy.Team == PlayerTeam.Red ? (red + 1, blue) : (red, blue + 1), (tdm.Red, tdm.Blue));

        // This forces 3 red and 1 blue; 2 s later the teams should be balanced to 2 and 2, with
        // PlayerServer teams matching.
        for (int i = 0; i < 4; i++)
            Virtual.AllPlayers.UpdateTeam(i < 3 ? PlayerTeam.Red : PlayerTeam.Blue, Players[i].ViewID);
        RunSeconds(2.05f);
        Assert.Equal(new[] { 2, 2 }, new[] { PlayerTeam.Red, PlayerTeam.Blue }.Select(t => tdm.CountTeam(t)));
        Assert.All(Players, p => Assert.Equal(p.Team, p.PlayerServer.Team));
        // The red win label shows the red team score.
        Assert.Equal("" + tdm.Red, Virtual.Winner.RedWin.text);
    }

    [Fact]
    public void TeamRoundEndPaysTheWinningTeamAndSwapsTeams()
    {
        TankController me = Play("TDM", 1);
        PlayerTeam mine = Virtual.MyPlayer.Team;
        Hit(Bot, 1000f, me.PlayerID);
        int coins = Profile.Coins;
        Virtual.GameMode.EndTime = 1;
        // The player kills the only bot, so their team wins and is paid 100 coins.
        RunSeconds(1.05f);
        Assert.Equal(coins + 100, Profile.Coins);
        Assert.Equal((0, 0), (Virtual.GameMode.TDM.Red, Virtual.GameMode.TDM.Blue));
        // At round end, team scores reset, and the teams swap, so the bot is now alone on the
        // player's old team.
        Assert.NotEqual(mine, Virtual.MyPlayer.Team);
        Assert.All(Players, p => Assert.Equal(0, p.Score));
        Assert.Equal(1, Virtual.GameMode.CountTeam(mine));
    }

    [Fact]
    public void FlagCarriedHomeScoresAndFiveCapturesEndTheRound()
    {
        // With alone set, the bot is dead, so only the player moves between flags.
        TankController me = Play("CaptureTheFlag", 1, true);
        CaptureFlag ctf = Virtual.GameMode.Flag;
        FlagsControl flags = Virtual.FlagsMain;
        PlayerTeam mine = me.MyPlayer.Team;
        TheFlag home = mine == PlayerTeam.Red ? flags.RedTeam : flags.BlueTeam, enemy = flags.Flags.First(f => f != home);
        // Touching the enemy flag makes the player its carrier, and the flag's model hides.
        Enter(me, enemy);
        Assert.Equal(enemy.FlagTeam, me.FlagController.FlagTeam);
        Assert.False(enemy.Flag.FlagHas || enemy.Flag.Model.activeSelf);
        // Bringing it home scores 1 for the player's team and puts the flag back.
        Enter(me, home);
        Assert.Equal(PlayerTeam.None, me.FlagController.FlagTeam);
        Assert.True(enemy.Flag.FlagHas && enemy.Flag.Model.activeSelf);
        Assert.Equal(1, mine == PlayerTeam.Red ? ctf.Red : ctf.Blue);

        int coins = Profile.Coins;
        // Four more captures make five, which should end the round.
        for (int i = 0; i < 4; i++)
        {
            Enter(me, enemy);
            Enter(me, home);
        }
        RunSeconds(1.05f);
        Assert.Equal(coins + 100, Profile.Coins);
        Assert.Equal(1, Profile.Wins);
        Assert.Equal((0, 0), (ctf.Red, ctf.Blue));
        Assert.NotEqual(mine, Virtual.MyPlayer.Team);
        // The win pays 100 coins and counts one win; scores reset, teams swap, and no tank is
        // left.
        Assert.Empty(Tanks);
    }

    [Fact]
    public void OddTeamsBalanceAndADeadCarriersFlagGoesHome()
    {
        TankController me = Play("CaptureTheFlag", 2, true);
        // Everyone is moved to red; 2 s later the teams balance to 2 and 1.
        foreach (PlayerAInfo p in Players)
            Virtual.AllPlayers.UpdateTeam(PlayerTeam.Red, p.ViewID);
        RunSeconds(2.05f);
        Assert.Equal(new[] { 2, 1 }, new[] { PlayerTeam.Red, PlayerTeam.Blue }.Select(t => Virtual.GameMode.CountTeam(t)));

        PlayerTeam mine = me.MyPlayer.Team;
        TheFlag enemy = Virtual.FlagsMain.Flags.First(f => f.FlagTeam != mine);
        // Touching the home flag first is expected to change nothing; the enemy flag is then
        // picked up.
        Enter(me, Virtual.FlagsMain.Flags.First(f => f != enemy));
        Enter(me, enemy);
        Assert.False(enemy.Flag.FlagHas);
        // When the carrier dies, the flag goes home and no team scores.
        Hit(me, 1000f, Players.First(p => p.Team != mine).ViewID);
        Assert.True(enemy.Flag.FlagHas && enemy.Flag.Model.activeSelf);
        Assert.Equal((0, 0), (Virtual.GameMode.Flag.Red, Virtual.GameMode.Flag.Blue));
        // The TimeShow text counts down by one each second from 15.
        Assert.Equal("15", Virtual.TimeShow.Time.text);
        RunSeconds(1.05f);
        Assert.Equal("14", Virtual.TimeShow.Time.text);
    }

    [Fact]
    public void HudShowsClockSortedScoresAndPausesOnEscape()
    {
        TankController me = Play("Deathmatch", 1);
        Hit(me, 1000f, Bot.PlayerID);
        // 125 s shows as "2:5"; after one second 124, the text may still show the earlier value or
        // already "2:4".
        Virtual.GameMode.EndTime = 125;
        RunSeconds(1f);
        Assert.Equal(124, Virtual.GameMode.EndTime);
        Assert.Contains(Object.FindObjectOfType<TimeShow>().Time.text, new[] { "2:5", "2:4" });

        DeathmatchControl board = Object.FindObjectOfType<DeathmatchControl>();
        board.OpenInfo();
        Assert.True(board.Panel.activeSelf);
        // The scoreboard is sorted by score: the bot's kill earns 10, ahead of the player's 0;
        // unused rows are hidden.
        Assert.Equal(new[] { "Bot 1:10", Virtual.MyPlayer.Name + ":0" }, board.Helpers.Take(2).Select(h => h.PlayerName.text + ":" + h.Score.text));
        Assert.All(board.Helpers.Skip(2), h => Assert.False(h.Helper.activeSelf));

        PauseMenu pause = Object.FindObjectOfType<PauseMenu>();
        Assert.Equal((false, true), (pause.All.activeSelf, pause.Game.activeSelf));
        // Escape opens the pause menu and hides the game UI.
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame();
        Assert.Equal((true, false), (pause.All.activeSelf, pause.Game.activeSelf));
        Input.SetKey(KeyCode.Escape, false);
        EngineLoop.Frame();
        // The key is released between presses, so the second press is read as a new one and closes
        // the menu.
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Assert.Equal((false, true), (pause.All.activeSelf, pause.Game.activeSelf));
    }

    [Fact]
    public void TankHudShowsHealthShieldAndNickByTheSaveFlag()
    {
        TankController me = Play("Deathmatch", 1, true);
        int its = Players.First(p => p.PlayerServer.isAI).ViewID;
        ShowHealth hud = me.GetComponentsInChildren<ShowHealth>()[0];
        // Full health is 80.
        Assert.Equal(("100%", "80"), (hud.HealthText.text, hud.HealthValue.text));
        Assert.False(hud.ShieldAll.activeSelf);
        Hit(me, 20f, its);
        EngineLoop.Frame();
        // A 20-point hit leaves 60 of 80, which is 75%.
        Assert.Equal(("75%", "60"), (hud.HealthText.text, hud.HealthValue.text));
        // The shield addon needs a few frames before it shows, and then it is at full strength.
        me.View.RPC("AddAddon", PhotonTargets.All, "Shield");
        EngineLoop.Run(3);
        Assert.True(hud.ShieldAll.activeSelf);
        Assert.Equal(("100%", "100"), (hud.ShieldText.text, hud.ShieldValue.text));

        PlayerNick nick = me.GetComponentsInChildren<PlayerNick>(true)[0];
        Assert.Equal(Virtual.MyPlayer.Name, nick.Text.text);
        Assert.False(nick.go.activeSelf);
        // The nick is hidden by default; with EnableNick on, the tank respawned after death shows
        // it.
        Virtual.Save.Data.EnableNick = true;
        Hit(me, 1000f, its);
        RunSeconds(3.1f);
        nick = Virtual.Tank.GetComponentsInChildren<PlayerNick>(true)[0];
        Assert.True(nick.go.activeSelf);
        Assert.Equal(Virtual.MyPlayer.Name, nick.Text.text);
        // The nick sits at the tank's position plus its down offset.
        Assert.True(Vector3.Distance(Virtual.Tank.transform.position + nick.down, nick.transform.position) < .01f);
    }

    [Fact]
    public void CameraFollowsShowsTheOverviewFitsTheMazeAndShakes()
    {
        TankController me = Play("Deathmatch", 1, true);
        CameraPosition rig = Virtual.CameraPosition;
        Vector2 size = Virtual.Generator.GridSize;
        // MaxZoom is 1.2 times the larger grid side: a 7x5 grid gives 8.4.
        Assert.Equal(Mathf.Max(size.x, size.y) * 1.2f, rig.MaxZoom);
        Assert.Equal(new Vector3(size.x * 1.5f, size.y * 1.5f, 1), rig.FonObject.localScale);
        // Cells are 1.5 units wide, so the background is the grid times 1.5, and the blue flag
        // sits at the far corner: a 7x5 grid puts it at (9, .09, 6).
        Assert.Equal(new Vector3((size.x - 1) * 1.5f, .09f, 1.5f * size.y - 1.5f), Virtual.FlagsMain.BlueTeam.tr.position);
        Assert.Equal(Virtual.FlagsMain.BlueTeam.tr.position, Virtual.FlagsMain.BlueTeam.position);
        RunSeconds(1f);
        Vector3 follow = me.transform.position;
        follow.y = 3;
        // The camera follows the tank at height 3, with a zoom halfway between 2 and MaxZoom.
        Assert.True(Vector3.Distance(follow, rig.tr.position) < .05f);
        Assert.Equal(.5f * (rig.MaxZoom - 2) + 2, rig.cam.orthographicSize, 3);

        rig.ZoomScroll.value = 1;
        RunSeconds(1f);
        // At full zoom, the camera moves to a fixed point and uses MaxZoom.
        Assert.True(Vector3.Distance(new Vector3(4.5f, 3, 3), rig.tr.position) < .05f);
        Assert.Equal(rig.MaxZoom, rig.cam.orthographicSize);
        rig.ZoomScroll.value = 0;
        // With camera lock on, DoStart sets the size to the larger grid side without the 1.2
        // factor.
        Virtual.Save.Data.CameraLock = true;
        rig.DoStart();
        EngineLoop.Frame();
        Assert.Equal(Mathf.Max(size.x, size.y), rig.cam.orthographicSize);

        Virtual.Shake.PlayShake();
        EngineLoop.Frame();
        Assert.NotEqual(Vector3.zero, rig.cam.transform.localPosition);
        // A shake moves the camera off zero, and it returns to zero within 0.6 s.
        RunSeconds(.6f);
        Assert.Equal(Vector3.zero, rig.cam.transform.localPosition);
    }
}
