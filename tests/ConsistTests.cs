/*
 * Checks how the train's consist answers commands sent through Play's helpers: engine changes with
 * key W, car changes with key C, the tender, cart spacing along the spline, the double engine, the
 * opposite train and the track rebuild. Results are read from the status text that Do returns and
 * from Train's arrays and controllers. Shown turns a model array into the indices of the models
 * that are on, so an array with one element means exactly one model of that group is visible. One
 * test fills Train's fields directly and calls ChangeCars without sending any input.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Engines, cars, cart spacing, double engine, opposite train, track width.</summary>
public class ConsistTests
{
    /// <summary>
    /// Uses activeSelf, not activeInHierarchy, so a model counts by its own flag even when a parent
    /// is hidden. For example, four models with only model 1 on give [1].
    /// </summary>
    static int[] Shown(Transform[] models) => Enumerable.Range(0, models.Length).Where(i => models[i].gameObject.activeSelf).ToArray();

    [Fact]
    public void ChangesEngineWithItsTenderCarsAndCamera()
    {
        Level();
        // Toggling weather twice and then lights gives lights=0 after a frame; the next engine
        // change reports lights=2.
        Do("ui GUIController.ToggleWeather", "ui GUIController.ToggleWeather", "ui GUIController.ToggleLights");
        Assert.Contains("lights=0", Do("wait 0.1"));
        var status = Do("key W");
        Assert.Contains("engine=1 Prairie", status);
        Assert.Contains("lights=2", status);
        Assert.Equal(new[] { 1 }, Shown(Train.Engines));
        Assert.Equal(new[] { 1 }, Shown(Train.Cars));
        // The first engine change also sets the camera index to 7 and turns that camera's object
        // on.
        Assert.Equal(7, Train.TrainCameraIndex);
        Assert.True(Train.AllCameras[7].gameObject.activeSelf);
        foreach (var key in new[] { "S", "UpArrow", "DownArrow" }) Do("key " + key);
        // After these inputs engine 8 is shown. It is the lowest of engines 8 to 10, the ones
        // EngineChangeRules expects with a tender, so tender 0 appears.
        Do("hold Fire1 0.5", "key W", "key W", "key W");
        Assert.Equal(new[] { 8 }, Shown(Train.Engines));
        Assert.Equal(new[] { 0 }, Shown(Train.Tenders));
        Assert.Equal(new[] { 0 }, Shown(Train.Cars));
    }

    [Fact]
    public void EngineChangeRules()
    {
        Level("RealSpeed=True", "CrashesEnabled=False");
        // With RealSpeed on, a change at speed 30 first keeps 30. The next change leaves 21, below
        // the slider value, which fits the CurvyTopSpeed range checked in the loop.
        Do("slider 30", "wait 4", "key W");
        Assert.Equal(30, Train.SplineCurvy.Speed);
        Do("key W");
        Assert.Equal(21, Train.SplineCurvy.Speed);
        var score = TrainController.Score;
        // These 24 changes cycle through the engines. Each must show one tender exactly for
        // engines 8 to 10 and keep the speed within plus or minus that engine's CurvyTopSpeed.
        for (int i = 0; i < 24; i++)
        {
            Do("key W");
            Assert.Equal(Train.SelectedEngine >= 8 && Train.SelectedEngine <= 10, Train.GetTenderActive());
            Assert.Equal(Train.GetTenderActive() ? 1 : 0, Shown(Train.Tenders).Length);
            Assert.InRange(Train.SplineCurvy.Speed, -Train.TrainInformation.TrainInformation[Train.SelectedEngine].CurvyTopSpeed, Train.TrainInformation.TrainInformation[Train.SelectedEngine].CurvyTopSpeed);
        }
        // Over all the changes the score rises by one, compared to one decimal place.
        Assert.Equal(1, TrainController.Score - score, 1);
    }

    [Fact]
    public void ChangesCarsWithOnePointAtTheFirstWrap()
    {
        Level();
        // Key C and holding Fire2 each move the car index on by one.
        Assert.Contains("cars=1", Do("key C"));
        Assert.Contains("cars=2", Do("hold Fire2 0.1"));
        Assert.Equal(new[] { 2 }, Shown(Train.Cars));
        var score = TrainController.Score;
        // From car 2, two presses wrap to car 0 and add one point; four more presses add nothing.
        Do("key C", "key C");
        Assert.Equal(new[] { 0 }, Shown(Train.Cars));
        Assert.Equal(score + 1, TrainController.Score, 2);
        Repeat("key C", 4);
        Assert.Equal(score + 1, TrainController.Score, 2);
    }

    [Fact]
    public void CarIndex26IsOnlyForEngine38()
    {
        Level();
        // The cars are replaced with 28 bare objects. From index 25 the next index skips 26 and
        // gives 27; only with engine 38 does it give 26.
        Train.Cars = Enumerable.Range(0, 28).Select(i => new GameObject("Car " + i).transform).ToArray();
        Train.CarIndex = 25;
        Train.ChangeCars();
        Assert.Equal(27, Train.CarIndex);
        Train.SelectedEngine = 38;
        Train.CarIndex = 25;
        Train.ChangeCars();
        Assert.Equal(26, Train.CarIndex);
    }

    [Fact]
    public void CartsKeepTheirGapsAfterEngineChangesAtTopSpeed()
    {
        Level("CrashesEnabled=False");
        Do("slider 40", "wait 4", "key W", "wait 0.5", "key W", "wait 0.5", "key W", "wait 1");
        // Gaps are differences of Distance along the spline: engine to cart 0 should be about
        // 8.65, then five cart-to-cart gaps of about 7.55, each within 0.7.
        var gaps = new[] { Train.SplineCurvy }.Concat(Train.Carts).Select(w => w.Distance).ToArray();
        Assert.Equal(8.65f, gaps[0] - gaps[1], 0.7f);
        for (int i = 1; i < 6; i++) Assert.Equal(7.55f, gaps[i] - gaps[i + 1], 0.7f);
        // After five more changes, the tender is about 8.65 behind the engine and cart 0 is about
        // 3.95 behind the tender.
        Repeat("key W", 5);
        Do("wait 1");
        Assert.Equal(8.65f, Train.SplineCurvy.Distance - Train.TenderController.Distance, 0.7f);
        Assert.Equal(3.95f, Train.TenderController.Distance - Train.Carts[0].Distance, 0.7f);
    }

    [Fact]
    public void DoubleEngineShowsHidesAndFollowsTheMaster()
    {
        Level("OppositeTrain=True");
        // The player's toggle shows on or off at once, but the opposite train's double engine only
        // matches after a 0.1 s wait.
        var doubles = Train.GetComponentInChildren<DoubleEngineController>();
        var opposite = Opposite;
        Assert.Contains("double=on", Do("ui DoubleEngineController.ToggleDoubleEngine"));
        Assert.True(doubles.DoubleEngines[0].gameObject.activeSelf);
        Do("wait 0.1");
        Assert.True(opposite.GetComponentInChildren<DoubleEngineController>().DoubleEngines[0].gameObject.activeSelf);
        Assert.True(doubles.DoubleEngineButton.gameObject.activeSelf);
        Assert.Contains("double=off", Do("ui DoubleEngineController.ToggleDoubleEngine"));
        Assert.False(doubles.DoubleEngines[0].gameObject.activeSelf);
        Do("wait 0.1");
        Assert.False(opposite.GetComponentInChildren<DoubleEngineController>().DoubleEngines[0].gameObject.activeSelf);
        // After two engine changes the toggle reports off and its button hides. One more change, a
        // toggle and a stop at slider 0 then show double engine 3 and hide the new button.
        Do("key W", "key W");
        Assert.Contains("double=off", Do("ui DoubleEngineController.ToggleDoubleEngine"));
        Assert.False(doubles.DoubleEngineButton.gameObject.activeSelf);
        Do("key W", "ui DoubleEngineController.ToggleDoubleEngine", "slider 0", "wait 4");
        Assert.True(doubles.DoubleEngines[3].gameObject.activeSelf);
        Assert.False(doubles.NewDoubleEngineButton.gameObject.activeSelf);
    }

    [Fact]
    public void OppositeTrainRunsOnlyWhenAskedAndTakesThePlayersEngine()
    {
        Level();
        // Without OppositeTrain=True the status reports the opposite train off. With it, the
        // opposite train moves along its spline and shows engine 2 after the player's two changes.
        Assert.Contains("opposite=off", Do("key W"));
        Level("OppositeTrain=True");
        var opposite = Opposite;
        var start = opposite.SplineCurvy.Distance;
        Do("key W", "key W", "wait 1");
        Assert.True(opposite.SplineCurvy.Distance > start);
        Assert.Equal(2, opposite.SelectedEngine);
        Assert.Equal(new[] { 2 }, Shown(opposite.Engines));
    }

    [Fact]
    public void TrackIsRebuiltOncePerEngineChange()
    {
        Level();
        // Loading the level builds the track once; one engine change rebuilds it once more, at
        // width 1.1 to three decimal places.
        var track = Game.Find<SplinePathMeshBuilder>();
        Assert.Equal(1, track.Builds);
        Do("key W", "wait 1");
        Assert.Equal(1.1f, track.BuiltWidth, 3);
        Assert.Equal(2, track.Builds);
    }
}
