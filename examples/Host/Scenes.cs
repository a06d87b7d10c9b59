// The host's scenes and prefabs, as the game's scenes would hold them: GameObjects carrying the
// first commit's components with their references wired, blank placeholders for art and UI.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Make;

public static class Scenes
{
    /// <summary>
    /// These names are used both to register the builders and to load the scenes.
    /// </summary>
    public const string Logo = "Logo", Menu = "Menu", Game = "Game";
    // Save.Weapons order: every weapon but NoWeapon, Gun first. The tables are per WeaponType.
    static readonly WeaponType[] Kinds = { WeaponType.Gun, WeaponType.FireBall, WeaponType.RocketControl, WeaponType.Rocket, WeaponType.Mine, WeaponType.Bomb, WeaponType.MegaLaser };
    /// <summary>
    /// Damage, Reload and Clips have eight entries and are indexed by (int)WeaponType. Tank reads
    /// Reload and Clips for every WeaponType value. Price has seven entries and is read only for
    /// the weapons in Kinds.
    /// </summary>
    static readonly float[] Damage = { 25, 40, 50, 50, 60, 70, 20, 0 };
    static readonly float[] Reload = { 1, 1.5f, 3, 3, 2, 2, .2f, 1 };
    static readonly int[] Clips = { 0, 3, 1, 2, 2, 1, 15, 0 };
    static readonly int[] Price = { 0, 300, 500, 500, 400, 600, 900 };

    /// <summary>
    /// Prefabs fills these fields and the Build methods read them, so RegisterAll must run before
    /// any scene is loaded.
    /// </summary>
    static GameObject explosion, cell, playerLobby, botLobby, playerOnServer;
    static GameObject[] shots;
    static PowerupsContainer[] powerups;

    /// <summary>Registers the prefabs (by name, for PhotonNetwork.Instantiate) and the scenes.</summary>
    public static void RegisterAll()
    {
        // The prefabs are made before the scenes are registered because the scene builders use
        // them.
        Prefabs();
        SceneManager.Register(Logo, BuildLogo);
        SceneManager.Register(Menu, BuildMenu);
        SceneManager.Register(Game, BuildGame);
    }

    static void Prefabs()
    {
        explosion = Resources.NewPrefab("Explosion");
        explosion.AddComponent<PhotonView>();

        // A maze cell: floor on the maze layer, a spawn point, four walls on the wall layer.
        cell = Resources.NewPrefab("Cell");
        // The floor box is 1.5 square and 0.1 thick, centred 0.05 below the root, so its top is at
        // y = 0.
        cell.layer = MazeLayer;
        cell.AddComponent<Cell>();
        Box(cell, new Vector3(0, -.05f, 0), new Vector3(1.5f, .1f, 1.5f));
        Go("SpawnPoint", cell.transform).tag = "Maze";
        foreach (var side in new[] { Vector3.left, Vector3.right, Vector3.forward, Vector3.back })
        {
            // Each wall stands 0.75 from the centre, half of the 1.5 cell, so it sits on the
            // cell's edge. Raised 0.75, a 1.5-tall wall spans y = 0 to 1.5.
            var wall = Go("Wall", cell.transform, true, side * .75f + Vector3.up * .75f);
            wall.layer = WallLayer;
            // Left and right walls are thin in x, and front and back walls are thin in z. Each is
            // 1.6 long, so it reaches 0.05 past each corner of the 1.5 cell.
            Box(wall, Vector3.zero, side.x != 0 ? new Vector3(.1f, 1.5f, 1.6f) : new Vector3(1.6f, 1.5f, .1f));
        }

        // There is one shot prefab per entry of Kinds, in the same order.
        shots = Array.ConvertAll(Kinds, Shot);
        // Gun gets no pickup, so there are six powerups.
        powerups = Array.ConvertAll(Array.FindAll(Kinds, k => k != WeaponType.Gun), Pickup);

        var player = LobbyRow<PlayerInLobby>("PlayerLobby");
        var health = player.gameObject.AddComponent<HealthInLobby>();
        health.player = player; health.Health = Txt(player.transform, "Health");
        playerLobby = player.gameObject;
        var bot = LobbyRow<BotLobby>("BotLobby");
        // The bot row refers to itself, and its white colour is four ones.
        bot.Bot = bot;
        bot.white = new float[] { 1, 1, 1, 1 };
        bot.Element = bot.gameObject.AddComponent<LayoutElement>();
        botLobby = bot.gameObject;

        playerOnServer = Resources.NewPrefab("PlayerOnServer");
        var ps = playerOnServer.AddComponent<PlayerOnServer>();
        ps.PView = View(ps);
        // Each spawned player gets two prefabs: one for people and one for the AI.
        ps.Tanks = new SpawnTank { SpawnObject = Tank("Tank", false), SpawnObjectAI = Tank("TankAI", true) };
    }

    static GameObject Shot(WeaponType w)
    {
        var g = Resources.NewPrefab("Shot" + w);
        var view = View(g.transform);
        BulletType b;
        // Rockets fly on a Rigidbody. The bomb reaches 1.2 and the mine 1. The mine's visible
        // model is also the object it switches off.
        if (w == WeaponType.Rocket) { var r = g.AddComponent<RocketAI>(); r.rg = g.AddComponent<Rigidbody>(); b = r; }
        else if (w == WeaponType.RocketControl) { var r = g.AddComponent<RocketRadioAI>(); r.rg = g.AddComponent<Rigidbody>(); b = r; }
        else if (w == WeaponType.Bomb) { var r = g.AddComponent<BombScript>(); r.Radius = 1.2f; b = r; }
        else if (w == WeaponType.Mine)
        {
            var mine = g.AddComponent<MineScript>();
            mine.Renderer = Mesh(g.transform, "Mine"); mine.DisableObject = mine.Renderer.gameObject; mine.Radius = 1;
            b = mine;
        }
        else // gun, fireball: bouncing shots; the mega laser's flash neither flies nor collides
        {
            var shot = g.AddComponent<Bullet>();
            shot.rg = g.AddComponent<Rigidbody>();
            // The laser's flash stays still and is gone after 0.3 s. The fireball is given speed
            // 4.
            if (w == WeaponType.MegaLaser) { shot.Speed = 0; shot.LifeTime = .3f; }
            if (w == WeaponType.FireBall) shot.Speed = 4;
            b = shot;
        }
        // Only gun, fireball and bomb shots get a ReCollision sharing the shot's PhotonView.
        if (w == WeaponType.Gun || w == WeaponType.FireBall || w == WeaponType.Bomb)
        {
            var re = g.AddComponent<ReCollision>();
            re.Bullet = b; re.PView = view;
        }
        if (w != WeaponType.MegaLaser && w != WeaponType.Bomb) // rockets and mines touch as triggers
            Ball(g, w == WeaponType.Mine ? .3f : .05f, w != WeaponType.Gun && w != WeaponType.FireBall);
        // Every shot hits against the wall layer, and the explosion prefab is its only effect.
        b.tr = g.transform; b.PView = view; b.Layers = WallMask;
        b.Explosions = new[] { explosion };
        b.Damage = Damage[(int)w];
        return g;
    }

    static PowerupsContainer Pickup(WeaponType w)
    {
        var g = Resources.NewPrefab("Powerup" + w);
        var p = g.AddComponent<Powerups>();
        p.Weapon = w; p.PView = View(p); p.go = g;
        // The pickup has a trigger sphere of radius 0.35, centred 0.3 up. The container carries
        // the weapon's name, its object and its type.
        Ball(g, .35f, true, .3f);
        return new PowerupsContainer { Name = w.ToString(), gameObject = g, Type = w };
    }

    static T LobbyRow<T>(string name) where T : PlayerInLobby
    {
        var g = Resources.NewPrefab(name);
        var p = g.AddComponent<T>();
        p.PView = View(p); p.tr = g.transform;
        // All widgets sit under a child named "Row", and that child is also the row's `go` and
        // All.
        var row = Go("Row", g.transform).transform;
        p.go = p.All = row.gameObject; p.TankImage = Img(row, "Tank"); p.TankHeadImage = Img(row, "TankHead");
        p.WeaponImage = Img(row, "Weapon"); p.AvatarImage = Img(row, "Avatar"); p.PlayerName = Field(row, "Name");
        p.KickKey = Go("Kick", row); p.NotReady = Go("NotReady", row); p.IsReady = Go("Ready", row);
        p.JoinKey = Go("ReadyKey", row);
        return p;
    }

    /// <summary>A tank: root tagged Player with body collider, turret and muzzle in front of it.</summary>
    static GameObject Tank(string name, bool ai)
    {
        var g = Resources.NewPrefab(name);
        var t = g.transform;
        g.tag = "Player";
        var tc = g.AddComponent<TankController>();
        var view = tc.PView = View(tc);
        tc.TankRig = g.AddComponent<Rigidbody>();
        // The body box is centred 0.65 up and is 1.2 tall, so it spans y = 0.05 to 1.25 above the
        // root.
        Box(g, new Vector3(0, .65f, 0), new Vector3(.5f, 1.2f, .6f)); // taller than its turned bounds: overlaps push sideways
        var gun = tc.AllGuns = g.AddComponent<Gun_All>();
        var me = tc.Player = g.AddComponent<ThePlayer>();
        me.tr = t; me.Tank = tc;
        tc.FlagController = g.AddComponent<FlagOnPlayer>(); tc.Shield = g.AddComponent<ShieldAnimator>();
        // Shield is the only addon, and CurAddon starts empty.
        tc.Addons = new[] { new AddonBase { Name = "Shield", AddonScript = tc.Shield } };
        tc.CurAddon = "";
        var sync = g.AddComponent<LerpSync>();
        sync.PView = view; sync.tr = t;

        tc.Tank = tc.ExplosionPoint = t; tc.All = tc.gameObj = g;
        tc.Explosion = new[] { explosion };
        tc.SpeedModifer = 1.5f; tc.Multiplay = 180; tc.RedTeam = Color.red; tc.BlueTeam = Color.blue;
        tc.TankToColor = Mesh(t, "Body"); tc.Weapon = Go("Turret", t, true, new Vector3(0, .3f, 0)).transform;
        tc.Weapon.localRotation = Quaternion.Euler(90, 0, 0); // the turret's rest pose: TankController turns it about x = 90
        tc.TankHead = Mesh(tc.Weapon, "Head");
        tc.WeaponToColor = new[] { Mesh(tc.Weapon, "Barrel") };
        // The turret is turned 90° about x, so its local y points along the tank's forward. The
        // muzzle therefore sits 0.65 ahead, and its −90° turn lines its axes back up with the
        // tank.
        var muzzle = Go("Muzzle", tc.Weapon, true, new Vector3(0, .65f, 0));
        muzzle.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        // The smoke and fire objects start inactive.
        tc.DamageSmoke = Go("Smoke", t, false); tc.DamageFire = Go("Fire", t, false);
        gun.isAI = ai;
        // There is one Weapon for each WeaponType value, with its tables read at (int)k. NoWeapon
        // gets no bullet, and only the MegaLaser needs a press.
        gun.Weapons = Array.ConvertAll((WeaponType[])Enum.GetValues(typeof(WeaponType)), k => new Weapon
        {
            Name = k.ToString(), Type = k, SendHere = muzzle, Bullet = k == WeaponType.NoWeapon ? null : shots[(int)k],
            Clips = Clips[(int)k], AddTimer = Reload[(int)k], NeedPress = k == WeaponType.MegaLaser
        });

        var nick = Add<PlayerNick>("Nick", t);
        nick.Text = nick.gameObject.AddComponent<TextMesh>(); nick.Tank = tc; nick.Transform = nick.transform;
        nick.TankTransform = t; nick.go = nick.gameObject;
        // AI tanks take an AIController that looks at the maze layer. They return before the
        // health HUD is added, so only player tanks carry it.
        if (ai)
        {
            var brain = tc.MyAi = g.AddComponent<AIController>();
            brain.MyTank = tc; brain.MyGun = gun; brain.RayPosition = muzzle.transform; brain.tr = t; brain.PView = view;
            brain.MyPlayer = me; brain.LayerMaze = MazeMask;
            return g;
        }
        var hud = Add<ShowHealth>("Health", t);
        var h = hud.transform;
        hud.Tank = tc; hud.ShieldInfo = tc.Shield; hud.Health = Slide(h, "HealthBar"); hud.HealthText = Txt(h, "HealthPercent");
        hud.HealthValue = Txt(h, "HealthValue"); hud.ShieldAll = Go("Shield", h);
        hud.Shield = Slide(hud.ShieldAll.transform, "ShieldBar"); hud.ShieldText = Txt(hud.ShieldAll.transform, "ShieldPercent");
        hud.ShieldValue = Txt(hud.ShieldAll.transform, "ShieldValue");
        hud.gameObject.AddComponent<DisableOn>().PView = view; // the health bar shows for its owner only
        return g;
    }

    static void BuildLogo()
    {
        var ui = Go("Canvas").transform;
        var logo = Add<LogoStart>("Logo", ui);
        // The logo image starts fully transparent. After a WaitTimer of 1 the logo's NextScene is
        // the menu.
        logo.Image = Img(ui, "Image"); logo.Image.color = new Color(1, 1, 1, 0);
        logo.Image2 = Txt(ui, "Title", "Tank Maze");
        logo.MaxColor = Color.white; logo.MinColor = Color.clear; logo.WaitTimer = 1; logo.NextScene = Menu;
    }

    static void BuildMenu()
    {
        // A null parent puts these service objects at the scene root.
        var save = Add<SaveController>("Save", null);
        // There is one save weapon per Kinds entry, each with a maximum level of 3.
        save.Weapons = Array.ConvertAll(Kinds, k => new SaveWeapon { Type = k, WeaponSprite = Art(k + ""), NotUsedSprite = Art(k + "Off"), MaxLevel = 3 });
        // The three tanks have health 80, 100 and 140. Each builds its weapons from save.Weapons
        // through Copy, so save.Weapons must be set first.
        save.NullTanks = new[] { NullTank("Scout", 80, Color.green, save), NullTank("Hunter", 100, Color.blue, save), NullTank("Heavy", 140, Color.gray, save) };
        var services = Go("Services");
        services.AddComponent<InputPortable>();
        var service = services.AddComponent<ServiceControl>();
        service.Keys = Keys("Start", "MPGame", "Level", "Death", "DMWin", "TDMWin", "FLAGWin");
        service.LeaderboardKey = Keys("Deaths", "Exps", "Fires");
        services.AddComponent<TheAnalytics>();
        Add<ProfileProgress>("Profile", null);
        var music = Add<SoundControl>("Music", null);
        music.Source = music.gameObject.AddComponent<AudioSource>();
        music.Clips = new[] { Clip("Theme 1"), Clip("Theme 2") };
        var light = Add<Light>("Light", null);
        light.gameObject.AddComponent<ShadowSet>().myLight = light;
        Add<EventSystem>("EventSystem", null);

        var ui = Go("Canvas").transform;
        var menu = ui.gameObject.AddComponent<MenuController>();
        var pages = new List<MenuPage>();
        // Each call makes an inactive page under the Canvas, named after the page, and records it
        // in `pages` in call order.
        Func<menuPage, Transform> page = p =>
        {
            var g = Go(p.ToString(), ui, false);
            pages.Add(new MenuPage { Page = new[] { g }, ThePage = p });
            return g.transform;
        };

        var gift = menu.Gift = ui.gameObject.AddComponent<DayGift>();
        gift.All = Go("Gift", ui, false);
        var a = gift.All.transform;
        gift.Gifts = new DayGiftClass[5];
        for (int i = 0; i < 5; i++)
        {
            // There are five days, each with its slot, a taken mark and a today mark. The today
            // marks start disabled.
            gift.Gifts[i] = new DayGiftClass { IMG = Img(a, "Day" + (i + 1)), Geted = Img(a, "Taken" + (i + 1)), CurrentGift = Img(a, "Today" + (i + 1)) };
            gift.Gifts[i].CurrentGift.enabled = false;
        }
        gift.GiftImage = Img(a, "Present"); gift.GetedGift = Go("GiftTaken", ui, false);
        gift.GetGiftAlpha = new[] { Img(gift.GetedGift.transform, "Coin") };
        gift.CoinsGeted = Txt(gift.GetedGift.transform, "Coins");
        var help = menu.Help = Add<HelpControl>("Help", ui);
        help.All = Go("Panel", help.transform, false);
        help.Link = "https://example.com/tankmaze/help";

        var home = page(menuPage.Menu);
        var progress = Add<ShowProgress>("Progress", home);
        progress.Progress = Img(home, "Fill"); progress.Level = Txt(home, "Level"); progress.PlayerIcon = Img(home, "Avatar");
        var current = Add<ShowCurrentTankColor>("CurrentTank", home);
        current.Tank = Img(home, "Tank"); current.Head = Img(home, "Head"); current.Weapon = Img(home, "Weapon");
        Add<OpenLink>("Site", home).LINK = "https://example.com/tankmaze";

        page(menuPage.SelectInput);
        // The InputChanger sits on the Canvas itself, not under the SelectInput page.
        var keys = ui.gameObject.AddComponent<InputChanger>(); // ChangeInputType is the SelectInput page's button
        keys.Menu = menu;

        var o = page(menuPage.Options);
        var mo = Add<MenuOptions>("Options", o);
        mo.Username = Field(o, "Username"); mo.Audio = Slide(o, "Volume", 1); mo.Input = Add<Dropdown>("Input", o);
        mo.UseMusic = Tog(o, "Music"); mo.CameraLock = Tog(o, "CameraLock"); mo.ShowNick = Tog(o, "Nicknames");
        Add<Option_Shadows>("Shadows", o).Shadows = Tog(o, "ShadowsToggle");
        var layout = Add<InputType>("InputLayout", o);
        layout.PCInput = Go("PC", layout.transform); layout.MobileInput = Go("Mobile", layout.transform);
        layout.Joystick = Go("Joystick", layout.MobileInput.transform); layout.Keys = Go("Buttons", layout.MobileInput.transform);
        // The key list uses one RectTransform both as its parent for rows and as its rect, with a
        // layout minimum height of 40.
        keys.ChildHere = keys.rect = Rect(o, "KeyList"); keys.Element = keys.rect.gameObject.AddComponent<LayoutElement>();
        keys.Element.minHeight = 40; keys.Scroll = Add<Scrollbar>("Scroll", o);
        var words = Go("Words", o).transform;
        // Each binding starts with its default key in use.
        keys.Keys = new[] { Key(words, "Up", "Forward", KeyCode.W), Key(words, "Down", "Back", KeyCode.S), Key(words, "Left", "Turn left", KeyCode.A),
            Key(words, "Right", "Turn right", KeyCode.D), Key(words, "Fire", "Fire", KeyCode.Mouse0) };
        // Row templates sit under a hidden holder: the clones are active, the template never shows.
        var row = keys.Helper = Add<InputHelper>("KeyRow", Go("Templates", o, false).transform);
        // The key row's translator is the first binding's word, Forward.
        row.All = row.gameObject; row.Changer = keys; row.myTranslator = keys.Keys[0].Name; row.Name = Txt(row.transform, "Name");
        row.Key = Txt(row.transform, "Key"); row.KeyShow = Go("KeyShow", row.transform);
        row.KeyChange = Img(row.transform, "Background");

        var garage = page(menuPage.Garage);
        var weapons = Add<ChangeWeapon>("Weapons", garage);
        weapons.Parent = Go("List", garage).transform;
        // Each card's price and damage come from the tables. Its needed level is the weapon's
        // WeaponType value.
        weapons.Weapons = Array.ConvertAll(Kinds, k => new WeaponInGarage { Type = k, Price = Price[(int)k], sprite = Art(k + "Card"),
            GunNAME = Word(garage, k.ToString()), NeedLevel = (int)k, Damage = (int)Damage[(int)k] });
        var card = Add<WeaponTank>("Card", garage, false);
        var c = card.transform;
        card.Normal = Color.white; card.Selected = Color.green; card.Name = Txt(c, "Name"); card.Price = Txt(c, "Price");
        card.Image = Img(c, "Frame"); card.Weapon = Img(c, "Weapon");
        // Three level images match the save weapons' MaxLevel of 3.
        card.Levels = new[] { Img(c, "Level1"), Img(c, "Level2"), Img(c, "Level3") };
        weapons.Card = card.gameObject;
        var sel = weapons.Control = Add<SelectedControl>("Selected", garage);
        var s = sel.transform;
        sel.All = Go("Panel", s); sel.BuyKey = Go("Buy", s); sel.UpgradeKey = Go("Upgrade", s); sel.Name = Txt(s, "Name");
        sel.Coins = Txt(s, "Coins"); sel.Price = Txt(s, "Price"); sel.Level = Txt(s, "Level"); sel.Health = Txt(s, "Health");
        sel.Damage = Txt(s, "Damage"); sel.Info = Txt(s, "Info");

        var shopPage = page(menuPage.Shop);
        var shop = Add<ShopMain>("Shop", shopPage);
        shop.Parent = shop.RectTR = Rect(shopPage, "Items");
        shop.Items = new[] {
            new ShopItem { Name = "500 coins", Key = new ItemKey { Keys = new[] { "coins_500" } }, Icon = Art("Coins"), Coins = 500 },
            new ShopItem { Name = "One level", Key = new ItemKey { Keys = new[] { "level_1" } }, Icon = Art("Level"), Level = 1 } };
        // As with the key rows, the shop item template sits under a hidden Templates holder.
        var item = shop.Helper = Add<ShopHelper>("Item", Go("Templates", shopPage, false).transform);
        item.Shop = shop; item.Name = Txt(item.transform, "Name"); item.Icon = Img(item.transform, "Icon");
        shop.All = item.gameObject;

        // The Multiplayer page is the last one added, so pages[Count − 1] is its entry, and its
        // Script is the matchmaking component.
        var mm = page(menuPage.Multiplayer).gameObject.AddComponent<MatchMaking>();
        pages[pages.Count - 1].Script = mm;
        Multiplayer(mm, menu);
        // The pages array is set only after every page call has added its entry.
        menu.Pages = pages.ToArray();
    }

    static void Multiplayer(MatchMaking mm, MenuController menu)
    {
        var mp = mm.transform;
        // MatchLevel is the Game scene's name, which Program waits for after the countdown.
        mm.PView = View(mm); mm.Menu = menu; mm.MatchLevel = Game; mm.InfoPanel = Go("Connecting", mp, false);
        mm.CountDown = Go("CountDown", mp, false); mm.CoundDownNaw = Txt(mm.CountDown.transform, "Seconds");
        var matchPages = new List<MatchPages>();
        Func<MatchPage, Transform> page = p =>
        {
            var g = Go(p.ToString(), mp, false);
            matchPages.Add(new MatchPages { Page = p, All = g });
            return g.transform;
        };
        page(MatchPage.NextStep);

        var list = page(MatchPage.ServerList);
        mm.ServerParrent = Go("Servers", list).transform; mm.NoServers = Go("NoServers", list);
        var server = Add<JoinHelper>("Server", list);
        server.Matcher = mm; server.Obj = server.gameObject; server.Name = Txt(server.transform, "Name");
        server.Players = Txt(server.transform, "Players"); server.GameMode = Txt(server.transform, "Mode");
        server.UsePassword = Img(server.transform, "Lock");
        mm.SpawnReadyServer = server.gameObject; mm.PasswordHelper = Go("EnterPassword", list, false);
        mm.EnterPasswordField = Field(mm.PasswordHelper.transform, "Password");
        mm.WrongPassword = Go("Wrong", mm.PasswordHelper.transform, false);

        var create = page(MatchPage.GameMode);
        mm.ServerName = Field(create, "ServerName", "Tank Maze"); mm.MaxPlayers = Field(create, "MaxPlayers");
        mm.UsePassword = Tog(create, "UsePassword");
        var usePassword = Add<MPO_UsePassword>("PasswordPanel", create);
        usePassword.toggle = mm.UsePassword; usePassword.all = Go("Panel", usePassword.transform);
        mm.PasswordField = Field(usePassword.all.transform, "Password");
        // The words are in the order Deathmatch, team deathmatch, capture the flag.
        mm.GameMode = new[] { Word(create, "Deathmatch"), Word(create, "Team deathmatch"), Word(create, "Capture the flag") };

        var lobby = page(MatchPage.Lobby);
        mm.PlayerChildHere = Go("Players", lobby).transform; mm.PlayerLobbyPrefab = playerLobby;
        var bots = mm.AddBot = Add<AddBot>("AddBot", lobby);
        bots.PView = View(bots); bots.ReadyObject = botLobby; bots.ChildHere = mm.PlayerChildHere;
        // Width has a minimum of 7 and height a minimum of 5. Both have a maximum of 15 and a
        // per-player minimum of 1.
        MapSize(lobby, true, 7);
        MapSize(lobby, false, 5);
        var round = Add<RoundTime>("RoundTime", lobby);
        round.PView = View(round);
        round.MinTime = round.StandartTime = 1; // 30 s rounds
        // At 30 s per step, a MaxTime of 10 allows rounds of up to 300 s.
        round.MaxTime = 10; round.TimeSlider = Slide(round.transform, "Slider"); round.TimeRound = Txt(round.transform, "Time");
        var ban = Add<WeaponBanController>("WeaponBan", lobby);
        ban.PView = View(ban);
        var options = Add<OptionServer>("ServerOptions", lobby);
        var panel = (options.all = Go("Panel", options.transform)).transform;
        ban.ChildHere = Go("Weapons", panel).transform;
        // The ban row template sits in the options panel next to the Weapons list it feeds.
        var banRow = ban.Helper = Add<WeaponBanHelper>("Weapon", panel);
        banRow.go = banRow.gameObject; banRow.Controller = ban; banRow.Icon = Img(banRow.transform, "Icon");
        banRow.Icon2 = Img(banRow.transform, "Frame");
        banRow.BanIt = Img(banRow.transform, "Cross"); banRow.Active = Color.white; banRow.Disactive = Color.gray;
        var show = Add<PlayerShow>("PlayerShow", lobby);
        show.Players = Txt(show.transform, "Players"); show.Coins = Txt(show.transform, "Coins");
        mm.Pages = matchPages.ToArray();
    }

    static void MapSize(Transform p, bool x, int min)
    {
        var size = Add<MapSize>(x ? "MapWidth" : "MapHeight", p);
        // X picks width or height. The object's name tells the two apart.
        size.PView = View(size); size.X = x; size.Minimal = min; size.Maximal = 15; size.MinimalPerPlayer = 1;
        size.Slider = Slide(size.transform, "Slider"); size.ScaleShow = Txt(size.transform, "Value");
    }

    static void Chat(Transform p)
    {
        var chat = Add<ChatControl>("Chat", p);
        var t = chat.transform;
        chat.PView = View(chat); chat.All = Go("Panel", t); chat.Field = Field(t, "Field"); chat.ChatKey = Go("ChatKey", t);
        chat.Parent = Go("Messages", t).transform; chat.Connected = Word(t, "connected");
        chat.Disconnected = Word(t, "disconnected");
        // The message template starts inactive under the chat.
        var msg = chat.ReadyHelper = Add<MessageHelper>("Message", t, false);
        msg.All = msg.gameObject; msg.tr = msg.transform; msg.Chat = chat; msg.text = Txt(msg.transform, "Text");
    }

    static void BuildGame()
    {
        Add<EventSystem>("EventSystem", null);
        Add<InfoAll>("InfoAll", null);
        var players = Add<AllPlayerInfo>("AllPlayers", null);
        players.PView = View(players);
        Add<AIThreading>("AIThreading", null);

        var rig = Add<CameraPosition>("CameraRig", null);
        // The camera is turned 90° about x, so it looks straight down on the maze.
        rig.tr = rig.transform; rig.cam = Add<Camera>("Camera", rig.tr);
        rig.cam.transform.localRotation = Quaternion.Euler(90, 0, 0);
        rig.cam.gameObject.AddComponent<CamShake>().tr = rig.cam.transform;
        rig.VirtualCam = Add<Camera>("VirtualCamera", null); rig.VirtualCamTransform = rig.VirtualCam.transform;
        rig.VirtualCamTransform.rotation = Quaternion.Euler(90, 0, 0);
        // The default point and the centre both start at (4.5, 0, 3).
        rig.DefaultPoint = Go("DefaultPoint", null, true, new Vector3(4.5f, 0, 3)).transform;
        rig.CenterPosition = Go("Center", null, true, new Vector3(4.5f, 0, 3)).transform;
        rig.FonObject = Go("Background", null).transform; rig.ZoomScroll = Slide(rig.tr, "Zoom", .5f);

        // The flags stand under the capture-the-flag mode object, so they are there in that mode only.
        var flags = Add<FlagsControl>("Flags", null);
        // Each mode is an inactive root object. The flags are built under the capture-the-flag
        // object.
        var dm = Mode<Deathmatch>(GameMode.Deathmatch);
        var tdm = Mode<TeamDeathmatch>(GameMode.TDM);
        tdm.All.GetComponent<TeamDeathmatch>().FlagMain = flags;
        var ctf = Mode<CaptureFlag>(GameMode.CaptureTheFlag);
        var red = Flag(ctf.All.transform, PlayerTeam.Red);
        var blue = Flag(ctf.All.transform, PlayerTeam.Blue);
        var blueBase = blue.gameObject.AddComponent<PositionByMaze>(); // moves it to the far corner of the maze
        blueBase.tr = blue.transform; blueBase.FlagControl = flags;
        rig.BlueFlag = new[] { blueBase };
        // The flags list holds red first, then blue.
        flags.Flags = new[] { new TheFlag { tr = red.transform, Flag = red, FlagTeam = PlayerTeam.Red },
            new TheFlag { tr = blue.transform, Flag = blue, FlagTeam = PlayerTeam.Blue } };

        var grid = Add<Grid>("Grid", null);
        // Buffer 1.5 matches the cell prefab's 1.5 width. Program's Route divides positions by it
        // to find matrix indices.
        grid.PView = View(grid); grid.CellPrefab = cell.transform; grid.Buffer = 1.5f; grid.SpawnPowerupTime = 5;
        grid.AllPowerups = powerups; grid.Layers = WallMask; grid.CameraPosition = rig;

        var main = Add<MainController>("MainController", null);
        main.PView = View(main); main.Labirint = grid; main.ThePlayer = playerOnServer;
        // The modes are listed in the order Deathmatch, team deathmatch, capture the flag.
        main.Gamemodes = new[] { dm, tdm, ctf };

        var hud = Go("Canvas").transform;
        Add<TimeShow>("Clock", hud).Time = Txt(hud, "ClockText");
        Add<ShowTime>("Respawn", hud).Time = Txt(hud, "RespawnText");
        var win = Add<WinShow>("Winner", hud);
        var w = win.transform;
        win.PView = View(win);
        // Only capture-the-flag and Deathmatch get HUD entries.
        win.Modes = new[] { HudMode(w, GameMode.CaptureTheFlag), HudMode(w, GameMode.Deathmatch) };
        win.RedWin = Txt(w, "RedScore"); win.BlueWin = Txt(w, "BlueScore"); win.RedTeam = Art("RedTeam");
        win.BlueTeam = Art("BlueTeam"); win.DMWin = Word(w, "Winner"); win.RED = Word(w, "Red team");
        win.BLUE = Word(w, "Blue team"); win.AllAnimators = Go("Animators", w, false);
        // The winner and loser animators sit under an inactive holder. Program reads their
        // triggers to give the verdict.
        win.DeathmatchWinnerAnimator = Add<Animator>("Won", win.AllAnimators.transform);
        win.DeathmatchLoserAnimator = Add<Animator>("Lost", win.AllAnimators.transform);
        (win.Winner = Add<AudioSource>("WinSound", w)).clip = Clip("Win");
        (win.Loser = Add<AudioSource>("LoseSound", w)).clip = Clip("Lose");

        var kills = Add<KillControl>("Kills", hud);
        kills.PView = View(kills); kills.Enemy = Color.red; kills.Friendly = Color.green;
        var k = Go("Kill", kills.transform).transform;
        // Ready is the kill template, and Feed is where kill rows go. Program reads the Feed's
        // texts in pairs.
        kills.Ready = new ReadyDeath { All = k.gameObject, Tank = Img(k, "Tank"), TankHead = Img(k, "TankHead"), Weapon = Img(k, "Weapon"),
            Killer = Txt(k, "Killer"), Death = Txt(k, "Dead"), ChildHere = Go("Feed", kills.transform).transform };

        var scores = Add<DeathmatchControl>("Scores", hud);
        scores.Panel = Go("Panel", scores.transform); scores.ChildHere = Go("Rows", scores.Panel.transform).transform;
        // The row template sits inside the panel, next to Rows.
        var line = scores.ReadyHelper = Add<DMHelper>("Row", scores.Panel.transform);
        line.Helper = line.gameObject; line.PlayerName = Txt(line.transform, "Name"); line.Score = Txt(line.transform, "Score");
        line.Tank = Img(line.transform, "Tank"); line.TankHead = Img(line.transform, "TankHead");
        line.Weapon = Img(line.transform, "Weapon");

        Chat(hud);
        var pause = Add<PauseMenu>("Pause", hud);
        pause.All = Go("Panel", pause.transform); pause.Game = Go("Controls", hud);
    }

    static GameModeObj Mode<T>(GameMode mode) where T : GameModeType
    {
        var m = Add<T>("Mode " + mode, null, false);
        m.PView = View(m); m.GameMode = mode;
        // The mode component stays on the returned All object. Program reads it back through
        // Virtual.GameMode.
        return new GameModeObj { All = m.gameObject, Mode = mode };
    }

    static GameModeObj HudMode(Transform p, GameMode mode)
    {
        var all = Go(mode + " HUD", p).transform;
        // The Winner object starts hidden. Each HUD mode is named after its GameMode.
        return new GameModeObj { All = all.gameObject, Winner = Go("Winner", all, false), Win = Txt(all, "Text"), WinnerIMG = Img(all, "Image"), Mode = mode };
    }

    static FlagControl Flag(Transform p, PlayerTeam team)
    {
        var flag = Add<FlagControl>(team + "Flag", p);
        flag.transform.position = new Vector3(0, .09f, 0); // the red base is the first cell
        flag.Team = team; flag.Model = Mesh(flag.transform, "Model").gameObject;
        // The flag has a trigger sphere of radius 0.4, centred 0.3 up, like the powerups.
        Ball(flag.gameObject, .4f, true, .3f);
        return flag;
    }

    static TankSave NullTank(string name, int health, Color color, SaveController save)
    {
        return new TankSave { Name = name, Health = health, TankSprite = Art(name), TankHeadSprite = Art(name + "Head"), TankColor = color,
            WeaponColor = Color.white, Weapons = Array.ConvertAll(save.Weapons, w => w.Copy()) };
    }

    static AchivementKey[] Keys(params string[] names)
    {
        // Each name becomes one key, so "Start" becomes Name "Start" with Keys { "id_Start" }.
        return Array.ConvertAll(names, n => new AchivementKey { Name = n, Keys = new[] { "id_" + n } });
    }

    static KeyLister Key(Transform words, string id, string text, KeyCode key)
    {
        // Each binding's local id, shown word, default key and key in use all come from the
        // arguments.
        return new KeyLister { NameLocal = id, Name = Word(words, text), DefaultKey = key, UseKey = key };
    }
}
