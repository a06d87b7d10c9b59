using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A clean engine, network and save folder for each test.</summary>
public abstract class Fresh
{
    protected Fresh()
    {
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.ClearServerRooms();
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "tankmaze-test-" + Path.GetRandomFileName());
        InputPortable.Exists = false;
        AIController.Paths.Clear();
        Virtual.WeaponOnServer = new WeaponBan[0];
        Virtual.HasIcon = false;
        Virtual.TimeServer = "127.0.0.1";
        Virtual.TimePort = ClosedPort();
    }

    /// <summary>Runs the frames of that many seconds.</summary>
    protected static void RunSeconds(float seconds) => EngineLoop.Run((int)System.Math.Ceiling(seconds / EngineLoop.DeltaTime - 1e-4));

    /// <summary>A loopback port nothing listens on: no network time.</summary>
    protected static int ClosedPort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A scene object with one component, awake once the build returns.</summary>
    protected static T Make<T>(System.Action<T> wire = null) where T : Component
    {
        T c = null;
        EngineLoop.Build(() => { c = new GameObject(typeof(T).Name).AddComponent<T>(); wire?.Invoke(c); });
        return c;
    }

    /// <summary>The host's scenes and prefabs, with the menu loaded and the input type chosen.</summary>
    protected static void Menu()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.Menu);
        EngineLoop.Run(2);
        Object.FindObjectOfType<InputChanger>().ChangeInputType(0);
        EngineLoop.Frame();
    }

    /// <summary>From the menu: an offline room of the given mode, in its lobby.</summary>
    protected static MatchMaking OfflineLobby(string mode)
    {
        Menu();
        Object.FindObjectOfType<MenuController>().ChangePage("Multiplayer");
        EngineLoop.Frame();
        MatchMaking match = Virtual.MatchControl;
        match.OpenGameMode(true);
        match.SetTheGameMode(mode);
        EngineLoop.Run(2);
        return match;
    }

    /// <summary>The lobby row of the local player.</summary>
    protected static PlayerInLobby MyRow()
    {
        return Object.FindObjectsOfType<PlayerInLobby>().First(p => !(p is BotLobby));
    }

    /// <summary>An offline match with bots, run until every tank is in the maze.</summary>
    protected static void Match(string mode, int bots)
    {
        MatchMaking match = OfflineLobby(mode);
        for (int i = 0; i < bots; i++)
            match.AddBot.DoAddBot();
        EngineLoop.Frame();
        MyRow().ChangeState();
        for (int f = 0; f < 1000 && Object.FindObjectsOfType<TankController>().Length < bots + 1; f++)
            EngineLoop.Frame();
        Assert.Equal(bots + 1, Object.FindObjectsOfType<TankController>().Length);
    }
}
