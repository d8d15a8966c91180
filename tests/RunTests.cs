/*
 * Plays whole runs of the Level scene and the Loading scene through the Play helpers, checking
 * crashes and recovery, score and stats carried across restarts, and when interstitial ads are
 * shown on the way back to the menu. Play.Start resets the crash flags, the ad counter and network
 * reachability before each scene, so counts such as InterstitialAd.Shown cover only the latest
 * start. Tests passing firstFrame false alter the ad controller before its first frame runs.
 */
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

/// <summary>Crashes, score and stats, the way back to the menu through an ad, the ad scene.</summary>
public class RunTests
{
    /// <summary>
    /// Every walker tagged "Cars" plus the engine's own walker, re-queried on each access.
    /// </summary>
    static SplineWalkerDistance[] Walkers => GameObject.FindGameObjectsWithTag("Cars").Select(c => c.GetComponent<SplineWalkerDistance>()).Append(Train.SplineCurvy).ToArray();

    [Fact]
    public void CrashOnATightCurveAtTopSpeedAndBackOnTheTrack()
    {
        Level();
        var sounds = Train.GetComponent<CrashHandler>().CrashSoundSource;
        Do("slider 40");
        Until(() => TrainController.Crashed, 15);
        Assert.True(Train.SplineCurvy.Distance > 400);
        Assert.Equal(1, TrainController.Crashes);
        // Seven tagged cars plus the engine make the eight walkers.
        Assert.Equal(8, Walkers.Length);
        // On a crash every walker is switched off and given a Rigidbody and BoxCollider.
        Assert.All(Walkers, w => Assert.False(w.enabled));
        Assert.All(Walkers, w => Assert.True(w.GetComponent<Rigidbody>()));
        Assert.All(Walkers, w => Assert.True(w.GetComponent<BoxCollider>()));
        Assert.Contains("labels=Crashed! Too Fast!", Do("wait 1.1"));
        Assert.Equal(new[] { "Crash", "Crash2", "Crash" }, sounds.oneShots.Select(c => c.name));
        // The crash clears within five seconds and the counter stays at 1.
        Until(() => !TrainController.Crashed, 5);
        Assert.Equal(1, TrainController.Crashes);
        Do("wait 1");
        // A second later each walker is enabled again without its Rigidbody and the train moves
        // on.
        Assert.All(Walkers, w => Assert.True(w.enabled, w.name));
        Assert.All(Walkers, w => Assert.False(w.GetComponent<Rigidbody>(), w.name));
        Assert.True(Train.SplineCurvy.Speed > 0);
    }

    [Fact]
    public void NoCrashBelowTopSpeedOrWhenCrashesAreOff()
    {
        Level();
        // At 36, below top speed, the train passes 500 without crashing; with crashes off even 40
        // does.
        Do("slider 36", "wait 15");
        Assert.True(Train.SplineCurvy.Distance > 500);
        Level("CrashesEnabled=False");
        Do("slider 40", "wait 15");
        Assert.True(Train.SplineCurvy.Distance > 500);
        Assert.Equal(0, TrainController.Crashes);
        Assert.False(TrainController.Crashed);
    }

    [Fact]
    public void ScoreAndStatsAreSavedOnLeavingAndReadAtTheNextStart()
    {
        // Both temporary files are reused by the second start so its saved values can be read
        // back.
        var prefs = Path.GetTempFileName();
        var log = Path.GetTempFileName();
        File.WriteAllText(prefs, "Night=True\nRain=True\n");
        Game.Start("Level", prefs, log);
        PlayerLoop.Frame();
        // Night and Rain seeded True in the file read back False once the level has started.
        Assert.Equal("False False", PlayerPrefs.GetString("Night") + " " + PlayerPrefs.GetString("Rain"));
        Do("slider 30", "wait 25");
        Assert.InRange(TrainController.Score, 1.1f, 1.4f);
        Assert.Equal(TrainController.Score, TrainController.DistanceTraveled);
        Do("key Escape");
        Game.Start("Level", prefs, log);
        PlayerLoop.Frame();
        // Escape saved a score between 1.1 and 1.4; the next start reads back 1.
        Assert.Equal(1, TrainController.Score);
        Assert.Equal(1, TrainController.DistanceTraveled);
        Assert.Contains("Analytics StartLevel Scene=Level", File.ReadAllText(log));

        Level("StartStopped=True");
        // StartStopped leaves every walker at speed 0.
        Assert.All(Walkers, w => Assert.Equal(0, w.Speed));
        Assert.Contains("speed=0 slider=0", Do("wait 1"));
    }

    [Fact]
    public void LeavingShowsTheAdThenLoadsTheMenuAndTheAdControllerSurvives()
    {
        Level();
        var ads = Game.Find<AdControllerScene>();
        Assert.Equal("scene=MainMenu", Do("key Escape"));
        Assert.Equal(1, InterstitialAd.Shown);
        Assert.Equal("MainMenu", PlayerPrefs.GetString("LevelRequested"));
        Assert.False(ads.LoadingImage.activeSelf);
        Do("load Level", "wait 0.1");
        // After loading Level again the same ad controller instance is found, exists once and is
        // the one the train uses.
        Assert.Same(ads, Game.Find<AdControllerScene>());
        Assert.Single(Object.FindObjectsOfType(typeof(AdControllerScene)));
        Assert.Same(ads, Train.AdController);
        Assert.Equal("scene=MainMenu", Do("key Escape"));
        // The second Escape shows no further ad; the count stays at 1.
        Assert.Equal(1, InterstitialAd.Shown);
    }

    [Fact]
    public void LeavingSkipsTheAdOfflineOrWhenPurchased()
    {
        Level("PurchasedNoAds=True");
        Assert.Equal("scene=MainMenu", Do("key Escape"));
        Application.internetReachability = NetworkReachability.NotReachable;
        // Game.Start is called directly, so the NotReachable setting is not reset.
        Game.Start("Level");
        PlayerLoop.Frame();
        Assert.Equal("scene=MainMenu", Do("key Escape"));
        Assert.Equal(0, InterstitialAd.Shown);
    }

    [Fact]
    public void AdSceneShowsTheAdThenLoadsTheRequestedLevel()
    {
        Start("Loading", true, "LevelRequested=Level");
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal(1, InterstitialAd.Shown);
        Start("Loading", true);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Start("Loading", true, "LevelRequested=Level", "PurchasedNoAds=True");
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal(0, InterstitialAd.Shown);
    }

    [Fact]
    public void AdSceneFailedLoadFailSafeAndEscape()
    {
        Start("Loading", false, "LevelRequested=Level");
        // With AdmobID emptied the scene moves to Level within 0.1 seconds and no ad counts.
        Game.Find<AdController>().AdmobID = "";
        Assert.StartsWith("scene=Level", Do("wait 0.1"));
        Assert.Equal(0, InterstitialAd.Shown);
        Start("Loading", false, "LevelRequested=Level");
        Game.Find<AdController>().ShownAd = true;
        // With ShownAd set, Loading still holds at 19.5 seconds and has moved to Level a second
        // later.
        Assert.Equal("scene=Loading", Do("wait 19.5"));
        Assert.StartsWith("scene=Level", Do("wait 1"));
        Start("Loading", false, "LevelRequested=Level");
        Game.Find<AdController>().ShownAd = true;
        Assert.Equal("scene=MainMenu", Do("key Escape"));
    }
}
