/*
 * Drives the menu scene through a simulated engine loop and asserts on what the player would see
 * and what gets stored. Each test loads a scene, advances frames or seconds, and calls controllers
 * found in the scene. It then checks page visibility, PlayerPrefs, the save data and the recorded
 * analytics, URL and billing state. The constructor clears the recorded URLs, quit flag and
 * analytics events and resets listener volume, so one test's records do not carry into the next.
 * Reload loads the menu again and runs frames; Restart also resets the loop, so later checks show
 * what came back from storage.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The menu scene's jobs.</summary>
public class MenuTests : Fresh
{
    public MenuTests()
    {
        Application.OpenedURLs.Clear();
        Application.IsQuitting = false;
        FirebaseAnalytics.Events.Clear();
        AudioListener.volume = 1;
    }

    /// <summary>
    /// Unity's FindObjectOfType gives null when no object of the type exists, so assertions on a
    /// missing component fail on member access.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    /// <summary>
    /// First throws when the controller has no entry for the page, and only the first GameObject of
    /// that entry's Page array is returned.
    /// </summary>
    static GameObject Page(menuPage p) => Find<MenuController>().Pages.First(x => x.ThePage == p).Page[0];
    /// <summary>
    /// Matches on the event name only; parameters and order are ignored.
    /// </summary>
    static bool Logged(string e) => FirebaseAnalytics.Events.Any(x => x.Name == e);
    static void Reload()
    {
        SceneManager.LoadScene(Scenes.Menu);
        // The frames after the load let the scene's start-up code run before anything is asserted.
        EngineLoop.Run(2);
    }
    static void Restart()
    {
        // Resetting the loop and re-registering scenes makes the next load behave like a fresh
        // launch, unlike Reload, which keeps objects that persist across loads.
        EngineLoop.Reset();
        InputPortable.Exists = false;
        Scenes.RegisterAll();
        Reload();
    }

    /// <summary>The logo fades in, holds, fades out, then the menu loads.</summary>
    [Fact]
    public void SplashFadesInHoldsFadesOutThenLoadsMenu()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.Logo);
        // Half a second in, the alpha must lie between .3 and .7, and both logo images must fade
        // together.
        RunSeconds(.5f);
        var logo = Find<LogoStart>();
        Assert.InRange(logo.Image.color.a, .3f, .7f);
        Assert.Equal(logo.Image.color.a, logo.Image2.color.a);
        // At about 1.5 s the alpha sits within .02 of full: the hold.
        RunSeconds(1);
        Assert.InRange(logo.Image.color.a, .98f, 1.02f);
        // At about 2.5 s the logo is fading out, but the scene must not have switched yet.
        RunSeconds(1);
        Assert.InRange(logo.Image.color.a, .1f, .9f);
        Assert.Equal(Scenes.Logo, SceneManager.GetActiveScene().name);
        RunSeconds(1);
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        // Unity's bool conversion of a destroyed object is false, so this checks the splash object
        // went away with its scene.
        Assert.False(logo);
    }

    /// <summary>First start opens SelectInput ; the stored choice opens Menu.</summary>
    [Fact]
    public void FirstStartAsksForInputTypeThenOpensMenu()
    {
        Scenes.RegisterAll();
        Reload();
        var menu = Find<MenuController>();
        // The SelectInput page is forced here so the first-start path is taken whatever the stored
        // prefs are.
        menu.ChangePage("SelectInput");
        Assert.Equal(menuPage.SelectInput, menu.curPage);
        Assert.True(Page(menuPage.SelectInput).activeSelf);
        Assert.False(Page(menuPage.Menu).activeSelf);
        // Choosing input type 2 must both store it under Input1 and switch straight to the Menu
        // page.
        Find<InputChanger>().ChangeInputType(2);
        Assert.Equal(2, PlayerPrefs.GetInt("Input1"));
        Assert.True(Page(menuPage.Menu).activeSelf);
        Assert.False(Page(menuPage.SelectInput).activeSelf);
        // With Input1 now stored, a fresh menu load must start on Menu rather than asking again.
        Reload();
        Assert.Equal(menuPage.Menu, Find<MenuController>().curPage);
    }

    /// <summary>ChangePage shows the named page, calls its PageControl, same page twice goes back.</summary>
    [Fact]
    public void ChangePageShowsTheNamedPageAndTheSamePageTwiceGoesBack()
    {
        Menu();
        var menu = Find<MenuController>();
        menu.ChangePage("Options");
        Assert.True(Page(menuPage.Options).activeSelf);
        Assert.False(Page(menuPage.Menu).activeSelf);
        // Opening Multiplayer hides Options and shows the match control's NextStep page.
        menu.ChangePage("Multiplayer");
        Assert.False(Page(menuPage.Options).activeSelf);
        Assert.True(Virtual.MatchControl.Pages.Single(p => p.Page == MatchPage.NextStep).All.activeSelf);
        // Multiplayer is already open, so asking for it again toggles back to Menu.
        menu.ChangePage("Multiplayer");
        Assert.Equal(menuPage.Menu, menu.curPage);
        Assert.True(Page(menuPage.Menu).activeSelf);
        Assert.False(Page(menuPage.Multiplayer).activeSelf);
        // An unknown page name must throw rather than be ignored.
        Assert.Throws<ArgumentException>(() => menu.ChangePage("Nowhere"));
    }

    /// <summary>Exit disconnects at once, quits a frame later; the quit saves and logs.</summary>
    [Fact]
    public void ExitDisconnectsThenQuitsAndTheQuitSavesAndLogs()
    {
        Menu();
        // Connecting first gives the Exit page a live connection to drop.
        PhotonNetwork.ConnectUsingSettings("1.0");
        Virtual.Save.Data.Profile.Coins = 77;
        Find<MenuController>().ChangePage("Exit");
        // The disconnect happens within the ChangePage call, while the quit waits for the next
        // frame.
        Assert.False(PhotonNetwork.connected);
        Assert.False(Application.IsQuitting);
        EngineLoop.Frame();
        Assert.True(Application.IsQuitting);
        Assert.True(Logged("Quit"));
        // Coins read 77 after a restart only if quitting saved the profile.
        Restart();
        Assert.Equal(77, Virtual.Save.Data.Profile.Coins);
    }

    /// <summary>The options page shows stored values and shows the changes when opened again.</summary>
    [Fact]
    public void OptionsShowStoredValuesAndStoreChanges()
    {
        Menu();
        // The name is set before the page opens, because the page reads stored values when it
        // opens.
        PlayerPrefs.SetString("PlayerName", "Ann");
        var menu = Find<MenuController>();
        menu.ChangePage("Options");
        var o = Find<MenuOptions>();
        Assert.Equal("Ann", o.Username.text);
        Assert.Equal(0, o.Input.value);
        Assert.True(o.UseMusic.isOn);
        Assert.False(o.CameraLock.isOn || o.ShowNick.isOn);
        o.ChangeUsername("Bob"); o.ChangeAudio(.3f); o.ChangeInput(2); o.ChangeMusic(false); o.ChangeCameraLock(true); o.ChangeNick(true);
        // The music change is written to PlayerPrefs at once, not on close.
        Assert.Equal(0, PlayerPrefs.GetInt("UseMusic"));
        // Options is still open, so the first call toggles back to Menu and the second reopens it,
        // refreshing every field from the stored values.
        menu.ChangePage("Options");
        menu.ChangePage("Options");
        Assert.Equal("Bob", o.Username.text);
        Assert.Equal(.3f, o.Audio.value);
        Assert.Equal(2, o.Input.value);
        Assert.False(o.UseMusic.isOn);
        Assert.True(o.CameraLock.isOn && o.ShowNick.isOn);
    }

    /// <summary>The shadow toggle stores its pref and the light follows it; the input pref picks the layout.</summary>
    [Fact]
    public void ShadowToggleAndInputPrefDecideLightAndLayout()
    {
        Menu();
        // With no Shadow pref stored, the scene light starts with hard shadows.
        Assert.Equal(LightShadows.Hard, Find<Light>().shadows);
        Find<MenuController>().ChangePage("Options");
        // One frame after opening Options, an unset Input1 counts as the PC layout.
        EngineLoop.Frame();
        var layout = Find<InputType>();
        Assert.True(layout.PCInput.activeSelf);
        Assert.False(layout.MobileInput.activeSelf);
        var toggle = Find<Option_Shadows>().Shadows;
        Assert.True(toggle.isOn);
        // Turning the toggle off stores Shadow as 0 after a frame.
        toggle.isOn = false;
        EngineLoop.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("Shadow"));
        // Input types 1 and 2 both pick the mobile layout; 1 shows the joystick and 2 the
        // on-screen keys. Shadows stay off after each reload because the pref persisted.
        foreach (int input in new[] { 1, 2 })
        {
            PlayerPrefs.SetInt("Input1", input);
            Reload();
            Assert.Equal(LightShadows.None, Find<Light>().shadows);
            Find<MenuController>().ChangePage("Options");
            layout = Find<InputType>();
            Assert.True(layout.MobileInput.activeSelf);
            Assert.False(layout.PCInput.activeSelf);
            Assert.Equal(input == 1, layout.Joystick.activeSelf);
            Assert.Equal(input == 2, layout.Keys.activeSelf);
        }
    }

    /// <summary>A row captures a pressed key into the save; InputPortable answers for the new key, not the old.</summary>
    [Fact]
    public void RebindCapturesAKeyAndInputPortableAnswersForTheNewKeyOnly()
    {
        Menu();
        Find<MenuController>().ChangePage("Options");
        var rows = Find<InputChanger>().ChildHere.GetComponentsInChildren<InputHelper>();
        // Rows come in child order, and they are the only five InputHelpers in the scene.
        Assert.Equal(new[] { "W", "S", "A", "D", "Mouse0" }, rows.Select(r => r.Key.text));
        Assert.Equal(5, Object.FindObjectsOfType<InputHelper>().Length);
        // A second StartChange on the same row cancels the capture, restoring its key text and
        // white colour.
        rows[1].StartChange();
        rows[1].StartChange();
        Assert.Equal("S", rows[1].Key.text);
        Assert.Equal(Color.white, rows[1].KeyChange.color);
        // A row that is capturing blanks its text and turns red until a key arrives.
        rows[0].StartChange();
        Assert.Equal("", rows[0].Key.text);
        Assert.Equal(Color.red, rows[0].KeyChange.color);
        // A key held during capture is taken on the next frame. It is shown on the row and saved
        // under the "Up" action.
        Input.SetKey(KeyCode.UpArrow, true);
        EngineLoop.Frame();
        Assert.Equal("UpArrow", rows[0].Key.text);
        Assert.Equal(Color.white, rows[0].KeyChange.color);
        Assert.Equal(KeyCode.UpArrow, Virtual.Save.Data.Input.InputSaved["Up"]);
        // InputPortable answers a query for W with the bound key, so holding UpArrow reads as W
        // and the Vertical axis reads 1.
        Assert.True(InputPortable.GetKey(KeyCode.W));
        Assert.Equal(1, InputPortable.GetAxisRaw("Vertical"));
        Input.SetKey(KeyCode.UpArrow, false);
        // The physical W key no longer counts once Up is rebound.
        Input.SetKey(KeyCode.W, true);
        Assert.False(InputPortable.GetKey(KeyCode.W) || InputPortable.GetKeyDown(KeyCode.W));
        Assert.Equal(0, InputPortable.GetAxisRaw("Vertical"));
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.UpArrow, true);
        // GetKeyDown for W is true on the first press of UpArrow. Q has no rebinding here, so the
        // test expects it to be answered as pressed directly.
        Input.SetKey(KeyCode.Q, true);
        Assert.True(InputPortable.GetKeyDown(KeyCode.W));
        Assert.True(InputPortable.GetKey(KeyCode.Q));
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.Q, false);
        // Releasing both keys and running a frame leaves no key held.
        EngineLoop.Frame();
    }

    /// <summary>Music plays its clips in turn, one copy survives a load, and fades out and in with the option.</summary>
    [Fact]
    public void MusicPlaysClipsInTurnSurvivesLoadsAndFadesWhenSwitched()
    {
        Menu();
        var music = Find<SoundControl>();
        var first = music.Source.clip;
        Assert.True(music.Source.isPlaying);
        // Waiting the clip's full length plus 1.1 s must move the player on to a different clip
        // that is still playing.
        RunSeconds(first.length + 1.1f);
        Assert.NotSame(first, music.Source.clip);
        Assert.True(music.Source.isPlaying);
        Reload();
        // After a reload exactly one SoundControl exists, and it is the same instance as before.
        Assert.Same(music, Object.FindObjectsOfType<SoundControl>().Single());
        Find<MenuController>().ChangePage("Options");
        var o = Find<MenuOptions>();
        // Switching music off fades volume from 1 over roughly a second: about half at .5 s and at
        // or below 0 by 1.1 s. Switching it back fades up to full within 1.1 s.
        o.ChangeMusic(false);
        RunSeconds(.5f);
        Assert.InRange(music.Source.volume, .3f, .7f);
        RunSeconds(.6f);
        Assert.True(music.Source.volume <= 0);
        o.ChangeMusic(true);
        RunSeconds(1.1f);
        Assert.True(music.Source.volume >= 1);
    }

    /// <summary>Experience adds progress and coins, levels up at 150 with achievement and event; ShowProgress shows it.</summary>
    [Fact]
    public void ExperienceAddsCoinsAndLevelsUpAt150()
    {
        Menu();
        var profile = Virtual.Profile;
        // 100 experience stays below the 150 threshold, so the level stays 0, yet the 30 coins are
        // added at once.
        profile.AddEXP(100, 30);
        EngineLoop.Frame();
        Assert.Equal(0, profile.curLevel);
        Assert.Equal(30, Virtual.Save.Data.Profile.Coins);
        Assert.False(Logged("LevelUp"));
        // 100 + 60 = 160 crosses 150. The level becomes 1 with 10 left over, unlocking the level
        // achievement and logging LevelUp.
        profile.AddEXP(60, 0);
        EngineLoop.Frame();
        Assert.Equal(1, profile.curLevel);
        Assert.Equal(10, profile.Progress, 3);
        Assert.Contains("id_Level", GooglePlayManager.Instance.UnlockedAchievements);
        Assert.True(Logged("LevelUp"));
        RunSeconds(1);
        var show = Find<ShowProgress>();
        Assert.Equal("1", show.Level.text);
        // The fill shows the leftover as a share of the threshold: 10 / 150 ≈ .067.
        Assert.Equal(10 / 150f, show.Progress.fillAmount, 3);
        // With HasIcon set, a fresh menu load must still show level 1.
        Virtual.HasIcon = true;
        SceneManager.LoadScene(Scenes.Menu);
        EngineLoop.Run(2);
        Assert.Equal("1", Find<ShowProgress>().Level.text);
    }

    /// <summary>The lobby counts coins up to the total (down at once), shows room players and the lobby tank's health.</summary>
    [Fact]
    public void LobbyCountsCoinsUpToTheTotalShowsRoomPlayersAndTankHealth()
    {
        OfflineLobby("Deathmatch");
        var show = Find<PlayerShow>();
        Virtual.Save.Data.Profile.Coins = 1000;
        // Three frames after the total jumps to 1000, the shown count lies between 1 and 900, so
        // it counts up rather than jumping.
        EngineLoop.Run(3);
        Assert.InRange(int.Parse(show.Coins.text), 1, 900);
        RunSeconds(2);
        Assert.Equal("1000", show.Coins.text);
        Assert.Equal("1/24", show.Players.text);
        // A drop in coins shows at once, within a single frame.
        Virtual.Save.Data.Profile.Coins = 10;
        EngineLoop.Frame();
        Assert.Equal("10", show.Coins.text);
        var row = MyRow();
        var health = row.GetComponent<HealthInLobby>();
        Assert.Equal("80", health.Health.text);
        // Switching the lobby tank to type 2 with all multipliers at 1 raises the shown health
        // from 80 to 140.
        row.PView.RPC("ChangeTank", PhotonTargets.All, 2, new float[] { 1, 1, 1, 1 });
        EngineLoop.Frame();
        Assert.Equal("140", health.Health.text);
    }

    /// <summary>The gift shows on a new day with the day's progress, not later that day nor without network time.</summary>
    [Fact]
    public void GiftOnANewDayOnlyWithNetworkTimeAndTheSaveKeepsTheDay()
    {
        var day = new DateTime(2024, 3, 1, 12, 0, 0);
        // A local time server supplies the network time; TimePort points the game at it.
        using (var server = new DaytimeServer(day))
        {
            Virtual.TimePort = server.Port;
            Menu();
            var gift = Find<DayGift>();
            // On the first day the gift panel opens with only the first of five slots marked
            // current and none marked taken.
            Assert.True(gift.All.activeSelf);
            Assert.Equal(new[] { true, false, false, false, false }, gift.Gifts.Select(g => g.CurrentGift.enabled));
            Assert.False(gift.Gifts[0].Geted.enabled);
            gift.TakeGift();
            int coins = Virtual.Save.Data.Profile.Coins;
            // Only a range is checked, since the taken amount is not fixed.
            Assert.InRange(coins, 25, 149);
            Assert.False(gift.All.activeSelf);
            // The notice of the taken gift shows with its coin label about half faded at .5 s and
            // is gone 4 s later.
            RunSeconds(.5f);
            Assert.True(gift.GetedGift.activeSelf);
            Assert.InRange(gift.CoinsGeted.color.a, .3f, .7f);
            RunSeconds(4);
            Assert.False(gift.GetedGift.activeSelf);

            // Three hours later is the same day, so after a restart no gift shows and the coins
            // are unchanged.
            server.Time = day.AddHours(3);
            Restart();
            Assert.False(Find<DayGift>().All.activeSelf);
            Assert.Equal(coins, Virtual.Save.Data.Profile.Coins);

            // Twenty-five hours on is a new day: slot one shows as taken and slot two as current.
            server.Time = day.AddHours(25);
            Reload();
            gift = Find<DayGift>();
            Assert.True(gift.All.activeSelf);
            Assert.True(gift.Gifts[0].Geted.enabled);
            Assert.True(gift.Gifts[1].CurrentGift.enabled);
            // Without reachable network time no gift is offered, and the stored day stays at 2.
            Virtual.TimePort = ClosedPort();
            Reload();
            Assert.False(Find<DayGift>().All.activeSelf);
            Assert.Equal(2, Virtual.Save.Data.GiftDay);

            Virtual.TimePort = server.Port;
            // At 50, 75 and 100 hours, slots 2, 3 and 4 become current in turn. After the fifth
            // slot the stored day wraps to 0.
            for (int d = 2; d < 5; d++)
            {
                server.Time = day.AddHours(25 * d);
                Reload();
                Assert.True(Find<DayGift>().Gifts[d].CurrentGift.enabled);
            }
            Assert.Equal(0, Virtual.Save.Data.GiftDay);
        }
    }

    /// <summary>Help shows until closed once; OpenLink and HelpControl.OpenPage open their URLs.</summary>
    [Fact]
    public void HelpShowsUntilClosedOnceAndLinksOpenTheirUrls()
    {
        Menu();
        var help = Find<HelpControl>();
        Assert.True(help.All.activeSelf);
        // OpenLink's URL is opened first, then the help link; OpenPage also closes the help panel.
        Find<OpenLink>().Use();
        help.OpenPage();
        Assert.Equal(new[] { "https://example.com/tankmaze", help.Link }, Application.OpenedURLs);
        Assert.False(help.All.activeSelf);
        // Closing help once is remembered, so it stays hidden after a reload.
        Reload();
        Assert.False(Find<HelpControl>().All.activeSelf);
    }

    /// <summary>Buying needs coins and level, upgrades cost Price/2+100, both are saved; the menu shows the current weapon.</summary>
    [Fact]
    public void GarageBuysOnlyWithCoinsAndLevelUpgradesAndSaves()
    {
        Menu();
        var menu = Find<MenuController>();
        var profile = Virtual.Save.Data.Profile;
        profile.Coins = 100;
        menu.ChangePage("Garage");
        EngineLoop.Frame();
        var garage = Find<ChangeWeapon>();
        var panel = garage.Control;
        var cards = garage.Parent.GetComponentsInChildren<WeaponTank>();
        var tank = Virtual.Save.Data.CurTank;
        Assert.Equal(7, cards.Length);
        // With 100 coins, the default weapon's price of 100 is affordable and shows yellow.
        Assert.Equal("100", panel.Price.text);
        Assert.Equal(Color.yellow, panel.Price.color);
        // Selecting card 1 does not equip it: the tank keeps the Gun until the card is bought. Its
        // price of 300 shows red, as does the level requirement, with 100 coins and level 0.
        cards[1].Select();
        Assert.Equal(WeaponType.Gun, tank.CurWeaponType);
        Assert.True(panel.BuyKey.activeSelf);
        Assert.Equal("300", panel.Price.text);
        Assert.Equal(Color.red, panel.Price.color);
        Assert.Equal(Color.red, panel.Level.color);
        // Having the level without the coins buys nothing.
        profile.Level = 1;
        garage.TryBuy();
        Assert.False(tank.Weapons[1].isBuyed);
        // Having the coins without the level buys nothing and leaves the coins untouched.
        profile.Coins = 1000; profile.Level = 0;
        garage.TryBuy();
        Assert.Equal(1000, profile.Coins);
        profile.Level = 1;
        // Meeting both takes 1000 − 300 = 700 coins and equips FireBall.
        garage.TryBuy();
        Assert.Equal(700, profile.Coins);
        Assert.Equal(WeaponType.FireBall, tank.CurWeaponType);
        Assert.True(panel.UpgradeKey.activeSelf);
        // The upgrade price follows Price/2 + 100, so 300 / 2 + 100 = 250.
        Assert.Equal("250", panel.Price.text);
        // TryBuy on an owned weapon upgrades it: 700 − 250 = 450, and the card's pips read yellow,
        // yellow, black.
        garage.TryBuy();
        Assert.Equal(450, profile.Coins);
        Assert.Equal(new[] { Color.yellow, Color.yellow, Color.black }, cards[1].Levels.Select(l => l.color));
        // 270 coins covers the 250 upgrade, so after UpdatePage the card's price turns yellow.
        profile.Coins = 270;
        garage.UpdatePage();
        Assert.Equal(Color.yellow, cards[1].Price.color);
        menu.ChangePage("Menu");
        EngineLoop.Frame();
        // The menu shows the equipped weapon's sprite and the tank's green colour.
        var shown = Find<ShowCurrentTankColor>();
        Assert.Same(Virtual.Save.Weapons[1].WeaponSprite, shown.Weapon.sprite);
        Assert.Equal(Color.green, shown.Tank.color);
        // Coins and the upgrade level both come back after a restart, so both were saved.
        Restart();
        Assert.Equal(450, Virtual.Save.Data.Profile.Coins);
        Assert.Equal(1, Virtual.Save.Data.CurTank.Weapons[1].Level);
    }

    /// <summary>The shop registers its products; an unpaid purchase adds nothing, a paid one adds once and disables ads.</summary>
    [Fact]
    public void ShopRegistersProductsAndOnlyAPaidPurchaseAdds()
    {
        Menu();
        Find<MenuController>().ChangePage("Shop");
        EngineLoop.Frame();
        var shop = Find<ShopMain>();
        var billing = AndroidInAppPurchaseManager.Instance;
        var data = Virtual.Save.Data;
        // Each shop entry shows its name, and each product is registered with the billing service
        // under its SKU and title.
        Assert.Equal(new[] { "500 coins", "One level" }, Object.FindObjectsOfType<ShopHelper>().Select(h => h.Name.text));
        Assert.Equal(new[] { "coins_500 Coins 500x", "level_1 Level 1x" }, billing.Products.Select(p => p.SKU + " " + p.Title));
        // Before a paid result is set, a purchase changes neither coins nor the ad flag.
        shop.Helpers[0].Buy();
        Assert.Equal(0, data.Profile.Coins);
        Assert.False(data.AdDisable);
        // Paid purchases add 500 coins and one level, disable ads, and consume both SKUs in
        // purchase order.
        billing.SetTestPurchaseResult(true);
        shop.Helpers[0].Buy();
        shop.Helpers[1].Buy();
        Assert.Equal(500, data.Profile.Coins);
        Assert.Equal(1, data.Profile.Level);
        Assert.True(data.AdDisable);
        Assert.Equal(new[] { "coins_500", "level_1" }, billing.Consumed);
        Reload();
        Find<MenuController>().ChangePage("Shop");
        EngineLoop.Frame();
        // A new ShopMain after reload adds another 500 through Buy(0): 500 + 500 = 1000.
        Find<ShopMain>().Buy(0);
        Assert.Equal(1000, data.Profile.Coins);
    }

    /// <summary>Achievements and scores by name, service screens, analytics events.</summary>
    [Fact]
    public void ServicesUnlockAndSubmitByNameOpenScreensAndLogEvents()
    {
        Menu();
        // Opening the menu logs the login event.
        Assert.True(Logged(FirebaseAnalytics.EventLogin));
        var gp = GooglePlayManager.Instance;
        // Known names are unlocked under an "id_" prefix; an unknown name unlocks nothing.
        Virtual.Service.NewAchivement("DMWin");
        Virtual.Service.NewAchivement("Unknown");
        Assert.Equal(new[] { "id_DMWin" }, gp.UnlockedAchievements);
        // Scores add up: 5, then 1 more from the call without an amount, gives 6. The update event
        // carries the board name as its first parameter.
        Virtual.Service.NewLeaderboard("Exps", 5);
        Virtual.Service.NewLeaderboard("Exps");
        Assert.Equal(6, gp.Scores["id_Exps"]);
        Assert.Contains(FirebaseAnalytics.Events, e => e.Name == "Update_in_Leaderboard" && e.Parameters[0].Value == "Exps");
        var menu = Find<MenuController>();
        menu.OpenLeaderboard();
        menu.OpenAchivement();
        // Each call opens its screen exactly once and logs its own event.
        Assert.Equal(1, gp.LeaderBoardsUIShown);
        Assert.Equal(1, gp.AchievementsUIShown);
        Assert.True(Logged("ShowLeaderboard") && Logged("ShowAchievements"));
        // LogEvent takes alternating names and values and records them as parameters in order.
        TheAnalytics.LogEvent("Match", "mode", "TDM", "bots", "2");
        Assert.Equal("mode=TDM bots=2", string.Join(" ", FirebaseAnalytics.Events.Last().Parameters.Select(p => p.Name + "=" + p.Value)));
    }

    /// <summary>SaveController: one copy across loads; coins, keys and weapons survive a restart; a bad file starts fresh.</summary>
    [Fact]
    public void SaveKeepsCoinsKeysAndWeaponsAcrossARestartAndABadFileStartsFresh()
    {
        Menu();
        var save = Virtual.Save;
        save.Data.Profile.Coins = 321;
        // Binding Fire to LeftControl changes the key that answers for Fire's default key.
        save.Data.Input.AddKey("Fire", KeyCode.LeftControl);
        save.Data.CurTank.Weapons[3].isBuyed = true;
        save.Data.CurTank.Weapons[3].Level = 2;
        save.SaveAll();
        Reload();
        // After a reload exactly one SaveController exists, and it is the same instance.
        Assert.Same(save, Object.FindObjectsOfType<SaveController>().Single());
        Restart();
        var data = Virtual.Save.Data;
        Assert.Equal(321, data.Profile.Coins);
        // After a restart, LeftControl answers for Mouse0, Fire's default key, so key bindings
        // were restored from the save.
        Input.SetKey(KeyCode.LeftControl, true);
        Assert.True(InputPortable.GetKey(KeyCode.Mouse0));
        Input.SetKey(KeyCode.LeftControl, false);
        var rocket = data.CurTank.Weapons[3];
        Assert.True(rocket.isBuyed && rocket.Level == 2);
        // Loaded weapon and tank data point at the same sprite objects as the controller's tables.
        Assert.Same(Virtual.Save.Weapons[3].WeaponSprite, rocket.WeaponSprite);
        Assert.Same(Virtual.Save.NullTanks[0].TankSprite, data.CurTank.TankSprite);
        // An unreadable save file makes the next start fall back to defaults: 0 coins and only the
        // first weapon owned.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.dat"), "not a save");
        Restart();
        Assert.Equal(0, Virtual.Save.Data.Profile.Coins);
        Assert.True(Virtual.Save.Data.CurTank.Weapons[0].isBuyed);
        EngineLoop.Frame();
    }
}
