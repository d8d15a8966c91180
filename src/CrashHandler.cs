/*
 * Derails the train when it takes a curve too fast and puts it back on the track a few seconds
 * later. Each frame while not crashed, Update measures the angle between this car and Car0. Crash
 * then checks that crashes are enabled, that the spline speed is near the selected engine's curve
 * limit and that the angle is large. If so, it turns this car and every object tagged "Cars" into
 * free physics bodies. OnGUI shows a message while Crashed is set and starts AfterCrash, which
 * plays the crash sounds and then restores spline movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrashHandler : MonoBehaviour
{

    public GUIStyle TextSkin;

    public SplineWalkerDistance SplineCurvy;

    public GameObject[] CarsWalker;
    public GameObject Car0;
    float LastRot;

    bool Crashed = false;

    bool CrashesEnabled = true;


    public AudioClip AudioCrash;
    public AudioClip AudioCrash2;
    public TrainInfo TrainInformation;
    public TrainController Engine;

    bool DelayStarted = false;
    public AudioSource CrashSoundSource;
    // Start is called before the first frame update
    void Start()
    {
        // Crashes are turned off only when the stored string is exactly "False"; any other stored
        // value leaves them on.
        if (PlayerPrefs.GetString("CrashesEnabled") != null)
        {
            if (PlayerPrefs.GetString("CrashesEnabled") == "False")
            {
                CrashesEnabled = false;
            }
        }
        // The train tagged "Player" supplies SelectedEngine, which Crash uses as an index into
        // TrainInformation to find the curve speed limit.
        Engine = GameObject.FindGameObjectWithTag("Player").GetComponent<TrainController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!Crashed)
        {
            // Quaternion.Angle gives the unsigned difference in degrees between this car's heading
            // and Car0's, so it grows on tight curves.
            LastRot = Quaternion.Angle(transform.rotation, Car0.transform.rotation);
            Crash();
        }
    }

    void Crash()
    {
        if (!CrashesEnabled)
        {
            return;
        }
        // A crash is possible only within 2 units of the curve limit or above it, so with a
        // CurvyTopSpeed of 20 any speed below 18 returns here.
        if(SplineCurvy.Speed < TrainInformation.TrainInformation[Engine.SelectedEngine].CurvyTopSpeed - 2f)
        {
            return;
        }
        Debug.Log("Last Rot: " + LastRot);
        // Headings within 9 degrees of Car0 count as a straight stretch and never derail.
        if((LastRot > -9f) && (LastRot < 9f))
        {
    
            return;
        }
        TraverseHierarchy(transform);
        SplineCurvy.enabled = false;
        SplineCurvy.Speed = 0f;
       
        // The Rigidbody hands the car over to physics with a forward push, and AfterCrash destroys
        // it again on recovery.
        gameObject.AddComponent<Rigidbody>();
        GetComponent<Rigidbody>().AddForce(transform.forward * 400);
        // Update calls Crash only while Crashed is false, so the shared crash counter rises once
        // per derailment.
        if (!Crashed)
        {
            TrainController.Crashes++;
           
        }
        Crashed = true;
        TrainController.Crashed = Crashed;

        // Each tagged car needs a SplineWalkerDistance, because its walker is disabled here and
        // re-enabled in AfterCrash.
        CarsWalker = GameObject.FindGameObjectsWithTag("Cars");
        foreach (GameObject car in CarsWalker)
        {
            TraverseHierarchy(car.transform);


            car.AddComponent<Rigidbody>();
            car.GetComponent<Rigidbody>().AddForce(car.transform.forward * 400);

            car.GetComponent<SplineWalkerDistance>().enabled = false;
        }
    }
    /// <summary>
    /// Runs about five seconds in total: three sounds half a second apart, then a four second wait
    /// before the cars return to their splines at speed 1. DelayStarted makes extra starts return
    /// at once.
    /// </summary>
    IEnumerator AfterCrash()
    {
        if (!DelayStarted)
        {
            DelayStarted = true;
            CrashSoundSource.PlayOneShot(AudioCrash, 0.9f);
            yield return new WaitForSeconds(0.5f);
            CrashSoundSource.PlayOneShot(AudioCrash2, 0.9f);
            yield return new WaitForSeconds(0.5f);
            CrashSoundSource.PlayOneShot(AudioCrash, 0.9f);
            yield return new WaitForSeconds(4);
           
            Destroy(GetComponent<Rigidbody>());
            SplineCurvy.enabled = true;
            SplineCurvy.Speed = 1;
            CarsWalker = GameObject.FindGameObjectsWithTag("Cars");
            foreach (GameObject car in CarsWalker)
            {
                car.GetComponent<SplineWalkerDistance>().enabled = true;
                car.GetComponent<SplineWalkerDistance>().Speed = 1;
                Destroy(car.GetComponent<Rigidbody>());

            }
            // Clearing Crashed stops OnGUI from starting the coroutine again and lets Update
            // resume its checks.
            Crashed = false;
            TrainController.Crashed = Crashed;

            DelayStarted = false;
        }
    }

    /// <summary>
    /// Adds a BoxCollider to every renderer under parent that has none yet, skipping particle objects,
    /// and recurses through all children.
    /// </summary>
    void TraverseHierarchy(Transform parent)
    {
        if (parent.gameObject.GetComponent<MeshRenderer>() != null || parent.gameObject.GetComponent<SkinnedMeshRenderer>() != null)
        {
            if(parent.gameObject.GetComponent<ParticleSystem>() == null && parent.gameObject.GetComponent<BoxCollider>() == null)
            {
                parent.gameObject.AddComponent<BoxCollider>();
            }
         
        }
        foreach (Transform child in parent)
        {
            TraverseHierarchy(child);
        }
    }

    public void OnGUI()
    {
        if (Crashed)
        {
            int w = Screen.width / 2;
            float h = Screen.height / 2f;
            GUI.Label(new Rect(w - 180, h - 25, 300, 50), "Crashed! Too Fast!", TextSkin);
            // OnGUI runs several times per frame, so this starts a new coroutine on each call;
            // only the first one does the work.
            StartCoroutine(AfterCrash());
        }
    }
}
