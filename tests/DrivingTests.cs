/*
 * Drives a fresh Level scene through the Play helpers and checks how speed input reaches the train
 * and what follows from it. Each test feeds input lines through Do and asserts on the status
 * string it returns or on components read through Train, Gui and Sound. Sound is looked up from
 * the selected engine on every access, so after W presses it names another engine's SoundManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Slider, speed steps, brakes, space bar, horn and bell, engine sound.</summary>
public class DrivingTests
{
    /// <summary>
    /// Colour of the slider's child Image named "Fill"; First throws, failing the test, if there is
    /// none.
    /// </summary>
    static Color SliderColor => Gui.SpeedSlider.GetComponentsInChildren<Image>().First(i => i.name == "Fill").color;

    [Fact]
    public void SliderDrivesTheTrainAndItsCars()
    {
        Level();
        Do("wait 5", "slider 30", "wait 5");
        // The engine's spline walker, the tender and every cart must all carry the slider's value.
        Assert.Equal(30, Train.SplineCurvy.Speed);
        Assert.Equal(30, Train.TenderController.Speed);
        Assert.All(Train.Carts, c => Assert.Equal(30, c.Speed));
        // Forward, zero and reverse speeds each give the fill its own colour.
        Assert.Equal((Color)new Color32(7, 179, 149, 255), SliderColor);
        Do("slider 1", "wait 5");
        // Setting 1 leaves the slider at 0, the same snapping the dead-zone test shows.
        Assert.Equal(0, Gui.SpeedSlider.value);
        Assert.Equal(0, Train.SplineCurvy.Speed);
        Assert.Equal((Color)new Color32(145, 161, 184, 255), SliderColor);
        Do("slider -20", "wait 8");
        Assert.Equal(-20, Train.SplineCurvy.Speed);
        Assert.Equal((Color)new Color32(236, 104, 115, 255), SliderColor);
    }

    [Fact]
    public void SliderDeadZoneAndTopSpeed()
    {
        Level();
        // Each pair is value set and value kept: magnitudes up to 2 snap to 0, 2.5 stays, and ±60
        // is clamped to ±40, the top speed every engine reports.
        foreach (var (set, kept) in new[] { (2f, 0f), (-2f, 0f), (2.5f, 2.5f), (-1.5f, 0f), (60f, 40f), (-60f, -40f) })
        {
            Do("slider " + set);
            Assert.Equal(kept, Gui.SpeedSlider.value);
        }
        Assert.All(Train.TrainInformation.TrainInformation, e => Assert.Equal(40, e.CurvyTopSpeed));

        // With RealSpeed the slider tops out at 30, yet a D press still lifts the speed to 32.
        Level("RealSpeed=True");
        Do("slider 40", "wait 6");
        Assert.Equal(30, Gui.SpeedSlider.maxValue);
        Assert.Equal(30, Train.SplineCurvy.Speed);
        Do("key D");
        Assert.Equal(32, Train.SplineCurvy.Speed);
    }

    [Fact]
    public void KeysAndControllerStepTheSpeed()
    {
        Level();
        // One level, read after each step: D gives 14, A 10, Fire6 12 and Fire5 10, slider and
        // speed moving together.
        Assert.Contains("speed=14 slider=14", Do("key D"));
        Assert.Contains("speed=10 slider=10", Do("key A"));
        Assert.Contains("speed=12 slider=12", Do("hold Fire6 0.1"));
        Assert.Contains("speed=10 slider=10", Do("hold Fire5 0.1"));
    }

    [Fact]
    public void BrakesStopWithSparksAndRestoreTheSpeed()
    {
        Level();
        Do("slider 30", "wait 4");
        // Fire9 sets the slider to 0 at once, shows sparks and plays the Breaks one-shot.
        var status = Do("hold Fire9 0.1");
        Assert.Contains("slider=0 ", status);
        Assert.Contains("sparks=on", status);
        Assert.Contains("oneshots=Breaks", status);
        Do("wait 1", "ui GUIController.Breaks");
        Assert.Contains("speed=0 slider=0", Do("wait 5"));
        Assert.Contains("sparks=off", Do("wait 0.1"));
        // This Breaks call brings back the slider's 30 from before braking.
        Assert.Contains("slider=30", Do("ui GUIController.Breaks"));
        Assert.Contains("speed=30 slider=30", Do("wait 5"));
    }

    [Fact]
    public void SpaceBarStopsAndStartsTheTrain()
    {
        Level();
        Do("slider 30", "wait 4");
        // The first press drops only the slider, leaving the speed to run down; a press after the
        // stop puts back 30.
        Assert.Contains("speed=30 slider=0", Do("key space"));
        Assert.Contains("speed=0 slider=0", Do("wait 1", "key space", "wait 5"));
        Assert.Contains("speed=0 slider=30", Do("key space"));
        Assert.Contains("speed=30 slider=30", Do("wait 5"));

        // Without the slider the train stops and starts itself.
        Gui.enabled = false;
        Assert.Contains("speed=0 ", Do("ui TrainController.StopTrain", "wait 4"));
        Assert.Contains("speed=30 ", Do("ui TrainController.StartTrain", "wait 5"));
    }

    [Fact]
    public void HornAndBellPlayOnTheSelectedEngine()
    {
        Level();
        // LeftControl and Fire3 give the horn, B and Fire4 the bell, in call order on one source.
        Do("key LeftControl", "key B", "hold Fire3 0.1", "hold Fire4 0.1");
        Assert.Equal(new[] { "Horn", "Bell", "Horn", "Bell" }, Sound.HornSoundSource.oneShots.Select(c => c.name));
        // Sound now resolves to another engine, whose source holds only the bell from B.
        Do("key W", "key B");
        Assert.Equal("Bell", Sound.HornSoundSource.oneShots.Single().name);
    }

    [Fact]
    public void EngineSoundSteamAndWheelsFollowTheSpeed()
    {
        Level();
        var wheels = Train.TrainAnimations[0].GetComponent<Animation>();
        Do("slider 0", "wait 4");
        // At rest: Idle clip, no trundle, no wheel animation, steam at 10; at 20: Fast clip,
        // trundle at 0.7, wheels at 4, steam at 55.
        Assert.Equal("Idle", Sound.GetComponent<AudioSource>().clip.name);
        Assert.False(Sound.TrainTrundleSound.isPlaying);
        Assert.False(wheels.isPlaying);
        Assert.Equal(10, Sound.Steam.emissionRate, 3);
        Do("slider 20", "wait 3");
        Assert.Equal("Fast", Sound.GetComponent<AudioSource>().clip.name);
        Assert.True(Sound.TrainTrundleSound.isPlaying);
        Assert.Equal(0.7f, Sound.TrainTrundleSound.volume);
        Assert.Equal(4, wheels.states[0].speed);
        Assert.True(wheels.isPlaying);
        Assert.Equal(55, Sound.Steam.emissionRate, 3);
        // Reversing rotates the steam and flips the wheel speed's sign.
        Do("slider -20", "wait 8");
        Assert.True(Sound.SteamRotated);
        Assert.Equal(-4, wheels.states[0].speed);
    }

    [Fact]
    public void SoundBandsAndPitchMode()
    {
        Level();
        var source = Sound.GetComponent<AudioSource>();
        // Called directly with top speed 40; 8 and 8.4 lie either side of the Slow to Medium
        // change, and -20 still gives Fast.
        foreach (var (speed, clip) in new[] { (0f, "Idle"), (8f, "Slow"), (8.4f, "Medium"), (16.8f, "Fast"), (-20f, "Fast"), (25.2f, "VeryFast"), (33.6f, "SuperFast") })
        {
            Sound.PlayEngineSound(speed, 40);
            Assert.Equal(clip, source.clip.name);
        }
        // Eleven W presses select an engine using the Pitch clip, pitched to 1.15 at 20 and back
        // to 1 at rest.
        Repeat("key W", 11);
        Do("slider 20", "wait 3");
        Assert.Equal("Pitch", Sound.GetComponent<AudioSource>().clip.name);
        Assert.Equal(1.15f, Sound.GetComponent<AudioSource>().pitch, 3);
        Do("slider 0", "wait 4");
        Assert.Equal("Idle", Sound.GetComponent<AudioSource>().clip.name);
        Assert.Equal(1, Sound.GetComponent<AudioSource>().pitch);
    }

    [Fact]
    public void BottomSteamOnlySlowOnSteamEngines()
    {
        Level();
        Assert.False(Train.BottomSteam.gameObject.activeSelf);
        // Bottom steam shows at 6 in either direction but not at -8, and stays off at rest after
        // two W presses.
        Do("slider 6", "wait 2");
        Assert.True(Train.BottomSteam.gameObject.activeSelf);
        Do("slider -6", "wait 5");
        Assert.True(Train.BottomSteam.gameObject.activeSelf);
        Do("slider -8", "wait 2");
        Assert.False(Train.BottomSteam.gameObject.activeSelf);
        Do("slider 0", "wait 4", "key W", "key W");
        Assert.False(Train.BottomSteam.gameObject.activeSelf);
    }
}
