using System.IO;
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
        PlayerPrefs.DeleteAll();
        InputPortable.Exists = false;
        AIController.Paths.Clear();
        Virtual.WeaponOnServer = new WeaponBan[0];
    }

    /// <summary>A scene object with one component, awake once the build returns.</summary>
    protected static T Make<T>(System.Action<T> wire = null) where T : Component
    {
        T c = null;
        EngineLoop.Build(() => { c = new GameObject(typeof(T).Name).AddComponent<T>(); wire?.Invoke(c); });
        return c;
    }
}
