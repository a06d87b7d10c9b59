/*
 * Acts as the single Google Play games service object, registered in Virtual.Service. On
 * connection it loads leaderboards and achievements. Callers pass readable names, which are mapped
 * to Play Games IDs through AchivementKey entries. Each action is logged to analytics before it
 * goes to Google Play.
 */
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using System;
using Firebase.Analytics;

/// <summary>
/// Pairs a readable name with its service IDs, and GetKey uses the first ID. An empty Keys array
/// makes GetKey throw.
/// </summary>
[Serializable]
public class AchivementKey
{
    public string Name;
    public string[] Keys;
    public string GetKey
    {
        get
        {
            return Keys[0];
        }
    }
}

public class ServiceControl : MonoBehaviour
{
    public AchivementKey[] Keys;
    public AchivementKey[] LeaderboardKey;

    private void Awake()
    {
        // The first instance wins, and later copies destroy their GameObject and return before
        // subscribing, so Connected is hooked only once.
        if(Virtual.Service != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Virtual.Service = this;
        }
        GooglePlayConnection.ActionPlayerConnected += Connected;
    }
    private void Connected()
    {
        GooglePlayManager.Instance.LoadLeaderBoards();
        GooglePlayManager.Instance.LoadAchievements();
    }
    public void NewLeaderboard(string board, int amount = 1)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Key", board);
        TheAnalytics.LogEvent("Update_in_Leaderboard", parameters);
        // If no name matches, key stays empty. The loop does not break, so the last matching entry
        // wins.
        string key = string.Empty;
        foreach(AchivementKey achivement in LeaderboardKey)
        {
            if(achivement.Name == board)
            {
                key = achivement.GetKey;
            }
        }
        try
        {
            // Submits a running total: the amount is added to the player's current all-time public
            // score, so a score of 40 with amount 1 submits 41. The empty catch discards any
            // exception from the lookup or the submission.
            GooglePlayManager.Instance.SubmitScoreById(key, amount + GooglePlayManager.Instance.GetLeaderBoard(key).GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.PUBLIC).LongScore, string.Empty);
        }catch
        {
            
        }
    }
    public void OpenLeaderboard()
    { 
        TheAnalytics.LogEvent("ShowLeaderboard");
        // Connect is requested only when disconnected, and the UI call is made either way.
        if(!GooglePlayConnection.Instance.IsConnected)
        {
            GooglePlayConnection.Instance.Connect();
        }
        GooglePlayManager.Instance.ShowLeaderBoardsUI();
    }
    public void OpenAchivement()
    {
        TheAnalytics.LogEvent("ShowAchievements");
        if(!GooglePlayConnection.Instance.IsConnected)
        {
            GooglePlayConnection.Instance.Connect();
        }
        GooglePlayManager.Instance.ShowAchievementsUI();
    }
    private void ActivateAchivement(string Key)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Key", Key);
        TheAnalytics.LogEvent("Update_in_Achievement", parameters);
        GooglePlayManager.Instance.UnlockAchievementById(Key);
    }
    public void NewAchivement(string id)
    {
        // The first matching name unlocks its achievement. An unknown id does nothing.
        foreach(AchivementKey key in Keys)
        {
            if(key.Name == id)
            {
                ActivateAchivement(key.GetKey);
                break;
            }
        }
    }
}
