/*
 * Runs the game as a text console. Main clears the old log and starts the scene named by the first
 * argument, or Level if there is none, with prefs from PlayerPrefs.txt. It runs one frame, prints
 * a status, then answers each input line through Do until input ends. Start calls PlayerLoop.Reset
 * and empties the one-shot tally before it registers the scenes and loads one. Do turns a command
 * into calls on Input, a UI component, the scene manager or the player loop, then runs one frame,
 * except for hold and wait, which run their own time. Status reads the scene back through object
 * searches and updates the shared heard tally, so each one-shot is listed once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: loads a scene, runs the player loop, turns typed lines into input and UI clicks,
/// and prints one status line of what the screen shows.
/// </summary>
public static class Game
{
    /// <summary>
    /// Returned in place of a status for an unknown command, or for one whose words are missing or
    /// cannot be read.
    /// </summary>
    const string Usage = "usage: key NAME | hold NAME SECONDS | axis NAME VALUE | mouse X Y | click | touch DX DY | slider VALUE | ui Type.Method [ARG] | wait SECONDS | load SCENE";
    /// <summary>
    /// For each audio source, how many of its one-shots Status has already listed; Start empties it
    /// along with the scene.
    /// </summary>
    static readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();

    public static void Main(string[] args)
    {
        // Removes the log of an earlier run; File.Delete raises no error when the file is absent.
        System.IO.File.Delete("Player.log");
        Start(args.Length > 0 ? args[0] : "Level", "PlayerPrefs.txt", "Player.log");
        PlayerLoop.Frame();
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null) Console.WriteLine(Do(line));
    }

    /// <summary>
    /// Loads a scene afresh; its first frame is the caller's. The prefs file (if any) is read first,
    /// then the given key=value prefs are set.
    /// </summary>
    public static void Start(string scene, string prefsFile = null, string logFile = null, params string[] prefs)
    {
        PlayerLoop.Reset();
        heard.Clear();
        Debug.logFile = logFile;
        if (prefsFile != null) PlayerPrefs.Open(prefsFile);
        // Each pref is split at '=' and only the first two pieces count, so "a=b=c" sets a to "b",
        // and a pref with no '=' throws IndexOutOfRangeException.
        foreach (var pref in prefs) PlayerPrefs.SetString(pref.Split('=')[0], pref.Split('=')[1]);
        Scenes.Register();
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same under any locale; text that is
    /// not a number throws FormatException, which Do reports as the usage.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Runs one typed line and returns the status line.</summary>
    public static string Do(string line)
    {
        // Runs of spaces do not shift the words; an empty line gives no words, so words[0] throws
        // and the usage is returned.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "key": Input.KeyDown(words[1]); break;
                case "hold":
                    // Held from the frame it goes down to the frame that many seconds later.
                    Input.Hold(words[1], true);
                    // For "hold Fire 2" this runs 2.0167 seconds; the release that follows gets no
                    // extra frame before the status.
                    PlayerLoop.Run(Number(words[2]) + 1 / 60f);
                    Input.Hold(words[1], false);
                    return Status();
                // Every word between the command and the last one forms the axis name, and the
                // last word is the value, so "axis Mouse X 0.5" sets "Mouse X" to 0.5.
                case "axis": Input.SetAxis(string.Join(" ", words, 1, words.Length - 2), Number(words[^1])); break;
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); break;
                case "click": Input.Click(); break;
                case "touch": Input.MoveTouch(Number(words[1]), Number(words[2])); break;
                // With no GUI controller in the scene, Find gives null and the
                // NullReferenceException becomes the usage line.
                case "slider": Find<GUIController>().SpeedSlider.value = Number(words[1]); break;
                // The optional third word is the method's single argument; any further words are
                // ignored.
                case "ui": Click(words[1], words.Length > 2 ? words[2] : null); break;
                // Returns straight after its run, without the single frame the other commands get.
                case "wait": PlayerLoop.Run(Number(words[1])); return Status();
                case "load": SceneManager.LoadScene(words[1]); break;
                default: return Usage;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException || e is InvalidOperationException)
        {
            // Only the four filtered exception types become the usage; any other exception, such
            // as one thrown by a game script, reaches the caller.
            return Usage;
        }
        // This one frame lets the scripts see the command's input before the status is read.
        PlayerLoop.Frame();
        return Status();
    }

    /// <summary>A UI button's click: calls the public method on the scene's (first) object of that type.</summary>
    static void Click(string typeAndMethod, string argument)
    {
        var parts = typeAndMethod.Split('.');
        // The name is looked up in the assembly that holds TrainController, so it must be the
        // type's full name; GetType gives null when there is no such type.
        var type = typeof(TrainController).Assembly.GetType(parts[0]);
        // First throws InvalidOperationException when the scene has no object of that type, and Do
        // reports that as the usage.
        var target = UnityEngine.Object.FindObjectsOfType(type).First();
        var arity = argument == null ? 0 : 1;
        // Overloads are told apart by parameter count alone: "ui Type.Method 5" picks a Method
        // with exactly one parameter, and no match throws InvalidOperationException.
        var method = type.GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == arity);
        // The argument text is converted to the parameter's type with the invariant culture, so
        // "2" becomes an int 2 or a float 2 as the parameter needs.
        var arguments = arity == 0 ? null : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        // An exception thrown inside the method arrives wrapped in TargetInvocationException,
        // which Do's filter does not catch.
        method.Invoke(target, arguments);
    }

    /// <summary>
    /// Gives null when the scene has no T, rather than throwing.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectsOfType(typeof(T)).FirstOrDefault();

    static string OnOff(bool on) => on ? "on" : "off";

    /// <summary>One line of what the screen shows.</summary>
    public static string Status()
    {
        var status = "scene=" + SceneManager.GetActiveScene().name;
        // Both the tagged player and the GUI are needed; if either is missing, as in the Loading
        // and MainMenu scenes, only the scene name is returned.
        var player = GameObject.FindGameObjectWithTag("Player");
        var gui = Find<GUIController>();
        if (!player || !gui) return status;
        var train = player.GetComponent<TrainController>();
        var engine = train.SelectedEngine;
        // The opposite train is found by its flag, not by tag; when there is none, opposite is
        // null and is printed as off.
        var opposite = UnityEngine.Object.FindObjectsOfType(typeof(TrainController)).Cast<TrainController>().FirstOrDefault(t => t.IsOppositeTrain);
        // The sound shown belongs to the sound manager of the selected engine.
        var sound = train.MySoundManager[engine].GetComponent<AudioSource>();
        var oneShots = new List<string>();
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
        {
            // A source not yet in the tally gives a count of 0, so all of its one-shots are
            // listed.
            heard.TryGetValue(source, out var count);
            // Only one-shots added since the last Status are listed: a source holding 3, with 1
            // already counted, adds the last 2 here.
            oneShots.AddRange(source.oneShots.Skip(count).Select(c => c.name));
            heard[source] = source.oneShots.Count;
        }
        // Only canvases whose Canvas component is enabled are named; with none enabled, gui=hidden
        // is printed.
        var canvases = new[] { gui.MyCanvas, gui.MyCanvasNew, gui.MyCanvasShared }.Where(c => c.GetComponent<Canvas>().enabled).Select(c => c.name);
        return status
            + $" speed={train.SplineCurvy.Speed:0.#} slider={gui.SpeedSlider.value:0.#}"
            + $" engine={engine} {train.TrainInformation.TrainInformation[engine].EngineName} tender={OnOff(train.GetTenderActive())} cars={train.CarIndex}"
            + " camera=" + string.Join("+", UnityEngine.Object.FindObjectsOfType(typeof(Camera)).Select(c => c.name))
            + $" weather={gui.WeatherText.text} sky={RenderSettings.skybox?.name} fog={OnOff(RenderSettings.fog)} rain={OnOff(gui.Rain.gameObject.activeSelf)}"
            + " lights=" + GameObject.FindGameObjectsWithTag("TrainLight").Count(l => l.GetComponent<Light>().enabled)
            + " gui=" + (canvases.Any() ? string.Join("+", canvases) : "hidden")
            + $" subway={OnOff(train.Subway)} doors={(train.DoorOpen ? "open" : "shut")} doorButton={OnOff(train.DoorOpenButton.gameObject.activeSelf)}"
            + " passengers=" + UnityEngine.Object.FindObjectsOfType(typeof(PassengerDeSpawn)).Length
            + " sparks=" + OnOff(Find<SparksController>().Sparks.Any(s => s.activeSelf))
            + " arm=" + (Find<RailCrossing>().Arm.GetComponent<Animation>().played ?? "up")
            + $" track={Find<SplinePathMeshBuilder>().BuiltWidth:0.0#}"
            + " double=" + OnOff(train.GetComponentInChildren<DoubleEngineController>().DoubleEngineEnabled)
            + " opposite=" + (opposite ? opposite.SelectedEngine.ToString() : "off")
            + $" sound={sound.clip?.name} pitch={sound.pitch:0.00} oneshots={string.Join(",", oneShots)}"
            + " labels=" + string.Join(",", GUI.labels)
            + $" score={TrainController.Score:0.00} distance={TrainController.DistanceTraveled:0.00} crashes={TrainController.Crashes}";
    }
}
