using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds a scene through the example and feeds it the example's input lines.</summary>
public static class Play
{
    public static TrainController Train => GameObject.FindGameObjectWithTag("Player").GetComponent<TrainController>();
    public static GUIController Gui => Game.Find<GUIController>();
    public static TrainController Opposite => Object.FindObjectsOfType(typeof(TrainController)).Cast<TrainController>().SingleOrDefault(t => t.IsOppositeTrain);
    public static SoundManager Sound => Train.MySoundManager[Train.SelectedEngine];

    /// <summary>A fresh scene with fresh prefs and script statics; its first frame is run unless told not to.</summary>
    public static void Start(string scene, bool firstFrame, params string[] prefs)
    {
        TrainController.Crashed = TrainController.GotPassengerScore = false;
        InterstitialAd.Shown = 0;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.Start(scene, null, null, prefs);
        if (firstFrame) PlayerLoop.Frame();
    }

    public static void Level(params string[] prefs) => Start("Level", true, prefs);

    /// <summary>Runs the lines; no script may throw.</summary>
    public static string Do(params string[] lines)
    {
        string status = null;
        foreach (var line in lines) status = Game.Do(line);
        Assert.Empty(PlayerLoop.exceptions);
        return status;
    }

    public static string Repeat(string line, int times) => Do(Enumerable.Repeat(line, times).ToArray());

    /// <summary>Runs frames until the condition holds, for at most the given seconds.</summary>
    public static void Until(System.Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) PlayerLoop.Frame();
        Assert.True(condition());
    }
}
