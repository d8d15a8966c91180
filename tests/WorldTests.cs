/*
 * Checks the world around the train in a fresh Level scene: weather, night and light switches, the
 * subway portals, doors, passengers and a rail crossing. Tests drive it with input and UI lines
 * through Do, wait with Until for conditions that depend on the train reaching a place, and assert
 * on the status string, tagged objects, GUI objects and PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Weather, lights, subway, doors, passengers, rail crossing.</summary>
public class WorldTests
{
    /// <summary>
    /// Counts TrainLight-tagged objects whose Light component is enabled.
    /// </summary>
    static int LightsOn => GameObject.FindGameObjectsWithTag("TrainLight").Count(l => l.GetComponent<Light>().enabled);

    /// <summary>
    /// One line holding weather label, skybox, fog, rain, sun, spotlights, rain effects, wipers and
    /// the Night and Rain prefs, so each step is compared whole.
    /// </summary>
    static string Weather => $"{Gui.WeatherText.text} {RenderSettings.skybox.name} fog={RenderSettings.fog} rain={Gui.Rain.gameObject.activeSelf}"
        + $" sun={Object.FindObjectsOfType(typeof(Light)).Any(l => l.name == "Sun Light")} spots={Gui.SpotLights[0].gameObject.activeSelf}"
        + $" effects={Gui.RainObjects[0].activeSelf} wipers={Gui.Wipers[0].activeSelf} night={PlayerPrefs.GetString("Night")} {PlayerPrefs.GetString("Rain")}";

    [Fact]
    public void WeatherCyclesThroughRainNightAndBack()
    {
        Level();
        // Toggling weather from day goes Rain, Night, Rain with Night, then back to Day.
        var steps = new[] {
            "Rain Rain fog=True rain=True sun=True spots=False effects=True wipers=True night=False True",
            "Night Night fog=True rain=False sun=False spots=True effects=False wipers=False night=True False",
            "Rain Night fog=True rain=True sun=False spots=True effects=True wipers=True night=True True",
            "Day Day fog=False rain=False sun=True spots=False effects=False wipers=False night=False False" };
        foreach (var step in steps)
        {
            Do("ui GUIController.ToggleWeather");
            Assert.Equal(step, Weather);
        }
        // N switches straight to night with two train lights on; a second N restores the full day
        // state and turns them off.
        Assert.Contains("weather=Night sky=Night", Do("key N"));
        Assert.Equal(2, LightsOn);
        Do("key N");
        Assert.Equal(steps[3], Weather);
        Assert.Equal(0, LightsOn);
        // After the N round trip the weather cycle starts again at Rain.
        Assert.Contains("weather=Rain sky=Rain", Do("ui GUIController.ToggleWeather"));
    }

    [Fact]
    public void LightsFlipAndTurnOn()
    {
        Level();
        Do("ui GUIController.ToggleLights");
        Assert.Equal(2, LightsOn);
        // Holding Horizontal3 at -1 for 0.1 seconds switches the lit lights off.
        Do("axis Horizontal3 -1", "wait 0.1", "axis Horizontal3 0");
        Assert.Equal(0, LightsOn);
        Do("ui GUIController.TurnOnLights", "ui GUIController.SpotLightsOn");
        Assert.Equal(2, LightsOn);
        Assert.True(Gui.SpotLights.All(l => l.gameObject.activeSelf));
    }

    [Fact]
    public void SubwayPortalsSwitchCamerasAndHideTheWeather()
    {
        Level();
        Do("ui GUIController.ToggleWeather", "slider 30");
        // Rain is on before entering so that its hiding inside and its return outside both show.
        Until(() => Train.Subway, 30);
        Do("wait 0.1");
        Assert.Equal(1, Train.TrainCameraIndex);
        Assert.True(Train.AllCameras[1].gameObject.activeSelf);
        Assert.False(Gui.WeatherButton.activeSelf || Gui.CarsButton.activeSelf || Gui.RainObjects[0].activeSelf || Gui.Wipers[0].activeSelf);
        // Inside the subway the toggle still reports Rain while the effects stay hidden.
        Assert.Contains("weather=Rain", Do("ui GUIController.ToggleWeather"));
        Until(() => !Train.Subway, 10);
        Do("wait 0.1");
        // Leaving forward switches to camera 7 and brings back the buttons and rain effects.
        Assert.Equal(7, Train.TrainCameraIndex);
        Assert.True(Gui.WeatherButton.activeSelf && Gui.CarsButton.activeSelf && Gui.RainObjects[0].activeSelf);
        Do("slider -30");
        Until(() => Train.Subway, 15);
        // Reversing enters at the exit portal and leaves at the start portal, each within 10
        // units.
        Assert.True(Vector3.Distance(Train.transform.position, Train.SubwayExit.position) <= 10);
        Until(() => !Train.Subway, 15);
        Assert.True(Vector3.Distance(Train.transform.position, Train.SubwayStart.position) <= 10);

        // With no start portal and Subway forced on, camera 3 moves to 4, while camera 1 with car
        // 2 stays at 1.
        Train.SubwayStart = null;
        Train.Subway = true;
        Train.TrainCameraIndex = 3;
        Do("wait 0.1");
        Assert.Equal(4, Train.TrainCameraIndex);
        Train.TrainCameraIndex = 1;
        Train.CarIndex = 2;
        Do("wait 0.1");
        Assert.Equal(1, Train.TrainCameraIndex);
    }

    [Fact]
    public void DoorsOpenOnlyWhenStoppedAndCloseWhenMoving()
    {
        Level("StartStopped=True");
        Assert.Contains("doors=shut doorButton=on", Do("wait 0.1"));
        Assert.Contains("doors=open doorButton=on", Do("ui TrainController.ToggleDoorOpen"));
        Assert.Equal("Door Close", Train.DoorOpenButton.image.sprite.name);
        // Opening plays every door animation forward at speed 1.
        Assert.All(Train.DoorAnimations, a => Assert.True(a.isPlaying && a.states[0].speed == 1));
        // Moving at 10 shuts the doors, disables the button and plays the animations back at -1.
        Assert.Contains("doors=shut doorButton=off", Do("slider 10", "wait 2"));
        Assert.Equal("Door Open", Train.DoorOpenButtonOld.image.sprite.name);
        Assert.All(Train.DoorAnimations, a => Assert.Equal(-1, a.states[0].speed));
    }

    [Fact]
    public void PassengersComeWhileDoorsAreOpenAndLeaveAfterTheirLifeTime()
    {
        Level("StartStopped=True");
        var spawn = Game.Find<PassengerSpawn>();
        Do("ui TrainController.ToggleDoorOpen");
        // With doors open at the station a spawn succeeds, showing every door blocker and hiding
        // the spawn doors.
        Assert.True(Train.SpawnPassenger());
        Assert.All(GameObject.FindGameObjectsWithTag("DoorBlocker"), b => Assert.True(b.GetComponent<Renderer>().enabled));
        Assert.All(spawn.Doors, d => Assert.False(d.gameObject.activeSelf));
        Until(() => Game.Find<PassengerDeSpawn>(), 5);
        var first = Game.Find<PassengerDeSpawn>().gameObject;
        // Spawned passengers are clones of one of six prefabs.
        Assert.Matches("^Passenger [1-6]\\(Clone\\)$", first.name);
        var score = TrainController.Score;
        Until(() => spawn.PassengerSpawned > 10, 50);
        // After more than ten spawns the first passenger has been destroyed and the score has
        // risen by 1.
        Assert.False(first);
        Assert.Equal(score + 1, TrainController.Score, 2);
    }

    [Fact]
    public void NoPassengersWhenUncoupledOrDoorsShutAndNoneAwayFromTheStation()
    {
        // Cases: uncoupled with doors open, back-coupled with doors open, and coupled with doors
        // shut; each must give no passengers and no blockers.
        foreach (var (coupled, back, open) in new[] { (false, false, true), (true, true, true), (true, false, false) })
        {
            Level("StartStopped=True");
            var couple = Train.GetComponent<CoupleController>();
            couple.IsCoupled = coupled;
            couple.IsBackCoupled = back;
            if (open) Do("ui TrainController.ToggleDoorOpen");
            Assert.Contains("passengers=0", Do("wait 6"));
            Assert.All(GameObject.FindGameObjectsWithTag("DoorBlocker"), b => Assert.False(b.GetComponent<Renderer>().enabled));
        }
        Assert.False(Train.SpawnPassenger());
        Do("ui TrainController.ToggleDoorOpen");
        // Open doors away from the station, and doors forced open while moving, both refuse a
        // spawn.
        Train.transform.position = new Vector3(80, 0, 0);
        Assert.False(Train.SpawnPassenger());
        Do("slider 10", "wait 1");
        Train.DoorOpen = true;
        Assert.False(Train.SpawnPassenger());
    }

    [Fact]
    public void RailCrossingIsDownWhileTheTrainOrItsRearIsNear()
    {
        Level();
        var crossing = Game.Find<RailCrossing>();
        // Distance from a transform to the crossing, with 50 as the near limit below.
        float Near(Transform t) => Vector3.Distance(t.position, crossing.transform.position);
        Do("slider 30");
        Until(() => crossing.State, 15);
        Assert.Contains("arm=RailCrossingDown", Do("wait 0.1"));
        Assert.True(crossing.GetComponent<AudioSource>().isPlaying);
        Until(() => Near(Train.transform) > 50, 10);
        // When the engine is over 50 away the rear is still near and the crossing stays down.
        Assert.True(Near(crossing.TrainRear) <= 50 && crossing.State);
        Until(() => !crossing.State, 10);
        // Once the rear is past 50 the arm plays RailCrossingUp and the bell sound stops.
        Assert.Equal("RailCrossingUp", crossing.Arm.GetComponent<Animation>().played);
        Assert.False(crossing.GetComponent<AudioSource>().isPlaying);
        Assert.True(Near(crossing.TrainRear) > 50);
    }
}
