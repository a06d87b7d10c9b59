/*
 * Global registry: components store themselves here (SaveController sets Save in its Awake), and
 * each field stays null until its owner has run. It also holds match settings and a blocking query
 * of a public daytime server.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Static hub: each part registers itself here so the others can reach it.
/// </summary>
public static class Virtual
{
    public static SaveController Save;
    public static Grid Generator;
    public static GameModeType GameMode;
    public static AllPlayerInfo AllPlayers;
    public static InfoAll Info;
    public static MatchMaking MatchControl;
    public static ServiceControl Service;
    public static WinShow Winner;
    public static ChatControl Chat;
    public static PlayerOnServer MyPlayer;
    public static ProfileProgress Profile;
    public static KillControl KillShow;
    public static ShowTime TimeShow;
    public static FlagsControl FlagsMain;
    public static CameraPosition CameraPosition;
    public static CamShake Shake;
    public static AddBot AddBot;
    public static TankController Tank;
    public static Transform TankTransform;
    public static WeaponBan[] WeaponOnServer = new WeaponBan[0];
    public static string[] AITanks;
    public static bool[] AIHas;
    public static int SpawnAI;
    public static Vector2 MazeScale;
    public static float RoundTime;
    public static bool UseMusic;
    public static bool HasIcon;
    public static Sprite PlayerIcon;
    /// <summary>
    /// The Photon master client acts as the server; onServer only means being in a room.
    /// </summary>
    public static bool isServer { get { return PhotonNetwork.isMasterClient; } }
    public static bool onServer { get { return PhotonNetwork.room != null; } }
    /// <summary>
    /// Daytime server (RFC 867) that answers in the NIST format.
    /// </summary>
    public static string TimeServer = "time.nist.gov";
    public static int TimePort = 13;
    /// <summary>
    /// UTC time from the daytime server, e.g. "60000 23-02-25 12:34:56 00 0 0 123.4 UTC(NIST) *";
    /// DateTime.MinValue on any failure (no answer within 2 s, bad text).
    /// </summary>
    public static DateTime GetNistTime()
    {
        try
        {
            using (TcpClient client = new TcpClient())
            {
                // Waiting on ConnectAsync caps the connect at 2 s, but the calling thread stays
                // blocked for that long.
                if (!client.ConnectAsync(TimeServer, TimePort).Wait(2000))
                    return DateTime.MinValue;
                // ReadToEnd reads until the server closes the connection; this timeout makes a
                // silent server throw, which returns MinValue.
                client.ReceiveTimeout = 2000;
                // A null separator array splits on any whitespace, and RemoveEmptyEntries drops
                // the gaps left by runs of spaces.
                string[] fields = new StreamReader(client.GetStream()).ReadToEnd().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 3 || Array.IndexOf(fields, "UTC(NIST)") < 0)
                    return DateTime.MinValue;
                // Fields 1 and 2 hold the yy-MM-dd date and the HH:mm:ss time; these two styles
                // yield a DateTime of Kind Utc with no local shift.
                return DateTime.ParseExact(fields[1] + " " + fields[2], "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }
        }
        catch
        {
            return DateTime.MinValue;
        }
    }
}
