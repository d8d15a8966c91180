/*
 * Drives the train's on-screen controls each frame: a speed slider the train is stepped toward,
 * plus engine, car, camera, weather and light toggles and the keyboard and controller bindings for
 * them. Update reads input and keeps the slider range and colours in step with the selected
 * engine. It also starts SliderFaster or SliderSlower to move Train.SplineCurvy.Speed one GoFaster
 * or GoSlower step toward the slider, and switches cameras when the train passes the subway
 * entrance or exit. The slider value, StopSpeed and BreaksOn are shared between braking,
 * stop/start and the stepping coroutines. WeatherText doubles as the weather state, and the
 * canvases hide after five seconds without mouse or axis input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class GUIController : MonoBehaviour
{

	/// <summary>
	/// Set while a SliderFaster or SliderSlower coroutine is pending, so Update runs at most one
	/// speed step at a time.
	/// </summary>
	bool Waiting;

	/// <summary>
	/// Last nonzero slider value, truncated to int, saved by StopTrain and Breaks and put back on
	/// the slider when the train restarts.
	/// </summary>
	private int StopSpeed;

	private bool BreakesAdjusted;

	/// <summary>
	/// While true, Update stops the wheel animations every frame and SliderSlower uses its shortest
	/// step delay; Update clears it once the slider is moved off zero.
	/// </summary>
	public bool BreaksOn;

	GameObject SunLight;

	bool SliderEnabled;

	public TrainController Train;

	float Goodvalue = 3f;

	public bool GUIOn;

	public GameObject MyCanvas;

	public GameObject MyCanvasNew;

	public GameObject MyCanvasShared;

	public Material dayMaterial;

	public Material nightMaterial;

	public Material rainMaterial;

	public Transform Rain;

	public GameObject[] DayTimeWater;

	public GameObject[] NightTimeWater;

	public GameObject[] RainObjects;

	public Color FogDayColor;

	public Color FogNightColor;

	public Light[] SpotLights;

	public Text WeatherText;

	public Text LightsText;

	public Text CameraText;

	public Text CarsText;

	public Text EngineText;

	public Text MenuText;

	public Text CurrentTime;

	public Slider SpeedSlider;

	public GameObject WeatherButton;

	public GameObject CarsButton;

	public GameObject ButtonSpeed;

	/// <summary>
	/// Child images of the speed slider, recoloured by the sign of its value; the one named Handle
	/// keeps its own colour.
	/// </summary>
	Image[] images;

	public Color32 SliderPositiveColor;

	public Color32 SliderNegativeColor;

	public Color32 SliderNeutralColor;

	public GameObject[] Wipers;

	void Start()
	{

		GUIOn = true;

		ShowInterface();

		SunLight = GameObject.FindGameObjectWithTag("SunLight");

		DayTimeWater = GameObject.FindGameObjectsWithTag("WaterDay");
		NightTimeWater = GameObject.FindGameObjectsWithTag("WaterNight");

		WeatherText.text = "Day";

		CameraText.text = "Outside";

		CarsText.text = "Cars";

		EngineText.text = "Engine";

		MenuText.text = "Menu";

		LightsText.text = "Lights";

		// A scene that starts in the subway presets index 0 so ChangeCamera, which increments
		// first, activates camera 1 when AllCameras has at least two entries.
		if (Train.Subway == true)
		{

			Train.TrainCameraIndex = 0;

			ChangeCamera();

		}

		images = SpeedSlider.gameObject.GetComponentsInChildren<Image>();

		SliderEnabled = true;

		// A saved StartStopped of "True" starts with the slider at 0, so Update will not step the
		// train up to speed.
		if (SliderEnabled == true && PlayerPrefs.HasKey("StartStopped") == true)
		{

			string Stopped = PlayerPrefs.GetString("StartStopped");

			if (Stopped == "True")
			{

				SpeedSlider.value = 0f;

			}
		}

		// These assignments replace any colours set on the component.
		SliderPositiveColor = new Color32(7, 179, 149, 255);

		SliderNegativeColor = new Color32(236, 104, 115, 255);

		SliderNeutralColor = new Color32(145, 161, 184, 255);

		// Rain props and wipers start hidden; the Rain object itself is not touched here.
		foreach (var go in RainObjects)
		{
			go.SetActive(false);
		}

		foreach (var go in Wipers)
		{
			go.SetActive(false);
		}
	}

	void ShowInterface()
	{

		// A missing NewInterface key or a value of 1 shows the new canvas, any other value shows
		// the old one, and the shared canvas is shown in every case.
		if (PlayerPrefs.HasKey("NewInterface") == true)
		{

			if (PlayerPrefs.GetInt("NewInterface") == 1)
			{

				MyCanvasNew.GetComponent<Canvas>().enabled = true;

				MyCanvasShared.GetComponent<Canvas>().enabled = true;

				MyCanvas.GetComponent<Canvas>().enabled = false;

			}
			else {

				MyCanvas.GetComponent<Canvas>().enabled = true;

				MyCanvasShared.GetComponent<Canvas>().enabled = true;

				MyCanvasNew.GetComponent<Canvas>().enabled = false;

			}

		}
		else {

			MyCanvasNew.GetComponent<Canvas>().enabled = true;

			MyCanvasShared.GetComponent<Canvas>().enabled = true;

			MyCanvas.GetComponent<Canvas>().enabled = false;

		}

	}

	void Awake()
	{

	}

	void Update()
	{

		CurrentTime.text = DateTime.Now.ToLongTimeString();

		if (BreaksOn == true)
		{

			Train.StopWheelAnimations();

		}

		// Rain
		if (Train.Subway == true)
		{


			// Inside the subway the rain props and wipers are hidden without changing the Rain
			// object, so they come back when the train leaves the subway.
			if (Rain.gameObject.activeInHierarchy == true)
			{

				foreach (var go in RainObjects)
				{
					go.SetActive(false);
				}

				foreach (var go in Wipers)
				{
					go.SetActive(false);
				}

			}
		}
		else {

			if (Rain.gameObject.activeInHierarchy == true)
			{

				foreach (var go in RainObjects)
				{
					go.SetActive(true);
				}

				foreach (var go in Wipers)
				{
					go.SetActive(true);
				}

			}

		}


		// The slider and the speed button replace each other; moving the slider off 0 ends
		// braking.
		if (SliderEnabled == true)
		{
			SpeedSlider.gameObject.SetActive(true);

			ButtonSpeed.gameObject.SetActive(false);

			if (SpeedSlider.value != 0f)
			{

				BreaksOn = false;

			}
		}
		else {

			ButtonSpeed.gameObject.SetActive(true);

			SpeedSlider.gameObject.SetActive(false);

		}

		// GUIOffCount keeps at most one hide timer running; while the GUI is on, a new one starts
		// on the frame after the last one finishes.
		if (GUIOn == true && GUIOffCount < 1)
		{

			StartCoroutine(TurnGUIOff());

		}

		// The slider spans minus to plus the selected engine's CurvyTopSpeed, negative meaning
		// reverse, and is reset every frame so an engine change applies at once. Example: a top
		// speed of 40 gives -40 to 40.
		float SliderMin = Train.TrainInformation.TrainInformation[Train.SelectedEngine].CurvyTopSpeed * -1;

		float SliderMax = Train.TrainInformation.TrainInformation[Train.SelectedEngine].CurvyTopSpeed;

		SpeedSlider.minValue = SliderMin;

		SpeedSlider.maxValue = SliderMax;

		// Values within 2 of zero snap to 0 as a dead zone: 1.5 or -2 become 0, while 2.1 stays.
		if (SpeedSlider.value <= 2f && SpeedSlider.value > 0f)
		{

			SpeedSlider.value = 0f;

		}

		if (SpeedSlider.value >= -2f && SpeedSlider.value < 0f)
		{

			SpeedSlider.value = 0f;

		}

		foreach (Image image in images)
		{

			if (image.name != "Handle")
			{

				if (SpeedSlider.value == 0f)
				{
					image.color = SliderNeutralColor;
				}

				if (SpeedSlider.value > 0f)
				{
					image.color = SliderPositiveColor;
				}

				if (SpeedSlider.value < 0f)
				{
					image.color = SliderNegativeColor;
				}


			}

		}

		// Control Speed with SpeedSlider

		if (SpeedSlider.gameObject.activeInHierarchy == true)
		{

			// At most one step is scheduled per frame and the coroutine waits before taking it, so
			// the train approaches the target one GoFaster or GoSlower at a time.
			if (Train.SplineCurvy.Speed < SpeedSlider.value)
			{
				if (Waiting == false)
				{
					StartCoroutine(SliderFaster());
				}
			}
			else if (Train.SplineCurvy.Speed > SpeedSlider.value)
			{
				if (Waiting == false)
				{

					StartCoroutine(SliderSlower());

				}
			}

		}

		// Subway

		if (Train.SubwayStart != null)
		{

			// Within 10 units of SubwayStart while moving forward (speed 0 or more) the train
			// enters the subway, and near SubwayExit it leaves; in reverse the two points swap
			// roles.
			float DistanceBeforeSubway = Vector3.Distance(Train.transform.position, Train.SubwayStart.position);

			float DistanceOffSubway = Vector3.Distance(Train.transform.position, Train.SubwayExit.position);

			if (Train.SplineCurvy.Speed >= 0f)
			{
				if (DistanceBeforeSubway <= 10f)
				{

					Train.Subway = true;

					// Index 0 plus ChangeCamera's increment activates camera 1; index 6 activates
					// camera 7, or camera 0 when AllCameras has seven or fewer entries.
					Train.TrainCameraIndex = 0;

					ChangeCamera();

				}
				else if (DistanceOffSubway <= 10f)
				{

					Train.Subway = false;

					Train.TrainCameraIndex = 6;

					ChangeCamera();

				}
			}
			else {


				if (DistanceOffSubway <= 10f)
				{

					Train.Subway = true;

					Train.TrainCameraIndex = 0;

					ChangeCamera();

				}
				else if (DistanceBeforeSubway <= 10f)
				{

					Train.Subway = false;

					Train.TrainCameraIndex = 6;

					ChangeCamera();

				}

			}


		}
		else {

			// With no subway markers, a train flagged as in the subway may only use cameras 0, 4
			// and 5, or 1 when CarIndex is 31, 32 or 2. Any other index is stepped forward,
			// wrapping from past 6 to 0, until it reaches one. Example: index 2 with CarIndex 7
			// goes to 3, then 4. Only the index changes; no camera is activated here.
			if (Train.TrainCameraIndex != 4 && Train.TrainCameraIndex != 0 && Train.TrainCameraIndex != 5)
			{

				if (Train.TrainCameraIndex == 1 && (Train.CarIndex == 31 || Train.CarIndex == 32 || Train.CarIndex == 2)) { } else {

					if (Train.Subway == true)
					{

						do
						{

							Train.TrainCameraIndex++;

							if (Train.TrainCameraIndex > 6)
							{

								Train.TrainCameraIndex = 0;

							}

						}
						while (Train.TrainCameraIndex != 4 && Train.TrainCameraIndex != 0 && Train.TrainCameraIndex != 5 && (Train.TrainCameraIndex != 1 || (Train.CarIndex != 31 && Train.CarIndex != 32 && Train.CarIndex != 2)));

					}

				} 

			}

		}

		// Keyboard and mouse turn on GUI

		if (Input.GetMouseButtonDown(0))
		{

			// Clicks and axis values beyond 0.1 either way count as activity.
			IngoreGUIOff = true;

			GUIOn = true;

		}
		else if (Mathf.Abs(Input.GetAxis("Mouse X")) > 0.1f)
		{

			IngoreGUIOff = true;

			GUIOn = true;

		}
		else if (Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.1f)
		{

			IngoreGUIOff = true;

			GUIOn = true;

		}
		else if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f)
		{

			IngoreGUIOff = true;

			GUIOn = true;

		}
		else if (Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f)
		{

			IngoreGUIOff = true;

			GUIOn = true;

		}

		// While the GUI is on, the canvas choice is re-read from PlayerPrefs every frame, so a
		// changed NewInterface applies at once; when it is off, all three canvases are hidden.
		if (GUIOn == true)
		{

			ShowInterface();

		}
		else {

			MyCanvas.GetComponent<Canvas>().enabled = false;

			MyCanvasNew.GetComponent<Canvas>().enabled = false;

			MyCanvasShared.GetComponent<Canvas>().enabled = false;

		}

		// N switches between the night and day skyboxes; any other skybox, such as the rain one,
		// is left as it is.
		if (Input.GetKeyDown(KeyCode.N))
		{

			if (RenderSettings.skybox == dayMaterial)
			{

				Night();

			}
			else if (RenderSettings.skybox == nightMaterial)
			{
				Day();

				// Day picks the rain skybox when Rain is inactive, so the dry day skybox and no
				// fog are forced here.
				RenderSettings.skybox = dayMaterial;

				RenderSettings.fog = false;
			}

		}

		// Weather and car changes are unavailable in the subway.
		if (Train.Subway == true)
		{
			WeatherButton.SetActive(false);

			CarsButton.SetActive(false);
		}
		else {

			WeatherButton.SetActive(true);

			CarsButton.SetActive(true);

		}

		// The keyboard is read every frame, the controller only on the polls below.
		CaptureKeyboard();

		// The controller is polled every 0.1 s. GetButton reads held state, so holding a speed, horn,
		// bell or menu button repeats its action up to ten times a second; toggles act once a press.
		if (ControllerWaiting == false)
		{

			StartCoroutine(SlowCaptureController());

		}

	}

	/// <summary>
	/// True while a controller poll is pending, so only one SlowCaptureController runs at a time.
	/// </summary>
	bool ControllerWaiting;

	/// <summary>
	/// Names of controls found held on the previous poll, used by ControlPressed to detect new
	/// presses.
	/// </summary>
	HashSet<string> ControlsHeld = new HashSet<string>();

	/// <summary>
	/// True on the first poll that finds the control held, then not again until a poll finds it released.
	/// </summary>
	bool ControlPressed(string control, bool held)
	{

		if (held == false)
		{

			ControlsHeld.Remove(control);

			return false;

		}

		// Add returns false when the name is already present, so a held button fires on its first
		// poll only: held, held, released, held gives true, false, false, true.
		return ControlsHeld.Add(control);

	}

	IEnumerator SlowCaptureController()
	{

		ControllerWaiting = true;

		yield return new WaitForSeconds(.1f);

		ControllerWaiting = false;

		// The wait comes before the read, so each poll reads input 0.1 s after it was scheduled.
		CaptureController();


	}

	void CaptureController()
	{

		if (ControlPressed("Fire1", Input.GetButton("Fire1")))
		{

			ChangeEngine();

		}

		if (ControlPressed("Fire2", Input.GetButton("Fire2")))
		{

			ChangeCars();

		}

		if (Input.GetButton("Fire3"))
		{

			PlayHorn();

		}

		if (Input.GetButton("Fire4"))
		{

			PlayBell();

		}

		if (Input.GetButton("Fire5"))
		{

			Train.GoSlower();

			// The slider is set to the train's new speed so Update does not step it back toward
			// the old target.
			SpeedSlider.value = Train.SplineCurvy.Speed;

		}

		if (Input.GetButton("Fire6"))
		{

			Train.GoFaster();

			SpeedSlider.value = Train.SplineCurvy.Speed;

		}

		if (Input.GetButton("Fire7"))
		{

			BackToMenu();


		}

		if (ControlPressed("Fire9", Input.GetButton("Fire9")))
		{

			Breaks();

		}

		// Stick deflection past ±0.5 acts like a button press: once, until the stick comes back.
		if (ControlPressed("Vertical3+", Input.GetAxis("Vertical3") > .5f))
		{

			ChangeCamera();

		}

		if (ControlPressed("Vertical3-", Input.GetAxis("Vertical3") < -.5f))
		{

			ToggleWeather();


		}

		if (ControlPressed("Horizontal3-", Input.GetAxis("Horizontal3") < -.5f))
		{

			ToggleLights();

		}

	}

	void CaptureKeyboard()
	{

		// Back to Menu

		if (Input.GetKeyDown(KeyCode.Escape))
		{

			BackToMenu();


		}

		// Stop Train

		if (Input.GetKeyDown("space"))
		{

			// The chain below is else-if, so only the first matching key acts in a frame; space
			// switches between stopping and restarting.
			if (Train.SplineCurvy.Speed != 0f)
			{

				StopTrain();

			}
			else {

				StartTrain();

			}
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{

			if (Train.SplineCurvy.Speed != 0f)
			{

				StopTrain();

			}
			else {

				StartTrain();

			}

		}
		else if (Input.GetKeyDown("1"))
		{

		}
		else if (Input.GetKeyDown("2"))
		{

		}
		else if (Input.GetKeyDown(KeyCode.M))
		{

			BackToMenu();

		}
		else if (Input.GetKeyDown("3"))
		{

		}
		else if (Input.GetKeyDown(KeyCode.LeftControl))
		{

			PlayHorn();

		}
		else if (Input.GetKeyDown(KeyCode.RightControl))
		{

			PlayHorn();

		}
		else if (Input.GetKeyDown(KeyCode.A))
		{

			// Each A or D press takes two GoSlower or GoFaster steps and syncs the slider to the
			// resulting speed.
			Train.GoSlower();

			Train.GoSlower();

			SpeedSlider.value = Train.SplineCurvy.Speed;

		}
		else if (Input.GetKeyDown(KeyCode.D))
		{

			Train.GoFaster();

			Train.GoFaster();

			SpeedSlider.value = Train.SplineCurvy.Speed;

		}
		else if (Input.GetKeyDown(KeyCode.UpArrow))
		{

			ChangeEngine();

		}
		else if (Input.GetKeyDown(KeyCode.W))
		{

			ChangeEngine();

		}
		else if (Input.GetKeyDown(KeyCode.S))
		{

			ChangeEngine();

		} else if (Input.GetKeyDown(KeyCode.DownArrow))
		{

			ChangeEngine();

		} else if (Input.GetKeyDown(KeyCode.B))
		{

			PlayBell();

		}
		else if (Input.GetKeyDown(KeyCode.C))
		{

			ChangeCars();

		}

	}

	IEnumerator SliderFaster()
	{

		Waiting = true;

		// The delay comes from current speed divided by target, clamped to 0.2–0.6 and halved,
		// giving 0.1 to 0.3 s. Example: speed 5 toward 20 gives 0.25, so 0.125 s; speed 18 gives
		// 0.9, clamped to 0.6, so 0.3 s. A ratio of -0.9 also becomes 0.6, while -0.3 becomes 0.2.
		// The nearer the target, the slower the steps.
		float Cycle = Train.SplineCurvy.Speed / SpeedSlider.value;

		if (Cycle > .6f || Cycle < -.6f)
		{

			Cycle = .6f;

		}

		if (Cycle < .2f)
		{

			Cycle = .2f;

		}

		Cycle = Cycle / 2f;

		yield return new WaitForSeconds(Cycle);

		Train.GoFaster();

		Waiting = false;

	}

	IEnumerator SliderSlower()
	{

		Waiting = true;

		// A slider at 0 makes the ratio infinite, which clamps to 0.6, so stopping starts with 0.3
		// s steps.
		float Cycle = Train.SplineCurvy.Speed / SpeedSlider.value;

		if (Cycle > .6f || Cycle < -.6f)
		{

			Cycle = .6f;

		}

		if (Cycle < .2f)
		{

			Cycle = .2f;

		}

		// Braking overrides the ratio with the shortest delay, 0.1 s per step.
		if (BreaksOn == true)
		{

			Cycle = .2f;

		}

		Cycle = Cycle / 2f;

		yield return new WaitForSeconds(Cycle);

		Train.GoSlower();

		Waiting = false;

	}

	public void BackToMenu()
	{

		Train.BackToMenu();

	}
	public void PlayHorn()
	{

		Train.PlayHorn();

	}

	public void PlayBell()
	{

		Train.PlayBell();

	}

	public void ChangeEngine()
	{

		if (Train.Subway == true)
		{
			Train.HideCabs();

			Train.StationCamera1.gameObject.SetActive(false);

			Train.FrontCamera.gameObject.SetActive(false);

			// In the scene named Subway, engines are swapped with ChangeEnginesSubway; the cabs
			// and the station and front cameras are hidden first in either subway case.
			if (Application.loadedLevelName == "Subway")
			{

				Train.ChangeEnginesSubway();

				Train.TrainCameraIndex = 0;

				ChangeCamera();

			}
			else {

				Train.ChangeEngines();

				Train.TrainCameraIndex = 0;

				ChangeCamera();

			}

		}
		else {

			Train.ChangeEngines();

			Train.TrainCameraIndex = 6;

			ChangeCamera();

		}


		// A new engine chosen at night gets its lights turned on.
		if (RenderSettings.skybox == nightMaterial)
		{

			TurnOnLights();


		}

	}

	public void StopTrain()
	{

		if (BreakesAdjusted == true)
		{

			return;

		}

		// The cast truncates toward zero: 12.7 becomes 12 and -12.7 becomes -12. StartTrain moves
		// the slider back to it; the slider goes to 0 so Update does not speed the train up again.
		// A slider already at 0 (a stop still slowing the train) keeps the saved speed.
		if (SpeedSlider.value != 0f)
		{

			StopSpeed = (int)SpeedSlider.value;

		}

		SpeedSlider.value = 0f;

		BreakesAdjusted = true;

		// Forward motion is brought down with SlowerWait and reverse motion with FasterWait; a
		// train already at 0 starts neither.
		if (Train.SplineCurvy.Speed > 0f)
		{

			StartCoroutine(Train.SlowerWait());

		}
		else if (Train.SplineCurvy.Speed < 0f)
		{

			StartCoroutine(Train.FasterWait());

		}

		BreakesAdjusted = false;

	}

	public void StartTrain()
	{

		if (BreakesAdjusted == true)
		{

			return;

		}

		BreakesAdjusted = true;

		// Restores the speed saved by StopTrain or Breaks; a saved 0 leaves the train stopped.
		SpeedSlider.value = StopSpeed;

		if (StopSpeed > 0)
		{

			StartCoroutine(Train.FasterWait());

		}
		else if (StopSpeed < 0)
		{

			StartCoroutine(Train.SlowerWait());

		}

		BreakesAdjusted = false;

	}

	public void Breaks()
	{

		// With the slider shown, braking zeroes the slider and lets Update step the speed down at
		// the braking rate, and pressing again once stopped restores the saved speed. With the
		// button interface, the train's own StopTrain and StartTrain are used.
		if (SpeedSlider.gameObject.activeInHierarchy == true)
		{

			if (Train.SplineCurvy.Speed != 0f)
			{

				if (SpeedSlider.value != 0f)
				{

					StopSpeed = (int)SpeedSlider.value;

				}

				BreaksOn = true;

				SpeedSlider.value = 0f;

				Train.MySoundManager[Train.SelectedEngine].PlayBreaks();

			}
			else {

				SpeedSlider.value = StopSpeed;

				BreaksOn = false;

			}
		}
		else {

			if (Train.SplineCurvy.Speed != 0f)
			{

				Train.MySoundManager[Train.SelectedEngine].PlayBreaks();


				Train.StopTrain();

			}
			else {

				Train.StartTrain();

			}
		}

	}

	public void ChangeCars()
	{

		Train.ChangeCars();

	}

	public void ResetCamera()
	{

		Train.TrainCameraIndex = 0;

		if (CameraText != null)
		{

			CameraText.text = "Outside";

		}

		Train.ToggleInsiteCabView(false);

		Train.TrainCameraIndex = 0;

	}

	public void ChangeCamera()
	{

		// Advances to the next camera, wrapping past the last to 0, then deactivates all and
		// activates only that one. Example: with seven cameras, index 6 becomes 7 and wraps to 0.
		Train.TrainCameraIndex++;

		if (Train.TrainCameraIndex > Train.AllCameras.Length - 1)
		{

			Train.TrainCameraIndex = 0;

		}

		foreach (Camera camera in Train.AllCameras)
		{

			camera.gameObject.SetActive(false);

		}

		Train.AllCameras[Train.TrainCameraIndex].gameObject.SetActive(true);


	}

	public void ToggleWeather()
	{

		// Weather cycles Day, day Rain, Night, night Rain and back to Day, using WeatherText and
		// the skybox as its state; in the subway it does nothing.
		if (Train.Subway == true){

			return;

		}

		if (RenderSettings.skybox == dayMaterial && WeatherText.text == "Day")
		{

			Debug.Log("RainOn 1");

			Day();

			RainOn();


		}  else if (WeatherText.text == "Rain" && RenderSettings.skybox != nightMaterial)
		{

			Debug.Log("RainOff 1");

			Night();


			RainOff();

		}  else if (RenderSettings.skybox == nightMaterial && WeatherText.text != "Rain")
		{

			Debug.Log("RainOn 2");

			Night();

			RainOn();

		}  else 
		{

			Debug.Log("RainOff 2");

			Day();

			RainOff();

		}

	}

	private void RainOn()
	{

		// Rain is saved to PlayerPrefs as "True" or "False"; callers run Day or Night first, so
		// WeatherText ends as "Rain".
		Rain.gameObject.SetActive(true);

		WeatherText.text = "Rain";


		foreach (var go in RainObjects)
		{
			go.SetActive(true);
		}

		foreach (var go in Wipers)
		{
			go.SetActive(true);
		}

		PlayerPrefs.SetString("Rain", "True");

	}

	private void RainOff()
	{

		Rain.gameObject.SetActive(false);

		PlayerPrefs.SetString("Rain", "False");

		foreach (var go in RainObjects)
		{
			go.SetActive(false);
		}

		foreach (var go in Wipers)
		{
			go.SetActive(false);
		}

	}

	public void SpotLightsOn()
	{

		foreach (Light spotLight in SpotLights)
		{

			if (spotLight != null)
			{

				spotLight.gameObject.SetActive(true);

			}

		}

	}

	/// <summary>
	/// Night sets the fog colour and end distance but does not switch fog on or off; it enables
	/// every spot light and every light tagged TrainLight.
	/// </summary>
	private void Night()
	{

		RenderSettings.skybox = nightMaterial;

		RenderSettings.fogColor = FogNightColor;

		RenderSettings.fogEndDistance = 100f;

		if (SunLight != null)
		{

			SunLight.SetActive(false);

		}

		SpotLightsOn();

		WeatherText.text = "Night";

		PlayerPrefs.SetString("Night", "True");

		GameObject[] TrainLights = GameObject.FindGameObjectsWithTag("TrainLight");

		foreach(GameObject light in TrainLights)
		{
			light.GetComponent<Light>().enabled = true;
		}

	}

	private void Day()
	{

		// Day reads Rain before the caller changes it. Inactive means rain is about to start, so
		// the rain skybox with day-coloured fog is used; active means it is about to stop, so the
		// clear skybox without fog is used.
		if (Rain.gameObject.activeInHierarchy == false)
		{

			RenderSettings.skybox = rainMaterial;

			RenderSettings.fog = true;

			RenderSettings.fogColor = FogDayColor;

		}
		else {

			RenderSettings.skybox = dayMaterial;

			RenderSettings.fog = false;

		}

		if (SunLight != null)
		{

			SunLight.SetActive(true);

		}

		foreach (Light spotLight in SpotLights)
		{

			if (spotLight != null)
			{

				spotLight.gameObject.SetActive(false);

			}

		}

		PlayerPrefs.SetString("Night", "False");

		WeatherText.text = "Day";

		GameObject[] TrainLights = GameObject.FindGameObjectsWithTag("TrainLight");

		foreach(GameObject light in TrainLights)
		{
			light.GetComponent<Light>().enabled = false;
		}

	}

	/// <summary>
	/// Set by any mouse or axis input; a hide timer that finds it set when its five seconds end
	/// leaves the GUI on.
	/// </summary>
	bool IngoreGUIOff;

	/// <summary>
	/// Number of running TurnGUIOff timers; Update starts one only when it is 0.
	/// </summary>
	int GUIOffCount;

	public IEnumerator TurnGUIOff()
	{

		if (GUIOn == true)
		{

			// Clearing the flag first means only input during this five-second wait keeps the GUI
			// on.
			IngoreGUIOff = false;

			GUIOffCount++;

			yield return new WaitForSeconds(5f);

			if (IngoreGUIOff == false)
			{

				GUIOn = false;

			}

			GUIOffCount--;

		}

	}

	public void ToggleLights()
	{

		LightsText.text = "Lights";

		GameObject[] TrainLights = GameObject.FindGameObjectsWithTag("TrainLight");

		foreach(GameObject light in TrainLights)
		{
			// Each light is flipped on its own, so lights that differ before the call still differ
			// after it.
			light.GetComponent<Light>().enabled = !light.GetComponent<Light>().enabled;
		}
	}

	public void TurnOnLights()
	{

		LightsText.text = "Lights";

		GameObject[] TrainLights = GameObject.FindGameObjectsWithTag("TrainLight");

		foreach(GameObject light in TrainLights)
		{
			light.GetComponent<Light>().enabled = true;
		}
	}

	public void Main()
	{
		RenderSettings.skybox = dayMaterial;

	}


}
