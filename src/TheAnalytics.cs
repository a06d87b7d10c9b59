/*
 * Static wrappers over Firebase Analytics. The first instance becomes the singleton and logs a
 * login event, duplicate instances destroy themselves, and quitting logs "Quit".
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Analytics;
using System.Linq;
public class TheAnalytics : MonoBehaviour
{
    public static TheAnalytics instance;
    private void Awake()
    {
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
            SendLogin();
        }
    }
    public static void SendLogin()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }
    public static void LogEvent(string Key)
    {
        FirebaseAnalytics.LogEvent(Key);
    }
    /// <summary>
    /// Data must be name and value pairs of even length. For example, ("map","desert","mode","ctf")
    /// becomes two parameters.
    /// </summary>
    public static void LogEvent(string Key, params string[] Data)
    {

         List<Parameter> param = new List<Parameter>();
         for (int i = 0; i < Data.Length; i+=2)
         {
             param.Add(new Parameter(Data[i],Data[i+1]));
         }
         FirebaseAnalytics.LogEvent(Key, param.ToArray());
    }
    public static void LogEvent(string Key, Dictionary<string, object> Data)
    {

         List<Parameter> param = new List<Parameter>();
         string[] keys = Data.Keys.ToArray();
         for (int i = 0; i < keys.Length; i++)
         {
             // Each value is turned into a string by concatenation, so a null value becomes an
             // empty string.
             param.Add(new Parameter(keys[i],string.Empty + Data[keys[i]]));
         }
         FirebaseAnalytics.LogEvent(Key, param.ToArray());
    }
    private void OnApplicationQuit()
    {
        FirebaseAnalytics.LogEvent("Quit");
    }
}
