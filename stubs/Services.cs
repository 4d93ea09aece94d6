// Stand-ins for the service plugins (not the real ones): Unity's Social API, the Play Games sign-in
// (a local player is signed in at once; what is reported is printed, nothing is sent) and the AdMob
// banner (no ad is fetched or drawn; load, show and hide are printed).
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
  public static class Social
  {
    public static ISocialPlatform Active { get; set; }
    public static LocalUser localUser => Active.localUser;
    public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
      Active.ReportProgress(achievementID, progress, callback);
  }
}

namespace UnityEngine.SocialPlatforms
{
  public interface ISocialPlatform
  {
    LocalUser localUser { get; }
    void ReportScore(long score, string board, Action<bool> callback);
    void ReportProgress(string achievementID, double progress, Action<bool> callback);
  }
}

namespace UnityEngine.SocialPlatforms.Impl
{
  /// <summary>A player on this device: signing in always succeeds.</summary>
  public class LocalUser
  {
    public void Authenticate(Action<bool> callback) => callback(true);
  }
}

namespace GooglePlayGames
{
  public class PlayGamesPlatform : ISocialPlatform
  {
    public static bool DebugLogEnabled;
    public static PlayGamesPlatform Instance { get; private set; }
    public LocalUser localUser { get; } = new LocalUser();

    /// <summary>
    /// The configuration is ignored here; the plugin builds its client from it.
    /// </summary>
    public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

    public static PlayGamesPlatform Activate()
    {
      Instance ??= new PlayGamesPlatform();
      Social.Active = Instance;
      return Instance;
    }

    public void ReportScore(long score, string board, Action<bool> callback)
    {
      Log("score " + score + " to " + board);
      callback(true);
    }

    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
      Log("progress " + progress + " on " + achievementID);
      callback(true);
    }

    public void ShowAchievementsUI() => Log("achievements screen");
    public void ShowLeaderboardUI(string board) => Log("leaderboard screen " + board);

    static void Log(string line)
    {
      if (DebugLogEnabled)
        Console.WriteLine("[Play Games] " + line);
    }
  }
}

namespace GooglePlayGames.BasicApi
{
  public class PlayGamesClientConfiguration
  {
    public class Builder
    {
      public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
    }
  }

  public interface OnStateLoadedListener { }

  public interface AppStateClient
  {
    void LoadState(int slot, OnStateLoadedListener listener);
    void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
  }
}

namespace GooglePlayGames.OurUtils
{
  public static class Misc
  {
    public static T CheckNotNull<T>(T value) => value ?? throw new ArgumentNullException(nameof(value));
  }
}

namespace GoogleMobileAds.Api
{
  public class AdSize
  {
    public static readonly AdSize Banner = new AdSize();
  }

  public enum AdPosition { Bottom }

  public class AdRequest
  {
    public class Builder
    {
      public AdRequest Build() => new AdRequest();
    }
  }

  public class BannerView
  {
    /// <summary>
    /// The ad unit id, size and position are ignored here; the plugin makes its banner from them.
    /// </summary>
    public BannerView(string adUnitId, AdSize size, AdPosition position) { }
    public void LoadAd(AdRequest request) => Console.WriteLine("[AdMob] banner loaded (no ad)");
    public void Show() => Console.WriteLine("[AdMob] banner shown");
    public void Hide() => Console.WriteLine("[AdMob] banner hidden");
  }
}
