/*
 * Drives the host's menu scene through the multiplayer lobby, with each test starting clean from
 * Fresh. Small helpers read what the tests assert on: Shown checks whether a page's root is
 * active, Chat lists the texts of visible chat rows, and Room adds a fake server room that the
 * server list then picks up. Multiplayer and Online open the multiplayer page, and Online also
 * switches to online work mode. The tests step the engine with EngineLoop.Frame, Run or RunSeconds
 * after each action, because the lobby shows pages, lists and countdowns one or more frames after
 * the call that causes them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The multiplayer lobby in the host's menu scene.</summary>
public class LobbyTests : Fresh
{
    /// <summary>
    /// First throws if MatchControl has no entry for that page, so a missing page fails the test
    /// outright rather than reading as hidden.
    /// </summary>
    static bool Shown(MatchPage p) { return Virtual.MatchControl.Pages.First(x => x.Page == p).All.activeSelf; }

    /// <summary>
    /// The page change needs one frame before MatchControl is ready, so the frame is run before it
    /// is returned.
    /// </summary>
    static MatchMaking Multiplayer()
    {
        Menu();
        Object.FindObjectOfType<MenuController>().ChangePage("Multiplayer");
        EngineLoop.Frame();
        return Virtual.MatchControl;
    }

    /// <summary>
    /// SetWorkMode(false) connects online; the first test shows this brings up the ServerList page.
    /// </summary>
    static MatchMaking Online()
    {
        MatchMaking m = Multiplayer();
        m.SetWorkMode(false);
        return m;
    }

    /// <summary>
    /// The room's name is the InfoServer text, so the list reads name, mode and lock from it; a
    /// non-empty pass sets the lock flag, and the mode is always TDM with 10 slots, so "players" of
    /// 2 shows as "2/10".
    /// </summary>
    static void Room(string name, string pass, int players)
    {
        PhotonNetwork.AddServerRoom(new InfoServer(pass != "", pass, name, GameMode.TDM, 10, "", 0).ToString(), players, 10);
    }

    /// <summary>
    /// Only active helper rows count, in the order of Helpers, so a row that has timed out drops
    /// out of the result.
    /// </summary>
    static string[] Chat() { return Virtual.Chat.Helpers.Where(h => h.Helper.All.activeSelf).Select(h => h.Helper.text.text).ToArray(); }

    /// <summary>Offline/online work modes open their pages; Back and Disconnect return.</summary>
    [Fact]
    public void WorkModeOpensItsPageAndBackReturns()
    {
        MatchMaking m = Multiplayer();
        Assert.True(Shown(MatchPage.NextStep));
        // Online mode should connect at once, with the online flag on and the server list shown.
        m.SetWorkMode(false);
        Assert.True(PhotonNetwork.connected && !PhotonNetwork.offlineMode && Shown(MatchPage.ServerList));
        // OpenGameMode(true) should switch to offline mode and replace the server list with the
        // game mode page.
        m.OpenGameMode(true);
        Assert.True(PhotonNetwork.offlineMode && Shown(MatchPage.GameMode) && !Shown(MatchPage.ServerList));
        m.SetTheGameMode("Deathmatch");
        EngineLoop.Frame();
        Assert.True(Shown(MatchPage.Lobby));
        // Back from the lobby should leave the room and return to the NextStep page.
        m.BackButton();
        Assert.Null(PhotonNetwork.room);
        Assert.True(Shown(MatchPage.NextStep));
        m.OpenGameMode(false);
        // Going online takes time, so three seconds of frames are run before the connection is
        // checked.
        RunSeconds(3);
        Assert.True(PhotonNetwork.connected && !PhotonNetwork.offlineMode && Shown(MatchPage.GameMode));
        m.Disconnect();
        Assert.True(Shown(MatchPage.ServerList));
        // Back from the server list should turn off the whole matchmaking object, with a
        // ShowProgress object present in the scene.
        m.BackButton();
        Assert.False(m.gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<ShowProgress>() != null);
    }

    /// <summary>The room name is the InfoServer JSON (password only hashed), max players capped at 24, 24 when empty; the password panel follows its toggle.</summary>
    [Fact]
    public void CreatedRoomCarriesItsInfoWithCappedPlayers()
    {
        MatchMaking m = Online();
        m.OpenGameMode(false);
        var panel = Object.FindObjectOfType<MPO_UsePassword>().all;
        Assert.False(panel.activeSelf);
        // The password panel follows the toggle only after a frame has run.
        m.UsePassword.isOn = true;
        EngineLoop.Frame();
        Assert.True(panel.activeSelf);
        // Each call creates a room, reads its InfoServer back from the room name, checks that the
        // room's maxPlayers matches it, then leaves and reopens the game mode page so the next
        // call starts from the same state.
        InfoServer Create(string max, string mode)
        {
            m.MaxPlayers.text = max;
            m.SetTheGameMode(mode);
            Assert.True(Shown(MatchPage.Lobby));
            var info = InfoServer.GetInfo(PhotonNetwork.room.name);
            Assert.Equal(info.MaxPlayers, PhotonNetwork.room.maxPlayers);
            m.BackButton();
            m.OpenGameMode(false);
            return info;
        }
        m.ServerName.text = "Ann's";
        m.PasswordField.text = "secret";
        // "30" is over the cap, so MaxPlayers should come back as 24.
        var a = Create("30", "TDM");
        Assert.Equal(("Ann's", true, GameMode.TDM, 24), (a.Name, a.UsePassword, a.GameMode, a.MaxPlayers));
        // The saved RoomInfo must not hold the plain password; the InfoServer keeps only
        // PasswordHash("secret").
        Assert.DoesNotContain("secret", PlayerPrefs.GetString("RoomInfo"));
        Assert.Equal(a.PasswordHash("secret"), a.Password);
        m.UsePassword.isOn = false;
        EngineLoop.Frame();
        Assert.False(panel.activeSelf);
        // A value under the cap is kept as is: "6" gives 6.
        Assert.Equal(6, Create("6", "Deathmatch").MaxPlayers);
        // An empty field falls back to 24, and with the toggle off the room is unlocked.
        var c = Create("", "CaptureTheFlag");
        Assert.Equal((false, GameMode.CaptureTheFlag, 24), (c.UsePassword, c.GameMode, c.MaxPlayers));
    }

    /// <summary>Every 3 s the list shows rooms 7 a page with players, mode and lock; paging wraps; none -> "no servers".</summary>
    [Fact]
    public void ServerListShowsSevenAPageAndPagingWraps()
    {
        MatchMaking m = Online();
        // With no rooms yet, the refresh after three seconds should show the "no servers" marker.
        RunSeconds(3);
        Assert.True(m.NoServers.activeSelf);
        // Rooms S0 to S7 get 1 to 8 players, and only S7 is locked, so the list spans two pages of
        // seven.
        for (int i = 0; i < 8; i++)
            Room("S" + i, i == 7 ? "pw" : "", i + 1);
        RunSeconds(3);
        var rows = m.ReadyServerList;
        Assert.False(m.NoServers.activeSelf);
        Assert.All(rows, r => Assert.True(r.Obj.activeSelf));
        // rows[1] is S1, which has 2 players out of 10, the TDM mode label and no lock icon.
        Assert.Equal(("S1", "2/10", "Team deathmatch", false), (rows[1].Name.text, rows[1].Players.text, rows[1].GameMode.text, rows[1].UsePassword.enabled));
        // Page two holds only S7, so row 0 shows it with its lock and ID 7, and row 1 is hidden.
        m.PlusPage();
        m.UpdateServerList();
        Assert.Equal(("S7", true, 7), (rows[0].Name.text, rows[0].UsePassword.enabled, rows[0].ID));
        Assert.False(rows[1].Obj.activeSelf);
        // Moving past the last page wraps to page one (S0 first), and moving back from page one
        // wraps to the last page (S7).
        m.PlusPage();
        m.UpdateServerList();
        Assert.Equal("S0", rows[0].Name.text);
        m.MinusPage();
        m.UpdateServerList();
        Assert.Equal("S7", rows[0].Name.text);
        // Once every room is gone, the next refresh should hide every row and show the "no
        // servers" marker again.
        PhotonNetwork.ClearServerRooms();
        RunSeconds(3);
        Assert.True(m.NoServers.activeSelf);
        Assert.DoesNotContain(rows, r => r.Obj.activeSelf);
    }

    /// <summary>A locked room asks its password and joins only with the right one; an open one joins at once; a client row has no kick key.</summary>
    [Fact]
    public void JoinAsksThePasswordAndJoinsOnlyWithTheRightOne()
    {
        MatchMaking m = Online();
        Room("Open", "", 1);
        Room("Locked", "pw", 1);
        // Rows follow the order the rooms were added, so [0] is Open and [1] is Locked.
        m.UpdateServerList();
        m.ReadyServerList[1].Join();
        EngineLoop.Run(2);
        Assert.True(m.PasswordHelper.activeSelf);
        Assert.False(m.InfoPanel.activeSelf);
        // A wrong password should leave the player out of any room.
        m.EnterPasswordField.text = "no";
        m.CheckPasswordAndConnect();
        Assert.Null(PhotonNetwork.room);
        m.ClosePasswordEnter();
        Assert.False(m.PasswordHelper.activeSelf);
        // After the prompt is closed, joining again must reopen it before the right password is
        // entered.
        m.ReadyServerList[1].Join();
        EngineLoop.Run(2);
        m.EnterPasswordField.text = "pw";
        m.CheckPasswordAndConnect();
        Assert.Equal("Locked", InfoServer.GetInfo(PhotonNetwork.room.name).Name);
        Assert.False(m.PasswordHelper.activeSelf);
        EngineLoop.Frame();
        Assert.True(Shown(MatchPage.Lobby));
        // In a room joined from the list, the local row has no kick key, unlike the row in the
        // player's own offline room tested below.
        Assert.False(MyRow().KickKey.activeSelf);
        m.BackButton();
        // An open room should join without showing the password prompt.
        m.ReadyServerList[0].Join();
        EngineLoop.Run(2);
        Assert.False(m.PasswordHelper.activeSelf);
        Assert.Equal("Open", InfoServer.GetInfo(PhotonNetwork.room.name).Name);
    }

    /// <summary>The server's own row shows name, tank, weapon, colours and kick key; ChangeState toggles ready; Kick closes the connection.</summary>
    [Fact]
    public void LobbyRowShowsThePlayerTogglesReadyAndKickCloses()
    {
        // The name is set in PlayerPrefs before the lobby opens, so the row is built with it.
        PlayerPrefs.SetString("PlayerName", "Ann");
        MatchMaking m = OfflineLobby("Deathmatch");
        PlayerInLobby row = MyRow();
        SaveController save = Virtual.Save;
        Assert.Equal("Ann", row.PlayerName.text);
        // The tank sprite and colour, and the weapon sprite, are taken from the current save data.
        Assert.Same(save.NullTanks[save.Data.CurTankID].TankSprite, row.TankImage.sprite);
        Assert.Equal((Color)save.Data.CurTank.TankColor, row.TankImage.color);
        Assert.Same(save.Weapons[save.Data.CurTank.CurWeaponID].WeaponSprite, row.WeaponImage.sprite);
        // A new row is not ready, and its join key is visible.
        Assert.True(row.KickKey.activeSelf && row.JoinKey.activeSelf && !row.ReadyState);
        Assert.Single(m.PlayerOnServer, p => !p.isBot && p.PlayerRealy == row);
        // ChangeState flips ready on and off, and the join key hides while ready.
        row.ChangeState();
        Assert.True(row.ReadyState);
        Assert.False(row.JoinKey.activeSelf);
        row.ChangeState();
        Assert.False(row.ReadyState);
        // Kicking one's own row should end the connection and go back to the server list.
        row.Kick();
        EngineLoop.Frame();
        Assert.False(PhotonNetwork.connected);
        // `row == null` is used instead of Assert.Null because a destroyed Unity object equals
        // null only through Unity's == operator.
        Assert.True(row == null && Shown(MatchPage.ServerList));
    }

    /// <summary>15 hidden bot slots; DoAddBot shows the next up to 15; Kick frees a slot; ChangeTankToNew wraps.</summary>
    [Fact]
    public void BotsFillFifteenSlotsKickFreesOneAndTanksCycle()
    {
        MatchMaking m = OfflineLobby("Deathmatch");
        // Every bot slot exists from the start as a hidden BotLobby, one per entry in
        // AddBot.Tanks.
        BotLobby[] bots = Virtual.AddBot.Tanks.Select(t => t.Obj.GetComponent<BotLobby>()).ToArray();
        Assert.Equal(15, bots.Length);
        Assert.DoesNotContain(bots, b => b.go.activeSelf);
        // Sixteen adds against fifteen slots: the last add does nothing, so SpawnAI stays at 15.
        for (int i = 0; i < 16; i++)
        {
            m.AddBot.DoAddBot();
            EngineLoop.Frame();
        }
        Assert.Equal(15, Virtual.SpawnAI);
        Assert.All(bots, b => Assert.True(b.go.activeSelf && b.Element.enabled));
        // Kicking bot 3 should hide its slot, clear AIHas[3] and lower the count to 14.
        bots[3].Kick();
        EngineLoop.Frame();
        Assert.Equal(14, Virtual.SpawnAI);
        Assert.False(bots[3].go.activeSelf || Virtual.AIHas[3]);
        // The next add should reuse slot 3, the one just freed.
        m.AddBot.DoAddBot();
        Assert.True(bots[3].go.activeSelf && Virtual.AIHas[3]);
        // Four changes go Hunter, Heavy, Scout and then back to Hunter, so the list wraps after
        // three tanks; the sprite checked is the one for the last tank chosen.
        var seen = Enumerable.Range(0, 4).Select(i => { bots[3].ChangeTankToNew(); return Virtual.AITanks[3]; }).ToArray();
        Assert.Equal(new[] { "Hunter", "Heavy", "Scout", "Hunter" }, seen);
        Assert.Same(Virtual.Save.NullTanks[1].TankSprite, bots[3].TankImage.sprite);
    }

    /// <summary>The maze size minimum grows with players up to the maximum; round time is value*30; the options panel toggles.</summary>
    [Fact]
    public void MazeMinimumGrowsWithPlayersRoundTimeAndOptionsPanel()
    {
        MatchMaking m = OfflineLobby("Deathmatch");
        MapSize h = Object.FindObjectsOfType<MapSize>().First(s => !s.X);
        // One player alone gives a 7x5 maze.
        Assert.Equal(new Vector2(7, 5), Virtual.MazeScale);
        for (int i = 0; i < 6; i++)
            m.AddBot.DoAddBot();
        EngineLoop.Run(2);
        // With 7 players (1 + 6 bots) the height grows to 6, and the height slider's label shows
        // it.
        Assert.Equal(new Vector2(7, 6), Virtual.MazeScale);
        Assert.Equal("6", h.ScaleShow.text);
        for (int i = 0; i < 9; i++)
            m.AddBot.DoAddBot();
        MyRow().ChangeState();
        EngineLoop.Run(2);
        // With 16 players and the master ready, both sides reach the 15x15 maximum.
        Assert.Equal(new Vector2(15, 15), Virtual.MazeScale);
        foreach (BotLobby b in Object.FindObjectsOfType<BotLobby>())
            b.Kick();
        EngineLoop.Run(2);
        // With the bots gone, the height minimum drops back to 5, so the slider can be set to 10
        // and the maze follows on the next frame.
        Assert.Equal(5, h.Slider.minValue);
        h.Slider.value = 10;
        EngineLoop.Frame();
        Assert.Equal(10, Virtual.MazeScale.y);

        RoundTime round = Object.FindObjectOfType<RoundTime>();
        Assert.Equal(30, Virtual.RoundTime);
        // The round time is the value times 30: the default of 30 is value 1, and value 4 gives
        // 120 s, shown as "2:0" (minutes:seconds, seconds not padded).
        round.OnChange(4);
        Assert.Equal((120f, "2:0"), (Virtual.RoundTime, round.TimeRound.text));

        OptionServer options = Object.FindObjectOfType<OptionServer>();
        Assert.False(options.all.activeSelf);
        options.Open();
        Assert.True(options.all.activeSelf);
        // Open toggles the options panel, so a second call closes it.
        options.Open();
        Assert.False(options.all.activeSelf);
    }

    /// <summary>Weapons can be banned from their rows, but the last allowed one stays.</summary>
    [Fact]
    public void LastAllowedWeaponCannotBeBanned()
    {
        OfflineLobby("Deathmatch");
        Object.FindObjectOfType<OptionServer>().Open();
        var ban = Object.FindObjectOfType<WeaponBanController>();
        var rows = ban.ChildHere.GetComponentsInChildren<WeaponBanHelper>().OrderBy(r => r.id).ToArray();
        Assert.Equal(7, rows.Length);
        Assert.Equal(7, Virtual.WeaponOnServer.Count(w => w.Enabled));
        // Toggling every row bans all but the last allowed weapon, which leaves only MegaLaser
        // (row 6).
        foreach (var r in rows)
            r.ChangeState();
        Assert.Equal(new[] { WeaponType.MegaLaser }, Virtual.WeaponOnServer.Where(w => w.Enabled).Select(w => w.Weapon).ToArray());
        EngineLoop.Frame();
        // After a frame, a banned row shows BanIt with a gray icon, while row 6 stays without
        // BanIt.
        Assert.True(rows[0].BanIt.enabled);
        Assert.Equal(Color.gray, rows[0].Icon.color);
        Assert.False(rows[6].BanIt.enabled);
        // Toggling row 0 again allows its weapon once more.
        rows[0].ChangeState();
        Assert.True(Virtual.WeaponOnServer[0].Enabled);
        Assert.False(rows[0].BanIt.enabled);
    }

    /// <summary>No countdown alone or unready; ready with two bots counts 5..1, then the match scene loads.</summary>
    [Fact]
    public void CountdownNeedsReadyMasterAndTwoPlayersThenLoadsTheMatch()
    {
        MatchMaking m = OfflineLobby("Deathmatch");
        PlayerInLobby me = MyRow();
        // Ready but alone: a second later there is still no countdown.
        me.ChangeState();
        RunSeconds(1);
        Assert.False(m.CountDown.activeSelf);
        me.ChangeState();
        // With bots added but the master not ready, there is still no countdown.
        m.AddBot.DoAddBot();
        m.AddBot.DoAddBot();
        RunSeconds(1);
        Assert.False(m.CountDown.activeSelf);
        // Ready with others in the room: the countdown appears within one frame, starting at "5".
        me.ChangeState();
        EngineLoop.Frame();
        Assert.True(m.CountDown.activeSelf);
        Assert.Equal("5", m.CoundDownNaw.text);
        // 1.5 s in, the text reads "4", and the menu scene is still active.
        RunSeconds(1.5f);
        Assert.Equal("4", m.CoundDownNaw.text);
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        // 4.5 s in total is past the end of the count, so the Game scene has loaded.
        RunSeconds(3);
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);
    }

    /// <summary>The master turning unready stops the countdown: no match loads and Back leaves the room again.</summary>
    [Fact]
    public void UnreadyStopsTheCountdownAndBackWorksAgain()
    {
        MatchMaking m = OfflineLobby("Deathmatch");
        // One bot is enough for the countdown, so two players in the room meet the test's
        // condition.
        m.AddBot.DoAddBot();
        MyRow().ChangeState();
        RunSeconds(1.5f);
        Assert.Equal("4", m.CoundDownNaw.text);
        MyRow().ChangeState();
        // Turning unready mid-count should hide the countdown; five more seconds, past its end,
        // still leave the menu scene active.
        RunSeconds(5);
        Assert.False(m.CountDown.activeSelf);
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        // Back should still leave the room after a stopped countdown.
        m.BackButton();
        Assert.Null(PhotonNetwork.room);
    }

    /// <summary>"name: text" is posted, an empty field sends nothing, notices use the Translators, rows end after 5 s.</summary>
    [Fact]
    public void ChatPostsNameAndTextAndNoticesThenRowsEnd()
    {
        // Match reaches the Game scene, where the first chat row is the local player's "connected"
        // notice.
        Match("Deathmatch", 1);
        string me = Virtual.MyPlayer.Name;
        ChatControl chat = Virtual.Chat;
        Assert.Equal(new[] { me + " connected" }, Chat());
        // Sending an empty field should add no row.
        chat.Field.text = "";
        chat.Send();
        Assert.Single(Chat());
        chat.Field.text = "hi";
        chat.Send();
        // The order is kept: the connect notice, then "name: text", then the disconnect notice;
        // the field is cleared after sending.
        chat.PlayerWasDisconnected("Bob");
        Assert.Equal(new[] { me + " connected", me + ": hi", "Bob disconnected" }, Chat());
        Assert.Equal("", chat.Field.text);
        // Each row lasts 5 s, so after 5.1 s all three rows have ended.
        RunSeconds(5.1f);
        Assert.Empty(Chat());
    }

    /// <summary>Ten messages show, the 11th waits and shows when one ends.</summary>
    [Fact]
    public void EleventhMessageIsQueuedUntilOneEnds()
    {
        Match("Deathmatch", 1);
        // This first clears the "connected" notice, so all ten rows are free for the messages.
        RunSeconds(5.1f);
        ChatControl chat = Virtual.Chat;
        for (int i = 1; i <= 11; i++)
        {
            chat.Field.text = "m" + i;
            chat.Send();
        }
        // Ten rows show m1 to m10, and m11 waits.
        Assert.Equal(10, Chat().Length);
        Assert.DoesNotContain(Chat(), t => t.EndsWith("m11"));
        // When the first ten end, the queued m11 shows and is the only row left.
        RunSeconds(5.1f);
        Assert.Equal(new[] { Virtual.MyPlayer.Name + ": m11" }, Chat());
    }
}
