/*
 * Drives one train along a spline. A lead SplineWalkerDistance holds the train's speed, and
 * GoFaster/GoSlower copy each speed change to the tender and to every cart walker, then refresh
 * the engine sound, wheel animations and bottom steam. Each Update scales wheel animation to the
 * speed and re-spaces the carts behind the lead by spline distance. It then either updates the
 * door buttons (player train) or mirrors the player's selected engine (opposite train). StopTrain
 * and StartTrain ramp speed in steps of 2 through coroutines, guarded by BreakesAdjusted. Score,
 * DistanceTraveled and Crashes are static: Start loads them from PlayerPrefs, FixedUpdate grows
 * them, and BackToMenu writes them back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
[AddComponentMenu( "Splines/Spline Controller" ) ]
public class TrainController : MonoBehaviour
{
    /// <summary>
    /// Filled in Start by FindStationTriggers from the "StationSpawnTrigger" tag. SpawnPassenger
    /// measures the train's distance to each of these.
    /// </summary>
    public GameObject[] StationTriggers;
    /// <summary>
    /// Lead walker. Its Speed is the value the tender and carts copy, and its Distance anchors
    /// CartSpacer's offsets.
    /// </summary>
    public SplineWalkerDistance SplineCurvy;
    public Camera[] TrainCameras;
    public int TrainCameraIndex = 0;
    public Transform SubwayStart;
    public Transform SubwayExit;
    public Transform BottomSteam;
    public Transform Rain;
    /// <summary>
    /// Static, so it is shared by the player and opposite train instances, and both add to it in
    /// FixedUpdate while active.
    /// </summary>
    public static float Score = 0;
    /// <summary>
    /// Paired by index with CartTransforms. CartSpacer reads indices 0 to 5 of both
    /// unconditionally, and 6 and 7 only when CartTransforms is long enough, so the two arrays need
    /// matching lengths of at least six.
    /// </summary>
    public SplineWalkerDistance[] Carts;
    public Transform[] CartTransforms;
    public SplineWalkerDistance TenderController;
    public Transform TenderTransform;
    /// <summary>
    /// Indexed by SelectedEngine, as are InsideCameras, MySoundManager and
    /// TrainInformation.TrainInformation, so each must cover every engine index.
    /// </summary>
    public Transform[] Engines;
    public Transform[] Cars;
    /// <summary>
    /// ChangeEngines shows Tenders[0], [1] and [2] for engines 8, 9 and 10 respectively.
    /// </summary>
    public Transform[] Tenders;
    public Camera CameraMain;
    public Camera[] InsideCameras;
    public Camera StationCamera1;
    public Camera GroundCamera;
    public Camera[] AllCameras;
    public Camera FrontCamera;
    public Camera TopCamera;
    public Camera CameraRear;
    public TrainInfo TrainInformation;
    public int TotalPoints;
    /// <summary>
    /// Start deactivates an opposite train unless PlayerPrefs "OppositeTrain" is "True". Such a
    /// train skips analytics, door UI, engine sound and camera handling.
    /// </summary>
    public bool IsOppositeTrain;
    public GameObject[] TrainAnimations;
    public Transform AllCabs;
    public int SelectedEngine = 0;
    public AudioSource audioBreak;
    /// <summary>
    /// While true, StopTrain and StartTrain return at once. The braking coroutines clear it when
    /// they finish.
    /// </summary>
    public bool BreakesAdjusted;
    private float LastSample;
    /// <summary>
    /// Set by StopTrain to the speed truncated to an int. StartTrain ramps back toward it.
    /// </summary>
    private int StopSpeed = 5;
    public static float DistanceTraveled = 0;
    public static int Crashes = 0;
    public static bool GotPassengerScore;
    public static bool Crashed;
    public int CarIndex = 0;
    public bool Subway = false;
    public TrainController OppositeEngine;
    public bool DoorOpen;
    public Sprite DoorOpenSprite;
    public Sprite DoorCloseSprite;
    public Button DoorOpenButton;
    public Button DoorOpenButtonOld;
    public Animation[] DoorAnimations;
    private bool EngineScoreEarned;
    private bool CarScoreEarned;
    /// <summary>
    /// When true, GoFaster/GoSlower cap speed at the engine's CurvyTopSpeed instead of ±40.
    /// </summary>
    private bool RealSpeed;
    public AdControllerScene AdController;
    public SoundManager[] MySoundManager;

    public void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep; // make sure screen is not going to stleep

        // Only the player train honours "StartStopped". It zeroes the lead, tender and cart speeds
        // before anything else runs.
        if (PlayerPrefs.HasKey("StartStopped") && !IsOppositeTrain)
        {
            string StartState = PlayerPrefs.GetString("StartStopped");

            if (StartState == "True")
            {
                SplineCurvy.Speed = 0;
                TenderController.Speed = 0;

                foreach (SplineWalkerDistance CartWalker in Carts)
                {
                    CartWalker.Speed = 0;
                }
            }
        }

        // A disabled opposite train returns before any further setup, and being inactive it gets
        // no Update or FixedUpdate either.
        if (PlayerPrefs.GetString("OppositeTrain") != "True" && IsOppositeTrain)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!IsOppositeTrain)
        {
            Scene activeScene = SceneManager.GetActiveScene();
            Analytics.CustomEvent("StartLevel", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "Scene", activeScene.name}
                });
        }

        // Night and Rain are reset to "False" on every level start.
        PlayerPrefs.SetString("Night", "False");
        PlayerPrefs.SetString("Rain", "False");
        PlayerPrefs.Save();

        PlayEngineSound();

        RealSpeed = false;

        FindStationTriggers();

        // The opposite train reads SelectedEngine and TrainInformation from this reference in
        // Update and RegulateBottomSteam.
        OppositeEngine = GameObject.FindGameObjectWithTag("Player").GetComponent<TrainController>();

        if (!IsOppositeTrain)
        {
            if (PlayerPrefs.HasKey("RealSpeed") && PlayerPrefs.GetString("RealSpeed") == "True")
            {
                RealSpeed = true;
            }

            // Each EngineInfo in the shared TrainInfo is overwritten to 40, so ChangeEngines'
            // clamping also uses 40 for every engine.
            if (!RealSpeed)
            {
                foreach (EngineInfo einfo in TrainInformation.TrainInformation)
                {
                    einfo.CurvyTopSpeed = 40;
                }
            }
        }
        Subway = false;
        IncreaseViewDistance();

        // DistanceTraveled is stored as an int, so its fractional part is lost between sessions.
        if (PlayerPrefs.HasKey("Score"))
        {
            Score = PlayerPrefs.GetInt("Score");
        }
        else
        {
            Score = 0;
        }

        if (PlayerPrefs.HasKey("Crashes"))
        {
            Crashes = PlayerPrefs.GetInt("Crashes");
        }
        else
        {
            Crashes = 0;
        }

        if (PlayerPrefs.HasKey("DistanceTraveled"))
        {
            DistanceTraveled = PlayerPrefs.GetInt("DistanceTraveled");
        }
        else
        {
            DistanceTraveled = 0;
        }

        // Leaves only Engines[SelectedEngine] and Cars[CarIndex] active. Both indices must be in
        // range.
        foreach (Transform Engine in Engines)
        {
            Engine.gameObject.SetActive(false);
        }
        Engines[SelectedEngine].gameObject.SetActive(true);

        foreach (Transform Car in Cars)
        {
            Car.gameObject.SetActive(false);
        }
        Cars[CarIndex].gameObject.SetActive(true);

        // BackToMenu needs this reference to show the ad.
        AdController = GameObject.FindGameObjectWithTag("AdController").GetComponent<AdControllerScene>();
    }

    public void FindStationTriggers()
    {
        StationTriggers = GameObject.FindGameObjectsWithTag("StationSpawnTrigger");
    }

    public void StopTrain()
    {
      if (BreakesAdjusted)
      {
          return;
      }

      // Truncates the current speed, e.g. 13.7 becomes 13, for a later StartTrain.
      StopSpeed = (int)SplineCurvy.Speed;

      BreakesAdjusted = true;

      if (!OppositeEngine)
      {
          MySoundManager[SelectedEngine].PlayBreaks();
      }

      Debug.Log("Stop Train");

      // Ends a StartTrain still speeding up.
      StopAllCoroutines();

      // Forward motion brakes toward 0, and reverse motion is pushed back up toward 0. The guard
      // stays set until the braking coroutine ends.
      if (SplineCurvy.Speed > 0)
      {
          StartCoroutine(SlowerBreaksWait());
      }
      else if (SplineCurvy.Speed < 0)
      {
          StartCoroutine(FasterWait());
      }
      else
      {
          // At exactly 0 there is nothing to ramp, so the guard is released immediately.
          BreakesAdjusted = false;
      }
    }

    public void StartTrain()
    {
      if (BreakesAdjusted)
      {
          return;
      }

      BreakesAdjusted = true;

      // StopSpeed only changes when StopTrain runs. Before then it holds its initial value of 5,
      // so StartTrain speeds up. The train goes back to StopSpeed.
      if (StopSpeed > 0)
      {
          // FasterWait stops once speed is no longer below the target, so it can overshoot. From 0
          // with StopSpeed 13 it goes 2, 4, … 12, 14 and ends at 14.
          StartCoroutine(FasterWait(StopSpeed));
      }
      else if (StopSpeed < 0)
      {

          // A negative StopSpeed such as -7 ramps down from 0 through -2, -4, -6 and ends at -8.
          StartCoroutine(SlowerWait(StopSpeed));
      }

      BreakesAdjusted = false;
    }

    /// <summary>
    /// Waits 0.2 s before each 2-unit step. From 6 it goes 4, 2, 0. From 5 it goes 3, 1, then
    /// Update snaps 1 to 0, which ends the loop.
    /// </summary>
    public IEnumerator SlowerBreaksWait()
    {
        while (SplineCurvy.Speed > 0)
        {
            yield return new WaitForSeconds(0.2f);
            GoSlower();
        }
        // Releasing the guard here is what lets StartTrain and StopTrain act again after forward
        // braking.
        BreakesAdjusted = false;
    }


    /// <summary>
    /// Removes 2 speed every 0.25 s until speed is no longer above target (0 unless given).
    /// </summary>
    public IEnumerator SlowerWait(float target = 0)
    {
        // Unlike FasterWait, this loop leaves BreakesAdjusted as it is when it ends.
        while (SplineCurvy.Speed > target)
        {
            yield return new WaitForSeconds(0.25f);
            GoSlower();
        }
    }

    /// <summary>
    /// Adds 2 speed every 0.25 s until speed is no longer below target (0 unless given).
    /// </summary>
    public IEnumerator FasterWait(float target = 0)
    {
        while (SplineCurvy.Speed < target)
        {
            yield return new WaitForSeconds(0.25f);
            GoFaster();
        }
        // Releasing the guard here ends the hold that StopTrain set for reverse motion.
        BreakesAdjusted = false;
    }

    /// <summary>
    /// Runs every Update on the player train, so the door buttons track the speed frame by frame.
    /// </summary>
    public void ToggleInterfaceButtons()
    {
        if (!IsPassengerTrain())
        {
            DoorOpenButton.gameObject.SetActive(false);
            DoorOpenButtonOld.gameObject.SetActive(false);
            return;
        }

        // The door buttons appear only when speed is exactly 0.
        if (SplineCurvy.Speed == 0)
        {
            DoorOpenButton.gameObject.SetActive(true);
            DoorOpenButtonOld.gameObject.SetActive(true);
        }
        else
        {
            if (DoorOpen)
            {
                // GetSpeed truncates toward zero, so a speed strictly between -1 and 1 does not
                // close the doors here.
                if (GetSpeed() > 0 || GetSpeed() < 0)
                {
                    ToggleDoorOpen();
                }
            }

            // Resetting to the open icon means a re-shown button offers opening.
            DoorOpenButton.image.sprite = DoorOpenSprite;
            DoorOpenButtonOld.image.sprite = DoorOpenSprite;

            DoorOpenButton.gameObject.SetActive(false);
            DoorOpenButtonOld.gameObject.SetActive(false);
        }
    }

    public void ToggleDoorOpen()
    {
        // The button sprite always shows the action the next press will take: the close icon while
        // the doors are open.
        DoorOpen = !DoorOpen;

        Debug.Log("Door Open: " + DoorOpen);

        if (!DoorOpen)
        {
            DoorOpenButton.image.sprite = DoorOpenSprite;
            DoorOpenButtonOld.image.sprite = DoorOpenSprite;

            foreach (Animation DoorAnim in DoorAnimations)
            {
                // Enumerating an Animation yields its AnimationStates. A speed of -1 plays the
                // door clips backwards to close them, and 1 plays them forward to open.
                foreach (AnimationState state in DoorAnim.GetComponent<Animation>())
                {
                    state.speed = -1;
                }

                DoorAnim.Play();
            }
        }
        else
        {
            DoorOpenButton.image.sprite = DoorCloseSprite;
            DoorOpenButtonOld.image.sprite = DoorCloseSprite;

            foreach (Animation DoorAnim in DoorAnimations)
            {
                foreach (AnimationState state in DoorAnim.GetComponent<Animation>())
                {
                    state.speed = 1;
                }

                DoorAnim.Play();
            }

        }
    }

    public bool IsPassengerTrain()
    {
        return true;
    }

    /// <summary>
    /// The player train must be exactly stopped with its doors open, while the opposite train skips
    /// both checks. It returns true when any station trigger is within 10 units, e.g. 9.5 units
    /// gives true and 10.01 gives false. An empty trigger array gives false.
    /// </summary>
    public bool SpawnPassenger()
    {
        if (!IsOppositeTrain && SplineCurvy.Speed != 0)
        {
            return false;
        }

        if (!IsPassengerTrain())
        {
            return false;
        }

        if (!DoorOpen && !IsOppositeTrain)
        {
            return false;
        }

        float MaxDistance = 10f;

        if (StationTriggers.Length > 0)
        {
            foreach (GameObject Trigger in StationTriggers)
            {
                float DistanceFromSpawn =
                Vector3.Distance(this.transform.position, Trigger.transform.position);

                if (DistanceFromSpawn <= MaxDistance)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Truncates toward zero: 3.9 gives 3 and -3.9 gives -3.
    /// </summary>
    public int GetSpeed()
    {
      return (int)SplineCurvy.Speed;
    }

    /// <summary>
    /// Engines 8, 9 and 10 are the ones ChangeEngines gives a tender, and CartSpacer uses this to
    /// insert the tender gap.
    /// </summary>
    public bool GetTenderActive()
    {
        if (SelectedEngine == 8 || SelectedEngine == 9 || SelectedEngine == 10)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only engines 0 and 1 have wheel animations handled here. Speed 0 freezes every state.
    /// </summary>
    public void StopWheelAnimations()
    {
        if (SelectedEngine != 0 && SelectedEngine != 1)
        {
            return;
        }

        foreach (GameObject Anim in TrainAnimations)
        {
            foreach (AnimationState state in Anim.GetComponent<Animation>())
            {
                state.speed = 0;
            }
        }
    }

    public void AdjustAnimationSpeed()
    {
        if (SelectedEngine != 0 && SelectedEngine != 1)
        {
            return;
        }

        // Engine 1 drives an Animator on TrainAnimations[1] at speed/7, e.g. speed 14 gives 2.
        if(SelectedEngine == 1)
        {
            TrainAnimations[1].GetComponent<Animator>().speed = SplineCurvy.Speed / 7f;
            return;
        }

        // For engine 0 each Animation state plays at speed/5, e.g. speed 10 gives 2, and a
        // negative speed plays the clip backwards.
        foreach (GameObject Anim in TrainAnimations)
        {
            foreach (AnimationState state in Anim.GetComponent<Animation>())
            {
                if (SelectedEngine == 0)
                {
                    state.speed = SplineCurvy.Speed / 5f;
                }
                else
                if (SelectedEngine == 3)
                {
                    state.speed = SplineCurvy.Speed / 20f;
                }
                else
                if (SelectedEngine == 14)
                {
                    state.speed = SplineCurvy.Speed / 20f;
                }
                else
                {
                    state.speed = SplineCurvy.Speed / 1.4f;
                }
            }
        }
    }

    /// <summary>
    /// Only the two walkers and max take part. The follower sits max − 0.15 behind the leader, e.g.
    /// a leader at 250 with max 7.7 puts it at 242.55.
    /// </summary>
    public void CartDistance(Transform leader, Transform follower, SplineWalkerDistance followerWalker, SplineWalkerDistance leaderWalker, float max)
    {
        followerWalker.Distance = leaderWalker.Distance - (max - 0.15f);
    }

    public void CartSpacer()
    {
        // Below a lead distance of 100 no spacing is applied. The carts then move only at the
        // shared speed, keeping whatever gaps they already have.
        if (SplineCurvy.Distance < 100)
        {
            return;
        }

        float Max = 0;

        // With a tender, the tender sits 8.65 behind the lead and the first cart sits behind the
        // tender by a per-engine gap.
        if (GetTenderActive())
        {
            Max = 8.8f;

            CartDistance(transform, TenderTransform, TenderController, SplineCurvy, Max);

            if (SelectedEngine == 24)
            {
                Max = 9.9f;
            }
            else
            if (SelectedEngine == 42)
            {
                Max = 9.9f;
            }
            else
            if (SelectedEngine == 25)
            {
                Max = 5.4f;
            }
            else
            if (SelectedEngine == 12)
            {
                Max = 5.2f;
            }
            else
            if (SelectedEngine == 17)
            {
                Max = 8.4f;
            }
            else
            if (SelectedEngine == 28)
            {
                Max = 9.8f;
            }
            else
            if (SelectedEngine == 30)
            {
                Max = 2f;
            }
            else
            if (SelectedEngine == 31)
            {
                Max = 11.5f;
            }
            else
            if (SelectedEngine == 33)
            {
                Max = 3.1f;
            }
            else
            if (SelectedEngine == 34)
            {
                Max = 2.8f;
            }
            else
            if (SelectedEngine == 35)
            {
                Max = 3.1f;
            }
            else
            if (SelectedEngine == 41)
            {
                Max = 8.2f;
            }
            else
            if (SelectedEngine == 46)
            {
                Max = 1.5f;
            }
            else
            {
                // Engines 8, 9 and 10 land here, putting the first cart 3.95 behind the tender.
                Max = 4.1f;
            }

            CartDistance(TenderTransform, CartTransforms[0], Carts[0], TenderController, Max);
        }
        else
        {
            // With no tender, the first cart sits 8.65 behind the lead.
            Max = 8.8f;
            CartDistance(transform, CartTransforms[0], Carts[0], SplineCurvy, Max);
        }

        // Each further cart sits 7.55 behind the one before; engine 43 uses 4.85 for the second
        // cart. With the lead at 200 and no tender, the carts sit at 191.35, 183.8, 176.25, and so
        // on.
        if (SelectedEngine == 43)
        {
            CartDistance(CartTransforms[0], CartTransforms[1], Carts[1], Carts[0], 5);
        }
        else
        {
            CartDistance(CartTransforms[0], CartTransforms[1], Carts[1], Carts[0], 7.7f);
        }

        CartDistance(CartTransforms[1], CartTransforms[2], Carts[2], Carts[1], 7.7f);
        CartDistance(CartTransforms[2], CartTransforms[3], Carts[3], Carts[2], 7.7f);
        CartDistance(CartTransforms[3], CartTransforms[4], Carts[4], Carts[3], 7.7f);
        CartDistance(CartTransforms[4], CartTransforms[5], Carts[5], Carts[4], 7.7f);

        // The seventh and eighth carts are spaced only when CartTransforms has that many entries.
        if (CartTransforms.Length > 6)
        {
            CartDistance(CartTransforms[5], CartTransforms[6], Carts[6], Carts[5], 7.7f);
        }

        if (CartTransforms.Length > 7)
        {
            CartDistance(CartTransforms[6], CartTransforms[7], Carts[7], Carts[6], 7.7f);
        }
    }

    /// <summary>
    /// The cap is tested before the 2 is added, so the speed can exceed it once: with TopSpeed 40
    /// it goes 38, 40, 42 and then stops rising.
    /// </summary>
    public void GoFaster()
    {
        float TopSpeed = 40;

        if (RealSpeed && TrainInformation != null)
        {
            TopSpeed = TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed;
        }

        if (SplineCurvy.Speed <= TopSpeed)
        {
            SplineCurvy.Speed = SplineCurvy.Speed + 2;

            // The tender and every cart get the same speed, so their gaps hold between CartSpacer
            // passes.
            TenderController.Speed = SplineCurvy.Speed;

            foreach (SplineWalkerDistance CartWalker in Carts)
            {
                CartWalker.Speed = SplineCurvy.Speed;
            }

            // PlayEngineSound also starts or stops the wheel animations, depending on whether the
            // speed is 0.
            PlayEngineSound();
            RegulateBottomSteam();
        }
    }

    public void GoSlower()
    {
       // The default step matches GoFaster's 2.
       GoSlower(2);
    }

    public void GoSlower(float amount)
    {
        float TopSpeed = -40;

        if (RealSpeed && TrainInformation != null)
        {
            TopSpeed = TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed * -1;
        }

        // Mirrors GoFaster with a negative cap: -38, -40, -42, then no further change.
        if (SplineCurvy.Speed >= TopSpeed)
        {
            SplineCurvy.Speed = SplineCurvy.Speed - amount;

            TenderController.Speed = SplineCurvy.Speed;

            foreach (SplineWalkerDistance CartWalker in Carts)
            {
                CartWalker.Speed = SplineCurvy.Speed;
            }

            PlayEngineSound();
            RegulateBottomSteam();
        }
    }

    /// <summary>
    /// Each view switch turns off the station camera and resets through HideCabs, which re-enables
    /// CameraMain outside the subway. It then swaps the chosen camera for the main one.
    /// </summary>
    public void ToggleRearView()
    {
        if (StationCamera1 != null)
        {
            StationCamera1.gameObject.SetActive(false);
        }

        HideCabs();

        CameraRear.gameObject.SetActive(true);
        CameraMain.gameObject.SetActive(false);
    }

    public void ToggleGroundView()
    {
        if (StationCamera1 != null)
        {
            StationCamera1.gameObject.SetActive(false);
        }

        HideCabs();

        GroundCamera.gameObject.SetActive(true);
        CameraMain.gameObject.SetActive(false);
    }

    public void ToggleCoachCabView(bool Modern)
    {
        if (StationCamera1 != null)
        {
            StationCamera1.gameObject.SetActive(false);
        }

        HideCabs();

        // Shows the inside camera belonging to the current engine index.
        InsideCameras[SelectedEngine].gameObject.SetActive(true);
        CameraMain.gameObject.SetActive(false);
    }
    public void ChangeEnginesSubway()
    {
    }

    /// <summary>
    /// Muffles the current engine's sound while inside. Going inside turns the main camera off and
    /// the engine's inside camera on. Going outside restores the main camera only when not in the
    /// subway.
    /// </summary>
    public void ToggleInsiteCabView(bool inside)
    {
        if (inside)
        {
            MySoundManager[SelectedEngine].Muffled = true;
        }
        else
        {
            MySoundManager[SelectedEngine].Muffled = false;
        }

        if (StationCamera1 != null)
        {
            StationCamera1.gameObject.SetActive(false);
        }
        
        HideCabs();

        if (!inside)
        {
            HideCabs();

            if (!Subway)
            {
                CameraMain.gameObject.SetActive(true);
            }
        }
        else
        {
            CameraMain.gameObject.SetActive(false);
            InsideCameras[SelectedEngine].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Score and DistanceTraveled are truncated to ints when saved, e.g. 12.8 is saved as 12. The
    /// ad is shown after the prefs are saved.
    /// </summary>
    public void BackToMenu()
    {
        PlayerPrefs.SetInt("Score", (int)Score);
        PlayerPrefs.SetInt("DistanceTraveled", (int)DistanceTraveled);
        PlayerPrefs.SetInt("Crashes", Crashes);
        PlayerPrefs.SetString("LevelRequested", "MainMenu");
        PlayerPrefs.Save();
        AdController.ShowAd();
    }

    /// <summary>
    /// ToggleInsiteCabView(false) unmutes the engine and may turn the main camera on, so the main
    /// camera is switched off again afterwards.
    /// </summary>
    public void TopCameraView()
    {
        if (!IsOppositeTrain)
        {
            HideCabs();
            ToggleInsiteCabView(false);

            if (StationCamera1 != null)
            {
                StationCamera1.gameObject.SetActive(false);
            }

            if (CameraMain != null)
            {
                CameraMain.gameObject.SetActive(false);
            }

            TopCamera.gameObject.SetActive(true);
        }
    }

    public void FrontCameraView()
    {
        if (!IsOppositeTrain)
        {
            // Read before HideCabs turns the front camera off.
            bool FrontOn = !Subway && FrontCamera.gameObject.activeInHierarchy;

            HideCabs();
            ToggleInsiteCabView(false);

            if (StationCamera1 != null)
            {
                StationCamera1.gameObject.SetActive(false);
            }

            if (!Subway || !FrontCamera.gameObject.activeInHierarchy)
            {
                // Toggles the view: if the front camera was on, this goes back to the main camera;
                // otherwise it turns the main camera off and the front camera on.
                if (FrontOn)
                {
                    if (CameraMain != null)
                    {
                        CameraMain.gameObject.SetActive(true);
                    }

                    FrontCamera.gameObject.SetActive(false);
                }
                else
                {
                    if (CameraMain != null)
                    {
                        CameraMain.gameObject.SetActive(false);
                    }
                    FrontCamera.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Time.deltaTime returns the fixed step here. Each step adds deltaTime × speed × 0.000277778 ×
    /// 6, so speed 30 for one second adds about 0.05. Reverse speed subtracts.
    /// </summary>
    public void FixedUpdate()
    {
        try
        {
            Score += (Time.deltaTime * 0.000277778f * SplineCurvy.Speed)*6;
            DistanceTraveled += (Time.deltaTime * 0.000277778f * SplineCurvy.Speed)*6;
        }
        catch ( System.Exception Exmessage)
        {
            Debug.Log(Exmessage.Message);
        }
    }

    public void Update()
    {
        Debug.Log("Speed: " + SplineCurvy.Speed);

        // Braking from an odd speed ends at 1, e.g. 5, 3, 1. Snapping it to 0 lets the stop-only
        // logic (door buttons, passenger spawning, brake loop end) see a stop.
        if (SplineCurvy.Speed == 1)
        {
            SplineCurvy.Speed = 0;
        }

        AdjustAnimationSpeed();

        CartSpacer();

        if (!IsOppositeTrain)
        {
            ToggleInterfaceButtons();
        }
        else
        {
            // Sets the index one below the player's because ChangeEngines increments it. A player
            // on 5 gives 4, which becomes 5; a player on 0 gives -1, which becomes 0.
            if (OppositeEngine.SelectedEngine != SelectedEngine)
            {
                SelectedEngine = OppositeEngine.SelectedEngine - 1;
                ChangeEngines();
            }
        }
    }

    public void PlayBell()
    {
        MySoundManager[SelectedEngine].PlayBell();
    }

    /// <summary>
    /// activeInHierarchy is also false under an inactive parent. In that case ShowCars still calls
    /// SetActive(true), while HideCars leaves the object as it is.
    /// </summary>
    public void HideCars(Transform[] CarsHide)
    {
        for (int i = 0, imax = CarsHide.Length; i < imax; i++)
        {
            if (CarsHide[i].gameObject.activeInHierarchy)
            {
                CarsHide[i].gameObject.SetActive(false);
            }
        }
    }

    public void ShowCars(Transform[] CarsShow)
    {
        for (int i = 0, imax = CarsShow.Length; i < imax; i++)
        {
            if (!CarsShow[i].gameObject.activeInHierarchy)
            {
                CarsShow[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Index 26 is skipped unless the engine is 38. With 27 cars, stepping from 25 goes to 26,
    /// skips to 27, then wraps to 0. The first wrap per instance awards one Score point.
    /// </summary>
    public void ChangeCars()
    {
        CarIndex++;

        if (CarIndex == 26 && SelectedEngine != 38)
        {
            CarIndex++;
        }

        if (CarIndex > Cars.Length - 1)
        {
            CarIndex = 0;
            if (!CarScoreEarned)
            {
                CarScoreEarned = true;
                Score++;
            }
        }

        foreach (Transform Car in Cars)
        {
            Car.gameObject.SetActive(false);
        }
        Cars[CarIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// Applies a far clip plane of 600 to the front, station and inside cameras on the player train
    /// only.
    /// </summary>
    public void IncreaseViewDistance()
    {
        if (!IsOppositeTrain)
        {
            FrontCamera.farClipPlane = 600;

            if (StationCamera1 != null)
            {
                StationCamera1.farClipPlane = 600;
            }

            foreach (Camera Cam in InsideCameras)
            {
                Cam.farClipPlane = 600;
            }
        }
    }

    /// <summary>
    /// Turns off the inside, ground, front and top cameras, and re-enables the main camera outside
    /// the subway.
    /// </summary>
    public void HideCabs()
    {
        if (!IsOppositeTrain)
        {
            try
            {
                foreach (Camera Cam in InsideCameras)
                {
                    Cam.gameObject.SetActive(false);
                }

                GroundCamera.gameObject.SetActive(false);
                FrontCamera.gameObject.SetActive(false);
                TopCamera.gameObject.SetActive(false);

                if (!Subway)
                {
                    CameraMain.gameObject.SetActive(true);
                }

                // GetComponentsInChildren skips inactive objects by default. Only leaf transforms
                // (no children) are turned off, so AllCabs itself and the grouping nodes stay
                // active.
                Transform[] componentsInChildren = AllCabs.GetComponentsInChildren<Transform>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    if (componentsInChildren[i] != AllCabs && componentsInChildren[i].childCount == 0)
                    {
                        componentsInChildren[i].gameObject.SetActive(false);
                    }
                }
            } catch(UnityException exp)
            {
                Debug.Log(exp);
            }
        }
    }

    public void Cleanup()
    {
        // Unloads assets no longer referenced, then forces a full managed collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void ChangeEngines()
    {
        foreach (Transform Engine in Engines)
        {
            Engine.gameObject.SetActive(false);
        }

        foreach (Transform tender in Tenders)
        {
            tender.gameObject.SetActive(false);
        }

        // Wraps past the last engine to 0. The first wrap per instance awards one Score point.
        SelectedEngine++;

        if (SelectedEngine > Engines.Length - 1)
        {
            SelectedEngine = 0;
            if (!EngineScoreEarned)
            {
                EngineScoreEarned = true;
                Score++;
            }
        }

        // Running at or above the new engine's top speed drops the speed to 4 below it, e.g. speed
        // 40 with top 30 gives 26.
        if (SplineCurvy.Speed >= TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed)
        {
            SplineCurvy.Speed = TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed - 4;
        }
               
        foreach (Transform tender in Tenders)
        {
            tender.gameObject.SetActive(false);
        }

        if (SelectedEngine == 8)
        {
            Tenders[0].gameObject.SetActive(true);
            // The tender walker follows the lead's spline, so CartSpacer's distance offsets refer
            // to the same curve.
            TenderController.Spline = SplineCurvy.Spline;
        }
        else
        if (SelectedEngine == 9)
        {
            Tenders[1].gameObject.SetActive(true);
            TenderController.Spline = SplineCurvy.Spline;
        }
        else
        if (SelectedEngine == 10)
        {
            Tenders[2].gameObject.SetActive(true);
            TenderController.Spline = SplineCurvy.Spline;
        }

        Engines[SelectedEngine].gameObject.SetActive(true);
        // ChangeCars increments the index first, so the engine ends on its MyCarIndex car. The
        // exception is MyCarIndex 26 on engines other than 38, which moves on to 27 or wraps.
        CarIndex = TrainInformation.TrainInformation[SelectedEngine].MyCarIndex - 1;
        ChangeCars();

        // Forward over-speed was already lowered above, so this mainly catches reverse speed: -45
        // with top 30 becomes -30.
        if (!IsOppositeTrain)
        {
            if (SplineCurvy.Speed > TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed)
            {
                SplineCurvy.Speed = TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed;
            }
            else
            if (SplineCurvy.Speed < TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed * -1)
            {
                SplineCurvy.Speed = TrainInformation.TrainInformation[SelectedEngine].CurvyTopSpeed * -1;
            }
        }
        PlayEngineSound();
        RegulateBottomSteam();

        // PlayEngineSound returns early on the opposite train, so this is where that train's
        // animations stop at zero speed.
        if (SplineCurvy.Speed == 0)
        {
            StopTrainAnimations();
        }
	}

    public void StopTrainAnimations()
    {
        foreach (GameObject Anim in TrainAnimations)
        {
            Anim.GetComponent<Animation>().Stop();
        }

        // Engine 1 also has an Animator on TrainAnimations[1] that Animation.Stop does not affect,
        // so its speed is zeroed as well.
        if (SelectedEngine == 1)
            TrainAnimations[1].GetComponent<Animator>().speed = 0;
    }

    public void StartTrainAnimations()
    {
        foreach (GameObject Anim in TrainAnimations)
        {
            Anim.GetComponent<Animation>().Play();
        }

        if (SelectedEngine == 1)
            TrainAnimations[1].GetComponent<Animator>().speed = 1;
    }

    public void RegulateBottomSteam()
    {

        // Steam is always off in the scene named "KidsScene".
        if (Application.loadedLevelName == "KidsScene")
        {
            BottomSteam.gameObject.SetActive(false);
            return;
        }

        // Steam shows only while |speed| is at most 6, e.g. 6 allows it and 8 hides it, and only
        // when the engine's Steam flag is set.
        if (SplineCurvy.Speed > 6 || SplineCurvy.Speed < -6)
        {
            BottomSteam.gameObject.SetActive(false);
        }
        else
            if (!IsOppositeTrain)
        {
            if (TrainInformation.TrainInformation[SelectedEngine].Steam)
            {
                BottomSteam.gameObject.SetActive(true);
            }
            else
            {
                BottomSteam.gameObject.SetActive(false);
            }
        }
        else if (OppositeEngine.TrainInformation.TrainInformation[SelectedEngine].Steam)
        {
            BottomSteam.gameObject.SetActive(true);
        }
        else
        {
            BottomSteam.gameObject.SetActive(false);
        }
    }

    public void PlayEngineSound()
    {
        if (IsOppositeTrain)
        {
            return;
        }

        EngineInfo Einfo;

        if (TrainInformation != null)
        {
            Einfo = TrainInformation.TrainInformation[SelectedEngine];
        }
        else
        {
            // Falls back to OppositeEngine's engine table when this train has none.
            Einfo = OppositeEngine.TrainInformation.TrainInformation[SelectedEngine];
        }

        // The sound manager gets both the current speed and the engine's top speed.
        MySoundManager[SelectedEngine].PlayEngineSound(SplineCurvy.Speed, Einfo.CurvyTopSpeed);

        if (SplineCurvy.Speed == 0f)
        {
            StopTrainAnimations();
        }
        else
        {
            StartTrainAnimations();
        }
    }

    public void PlayHorn()
    {
        // Uses the sound manager belonging to the current engine index, as PlayBell does.
        MySoundManager[SelectedEngine].PlayHorn();
    }
}
