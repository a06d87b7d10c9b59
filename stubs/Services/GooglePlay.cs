// Stand-in for Stan's Assets' Google Play game services (sign-in, leaderboards, achievements).
// A plain stand-in, no real service: sign-in only marks the player connected; scores and unlocked
// achievements are kept in memory; UI requests are counted.
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;

public enum GPBoardTimeSpan { TODAY, WEEK, ALL_TIME }
public enum GPCollectionType { PUBLIC, FRIENDS }

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
    public bool IsConnected { get; private set; }

    public void Connect()
    {
        if (IsConnected) return;
        IsConnected = true;
        ActionPlayerConnected?.Invoke();
    }
}

public class GPScore { public long LongScore; }

public class GPLeaderBoard
{
    public string Id;
    public long Score;
    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection) => new GPScore { LongScore = Score };
}

public class GooglePlayerTemplate
{
    // No signed-in avatar in the stand-in.
    public bool hasIconImage => false;
    public Texture2D icon => null;
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
    public readonly List<string> UnlockedAchievements = new List<string>();
    public int LeaderBoardsUIShown, AchievementsUIShown;
    public GooglePlayerTemplate player { get; } = new GooglePlayerTemplate();

    public void LoadLeaderBoards() { }
    public void LoadAchievements() { }
    public void SubmitScoreById(string id, long score, string tag) => Scores[id] = score;

    public GPLeaderBoard GetLeaderBoard(string id) =>
        new GPLeaderBoard { Id = id, Score = Scores.TryGetValue(id, out long s) ? s : 0 };

    public void UnlockAchievementById(string id)
    {
        if (!UnlockedAchievements.Contains(id)) UnlockedAchievements.Add(id);
    }

    public void ShowLeaderBoardsUI() => LeaderBoardsUIShown++;
    public void ShowAchievementsUI() => AchievementsUIShown++;
}
