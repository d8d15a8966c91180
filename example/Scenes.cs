/*
 * Builds each scene in code when its name is loaded; Register binds Level and Loading to builders
 * and MainMenu to an empty one. Level lays a closed track, then Train builds the player train and
 * an opposite train on it. Level then adds cameras, one sound manager per engine, the crash
 * handler, the GUI canvases and controls, weather and lights, sparks, the track mesh,
 * double-engine buttons, the station with its passenger prefabs, a rail crossing, subway portals
 * and an ad controller. Each component's fields are wired to objects made earlier in the same
 * builder. Loading builds only an ad controller. Make names, tags, parents and sets the active
 * state of every object, and With then adds a component to it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built in code as Unity would load them from the scene files: objects, components
/// and inspector values. All art is a blank placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Game.Start calls this before every load, each time binding the same three names.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Level", Level);
        SceneManager.Register("Loading", Loading);
        SceneManager.Register("MainMenu", () => { });
    }

    /// <summary>
    /// Indexed by engine number: engine i gets EngineNames[i] and TopSpeeds[i]. Each array holds
    /// twelve entries, one for each of the twelve engines Level makes.
    /// </summary>
    static readonly string[] EngineNames = { "Mogul", "Prairie", "Switcher", "Freight Diesel", "Commuter", "Express", "Tram", "Metro", "Atlantic", "Pacific", "Mikado", "Electric" };
    static readonly float[] TopSpeeds = { 30, 35, 25, 45, 40, 60, 20, 50, 40, 55, 35, 60 };

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }

    static T With<T>(string name, Transform parent = null, string tag = "Untagged", bool active = true) where T : Component, new()
    {
        return Make(name, parent, tag, active).AddComponent<T>();
    }

    static T[] Many<T>(int count, Func<int, T> make)
    {
        var items = new T[count];
        // Make is called with 0 to count-1 in order, so objects built by index are created in
        // index order.
        for (int i = 0; i < count; i++) items[i] = make(i);
        return items;
    }

    static SplineWalkerDistance Walker(string name, Transform parent, CurvySpline track, float distance, float speed, string tag = "Untagged")
    {
        var walker = With<SplineWalkerDistance>(name, parent, tag);
        walker.Spline = track;
        walker.Distance = distance;
        walker.Speed = speed;
        // The walker is placed at its starting distance and turned along the track at once, before
        // its first Update moves it.
        walker.transform.position = track.Sample(distance, out var direction);
        walker.transform.rotation = Quaternion.LookRotation(direction);
        walker.gameObject.AddComponent<MeshRenderer>();
        return walker;
    }

    static Button NewButton(string name, Transform canvas)
    {
        var button = With<Button>(name, canvas);
        button.gameObject.AddComponent<Image>();
        return button;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>
    /// A closed track: straights of 400 along x at z 0 and z 60, joined by tight half circles of
    /// radius 30 in steps of 15 degrees.
    /// </summary>
    static CurvySpline Track()
    {
        var track = With<CurvySpline>("Track");
        // The first point sits at the origin and begins the near straight, which runs to
        // (400,0,0).
        Make("Point", track.transform).transform.position = Vector3.zero;
        // Thirteen points from 0 to 180 degrees make the far half circle around (400,0,30): i=0
        // gives (400,0,0), i=6 gives (430,0,30) and i=12 gives (400,0,60).
        for (int i = 0; i <= 12; i++)
        {
            float a = i * 15 * Mathf.Deg2Rad;
            Make("Point", track.transform).transform.position = new Vector3(400 + 30 * MathF.Sin(a), 0, 30 - 30 * MathF.Cos(a));
        }
        // Twelve points from 0 to 165 degrees return around the near half circle: i=0 gives
        // (0,0,60) and i=6 gives (-30,0,30). The line then closes back to the origin point, so the
        // far straight is a single 400-long segment from (400,0,60) to (0,0,60).
        for (int i = 0; i < 12; i++)
        {
            float a = i * 15 * Mathf.Deg2Rad;
            Make("Point", track.transform).transform.position = new Vector3(-30 * MathF.Sin(a), 0, 30 + 30 * MathF.Cos(a));
        }
        return track;
    }

    /// <summary>
    /// A train with its engine walker, engine models, car sets, tenders, tender walker, six cart
    /// walkers, wheel animations, bottom steam and double engines.
    /// </summary>
    static TrainController Train(string name, string tag, bool opposite, CurvySpline track, float distance, TrainInfo info, string carTag)
    {
        // The engine is itself a walker on the track at the given distance and speed 10, and
        // carries the given tag.
        var walker = Walker(name, null, track, distance, 10, tag);
        var train = walker.gameObject.AddComponent<TrainController>();
        var root = walker.transform;
        train.IsOppositeTrain = opposite;
        train.SplineCurvy = walker;
        train.TrainInformation = info;
        // Twelve engine models are made, and only Engine 0 starts active.
        train.Engines = Many(12, i => Make("Engine " + i, root, active: i == 0).transform);
        foreach (var engine in train.Engines) engine.gameObject.AddComponent<MeshRenderer>();
        // Four car sets are made, and only set 0 starts active.
        train.Cars = Many(4, i => Make("Cars " + i, root, active: i == 0).transform);
        // The tender walker trails the engine by 8.65 along the track and carries carTag.
        train.TenderController = Walker(name + " Tender", root, track, distance - 8.65f, 10, carTag);
        train.TenderTransform = train.TenderController.transform;
        // Three tender models are made under the tender walker, all inactive.
        train.Tenders = Many(3, i => Make("Tender " + i, train.TenderTransform, active: false).transform);
        // Cart i sits 8.65 + 7.55·i behind the engine: for the player at 60, cart 0 is at 51.35
        // and cart 5 at 13.6.
        train.Carts = Many(6, i => Walker(name + " Cart " + i, root, track, distance - 8.65f - 7.55f * i, 10, carTag));
        train.CartTransforms = Many(6, i => train.Carts[i].transform);
        // There are two wheel objects, each with an Animation; only the second also gets an
        // Animator.
        train.TrainAnimations = Many(2, i => With<Animation>("Wheels " + i, root).gameObject);
        train.TrainAnimations[1].AddComponent<Animator>();
        train.BottomSteam = Make("BottomSteam", root, active: false).transform;

        var doubles = With<DoubleEngineController>("DoubleEngines", root);
        doubles.trainController = train;
        // Double engines 2, 6 and 7 are tagged Blank and the rest Untagged.
        doubles.DoubleEngines = Many(12, i => Make("Double " + i, doubles.transform, i == 2 || i == 6 || i == 7 ? "Blank" : "Untagged").transform);
        // Each double engine gets its own walker, with no spline assigned.
        foreach (var engine in doubles.DoubleEngines) With<SplineWalkerDistance>("Double Walker", engine);
        return train;
    }

    static void Level()
    {
        var track = Track();
        var info = With<TrainInfo>("TrainInfo");
        info.TrainInformation = Many(12, i =>
        {
            var e = With<EngineInfo>("Info " + i, info.transform);
            e.EngineName = EngineNames[i];
            e.CurvyTopSpeed = TopSpeeds[i];
            // Track width grows by 0.1 per engine: engine 0 gets 1.0, engine 5 gets 1.5 and engine
            // 11 gets 2.1.
            e.TrackWidth = 1 + i * 0.1f;
            // Steam is set for engines 0, 1, 8, 9 and 10 only.
            e.Steam = i < 2 || (i >= 8 && i <= 10);
            // Car sets cycle through the four: engine 5 uses set 1 and engine 11 uses set 3.
            e.MyCarIndex = i % 4;
            return e;
        });

        // The player train starts at distance 60, which is (60,0,0) on the near straight. Its
        // Player tag is how Game.Status finds it, and its tender and carts are tagged Cars.
        var train = Train("Train", "Player", false, track, 60, info, "Cars");
        var root = train.transform;
        var crash = root.gameObject.AddComponent<CrashHandler>();
        // The crash handler and the coupler go on the player train only, and the coupler starts
        // coupled at the front.
        root.gameObject.AddComponent<CoupleController>().IsCoupled = true;
        // The opposite train starts at distance 500, past the far half circle at about 494, so it
        // sits near (394,0,60) on the far straight. It shares the same engine info, and its cars
        // stay untagged.
        var opposite = Train("Opposite Train", "Untagged", true, track, 500, info, "Untagged");

        // Cameras: AllCameras 0..7, the inside camera of each engine, an orbit and a follow camera.
        var main = With<Camera>("Main", root);
        var orbit = main.gameObject.AddComponent<BetterMouseOrbit>();
        orbit.target = root;
        train.CameraMain = main;
        train.FrontCamera = With<Camera>("Front", root, active: false);
        train.TopCamera = With<Camera>("Top", root, active: false);
        train.CameraRear = With<Camera>("Rear", root, active: false);
        train.GroundCamera = With<Camera>("Ground", null, active: false);
        train.StationCamera1 = With<Camera>("Station", null, active: false);
        var follow = With<Camera>("Follow", null, active: false);
        follow.transform.position = new Vector3(60, 100, -50);
        var followCamera = follow.gameObject.AddComponent<FollowCamera>();
        followCamera.target = root;
        followCamera.startingPosition = Make("Follow Start").transform;
        followCamera.startingPosition.position = new Vector3(0, -100, 0);
        // AllCameras order is Main 0, Front 1, Top 2, Rear 3, Ground 4, Station 5, Follow 6 and
        // Side 7; only Main starts active.
        train.AllCameras = new[] { main, train.FrontCamera, train.TopCamera, train.CameraRear, train.GroundCamera, train.StationCamera1, follow, With<Camera>("Side", root, active: false) };
        // There is one inside camera per engine, twelve in all, and every one starts inactive.
        train.InsideCameras = Many(12, i => With<Camera>("Inside" + i, root, active: false));
        train.AllCabs = Make("Cabs", root).transform;
        // Twelve cab objects are made, all active, under Cabs.
        for (int i = 0; i < 12; i++) Make("Cab " + i, train.AllCabs);

        // Sounds: one manager per engine, on the engine's model.
        var clips = Many(10, i => Clip(new[] { "Idle", "Slow", "Medium", "Fast", "VeryFast", "SuperFast", "Horn", "Bell", "Breaks", "Pitch" }[i]));
        train.MySoundManager = Many(12, i =>
        {
            // Manager i sits on engine model i, so at the start only engine 0's manager is under
            // an active object.
            var sound = With<AudioSource>("Sound " + i, train.Engines[i]).gameObject.AddComponent<SoundManager>();
            sound.EngineController = train;
            sound.TrainTrundleSound = With<AudioSource>("Trundle " + i, sound.transform);
            sound.HornSoundSource = With<AudioSource>("Horn " + i, sound.transform);
            sound.Steam = With<ParticleSystem>("Steam " + i, sound.transform);
            sound.IdleSound = clips[0];
            sound.SlowSound = clips[1];
            sound.MediumSound = clips[2];
            sound.FastSound = clips[3];
            sound.VeryFastSound = clips[4];
            sound.SuperFastSound = clips[5];
            sound.HornSound = clips[6];
            sound.BellSound = clips[7];
            sound.BreaksSound = clips[8];
            sound.PitchSound = clips[9];
            // Only engine 11's manager has PitchSpeed set.
            sound.PitchSpeed = i == 11;
            return sound;
        });

        // The crash handler follows the player's own walker and watches its first cart.
        crash.SplineCurvy = train.SplineCurvy;
        crash.Car0 = train.Carts[0].gameObject;
        crash.TrainInformation = info;
        crash.TextSkin = new GUIStyle();
        crash.AudioCrash = Clip("Crash");
        crash.AudioCrash2 = Clip("Crash2");
        crash.CrashSoundSource = With<AudioSource>("Crash Sound", root);

        // Interface: the old, new and shared canvases.
        var gui = With<GUIController>("GUI");
        gui.Train = train;
        gui.MyCanvas = With<Canvas>("Canvas", gui.transform).gameObject;
        gui.MyCanvasNew = With<Canvas>("CanvasNew", gui.transform).gameObject;
        gui.MyCanvasShared = With<Canvas>("CanvasShared", gui.transform).gameObject;
        var shared = gui.MyCanvasShared.transform;
        gui.WeatherText = With<Text>("Weather Text", shared);
        gui.LightsText = With<Text>("Lights Text", shared);
        gui.CameraText = With<Text>("Camera Text", shared);
        gui.CarsText = With<Text>("Cars Text", shared);
        gui.EngineText = With<Text>("Engine Text", shared);
        gui.MenuText = With<Text>("Menu Text", shared);
        gui.CurrentTime = With<Text>("Current Time", shared);
        gui.SpeedSlider = With<Slider>("Speed Slider", shared);
        // The slider runs from -40 to 40 and starts at 10, the same speed the walkers are built
        // with.
        gui.SpeedSlider.minValue = -40;
        gui.SpeedSlider.maxValue = 40;
        gui.SpeedSlider.value = 10;
        foreach (var part in new[] { "Background", "Fill", "Handle" }) With<Image>(part, gui.SpeedSlider.transform);
        gui.WeatherButton = NewButton("Weather Button", shared).gameObject;
        gui.CarsButton = NewButton("Cars Button", shared).gameObject;
        gui.ButtonSpeed = NewButton("Speed Buttons", shared).gameObject;
        // The door button sits on the new canvas, and the old version on the old canvas.
        train.DoorOpenButton = NewButton("Door Button", gui.MyCanvasNew.transform);
        train.DoorOpenButtonOld = NewButton("Door Button Old", gui.MyCanvas.transform);
        train.DoorOpenSprite = new Sprite { name = "Door Open" };
        train.DoorCloseSprite = new Sprite { name = "Door Close" };
        // The two door animations hang on the first cart.
        train.DoorAnimations = Many(2, i => With<Animation>("Door Animation " + i, train.CartTransforms[0]));

        // Weather and light.
        gui.dayMaterial = new Material { name = "Day" };
        gui.nightMaterial = new Material { name = "Night" };
        gui.rainMaterial = new Material { name = "Rain" };
        // The scene starts with the day sky and no fog; Status reads both of these from
        // RenderSettings.
        RenderSettings.skybox = gui.dayMaterial;
        RenderSettings.fog = false;
        gui.FogDayColor = new Color(0.7f, 0.7f, 0.75f);
        gui.FogNightColor = new Color(0.05f, 0.05f, 0.1f);
        // Rain starts inactive, so Status reports rain=off at the start.
        gui.Rain = Make("Rain", null, active: false).transform;
        gui.RainObjects = Many(2, i => Make("Rain Effect " + i));
        gui.Wipers = Many(2, i => Make("Wiper " + i, root));
        gui.SpotLights = Many(2, i => With<Light>("Spot Light " + i, null, active: false));
        With<Light>("Sun Light", null, "SunLight");
        // The two train lights start disabled, and Status counts only enabled TrainLight objects,
        // so it reports lights=0 at the start.
        for (int i = 0; i < 2; i++) With<Light>("Train Light " + i, root, "TrainLight").enabled = false;

        var sparks = With<SparksController>("Sparks");
        sparks.MyGUIController = gui;
        sparks.Sparks = Many(2, i => Make("Spark " + i, root));

        var trackMesh = With<SplinePathMeshBuilder>("Track Mesh");
        // The track manager sits on the track mesh object and points at the player train.
        trackMesh.gameObject.AddComponent<TrackManager>().Train = train;

        // Double engine buttons, for both trains; the opposite train copies the player's.
        var doubles = root.GetComponentInChildren<DoubleEngineController>();
        var oppositeDoubles = opposite.GetComponentInChildren<DoubleEngineController>();
        // Both trains' controllers hold the very same two buttons, one on the old canvas and one
        // on the new.
        doubles.DoubleEngineButton = oppositeDoubles.DoubleEngineButton = NewButton("Double Engine Button", gui.MyCanvas.transform);
        doubles.NewDoubleEngineButton = oppositeDoubles.NewDoubleEngineButton = NewButton("Double Engine Button New", gui.MyCanvasNew.transform);
        // Only the opposite train's controller gets a master, and that master is the player
        // train's controller.
        oppositeDoubles.MasterDoubleEngineController = doubles;

        // The station: spawn triggers beside the starting point, door blockers and passengers.
        for (int i = 0; i < 2; i++) Make("Station Trigger " + i, null, "StationSpawnTrigger").transform.position = new Vector3(55 + 10 * i, 0, 5);
        // The door blockers are tagged DoorBlocker, and their renderers start disabled.
        for (int i = 0; i < 2; i++) With<MeshRenderer>("Door Blocker " + i, null, "DoorBlocker").enabled = false;
        var spawn = With<PassengerSpawn>("Passenger Spawn");
        spawn.transform.position = new Vector3(62, 0, 6);
        spawn.Engine = train;
        // The spawn wait ranges from 2 to 5.
        spawn.minWait = 2;
        spawn.maxWait = 5;
        // The spawn's two doors hang on the first cart.
        spawn.Doors = Many(2, i => Make("Door " + i, train.CartTransforms[0]).transform);
        var passengers = Many(6, i =>
        {
            var passenger = Make("Passenger " + (i + 1));
            passenger.AddComponent<MeshRenderer>();
            passenger.AddComponent<PassengerDeSpawn>().LifeTime = 20;
            // Each passenger gets a LifeTime of 20, and the value kept is whatever
            // PlayerLoop.Asset returns for the object.
            return PlayerLoop.Asset(passenger);
        });
        // Passengers 1 to 6 become prefabs 1 to 6 in order.
        spawn.PassengerPrefab = passengers[0];
        spawn.Passenger2Prefab = passengers[1];
        spawn.Passenger3Prefab = passengers[2];
        spawn.Passenger4Prefab = passengers[3];
        spawn.Passenger5Prefab = passengers[4];
        spawn.Passenger6Prefab = passengers[5];

        var crossing = With<RailCrossing>("Rail Crossing");
        // The crossing stands at x 250, just beside the near straight at z 0.
        crossing.transform.position = new Vector3(250, 0, 8);
        crossing.gameObject.AddComponent<AudioSource>();
        // TrainRear is cart 5, the last cart.
        crossing.TrainRear = train.CartTransforms[5];
        // Status prints the name this Arm animation last played, or "up" if it has played none.
        crossing.Arm = With<Animation>("Arm", crossing.transform).gameObject;

        // Subway portals on the far straight.
        train.SubwayStart = Make("SubwayStart").transform;
        // Both portals lie on the far straight, where x falls as distance grows, so a
        // forward-moving train reaches the start at x 300 before the exit at x 150.
        train.SubwayStart.position = new Vector3(300, 0, 60);
        train.SubwayExit = Make("SubwayExit").transform;
        train.SubwayExit.position = new Vector3(150, 0, 60);

        // Level uses AdControllerScene, while Loading uses AdController; both objects carry the
        // AdController tag.
        var ads = With<AdControllerScene>("AdController", null, "AdController");
        ads.AdmobID = "interstitial-level";
        ads.LoadingImage = Make("LoadingImage", ads.transform, active: false);
    }

    static void Loading()
    {
        var ads = With<AdController>("AdController", null, "AdController");
        ads.AdmobID = "interstitial-loading";
        ads.LoadingImage = Make("LoadingImage", ads.transform, active: false);
    }
}
