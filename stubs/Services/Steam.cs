// Stand-in for Steamworks.NET's SteamManager. A plain stand-in, no real service: Steam is never up.
public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized => false;
}
