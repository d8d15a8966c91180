/*
 * Shows an optional second engine that matches the player's selected engine. DoubleEngines is
 * indexed by trainController.SelectedEngine, and an entry tagged "Blank" means that engine has no
 * double. The buttons switch it on and off through ToggleDoubleEngine. Each frame, Update sets
 * which buttons are visible on the player train, while the opposite train copies its master's
 * enabled state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class DoubleEngineController : MonoBehaviour
{
    public TrainController trainController;
    public bool DoubleEngineEnabled = false;
    public Transform[] DoubleEngines;
    public SplineWalkerDistance ActiveDoubleEngine;

    public Button DoubleEngineButton;
    public Button NewDoubleEngineButton;

    public DoubleEngineController MasterDoubleEngineController;

 

    // Start is called before the first frame update
    void Start()
    {
        // The scene starts with every double engine hidden and the flag cleared.
        TurnOffDoubleEngine();
    }

    public void TurnOnDoubleEngine()
    {
        DoubleEngineEnabled = true;
        // Hiding every entry first means only the entry for the current selection stays visible
        // when the selected engine changes.
        foreach (Transform DoubleEngine in DoubleEngines)
        {
            DoubleEngine.gameObject.SetActive(false);
        }
        if(DoubleEngines[trainController.SelectedEngine].gameObject.tag != "Blank")
        {
            DoubleEngines[trainController.SelectedEngine].gameObject.SetActive(true);
            ActiveDoubleEngine = DoubleEngines[trainController.SelectedEngine].GetComponentInChildren<SplineWalkerDistance>();
        }
        else
        {
            // Asking for a double on an engine whose entry is "Blank" leaves everything switched
            // off.
            TurnOffDoubleEngine();
        }
    }
    public void TurnOffDoubleEngine()
    {
        DoubleEngineEnabled = false;
        foreach (Transform DoubleEngine in DoubleEngines)
        {
            DoubleEngine.gameObject.SetActive(false);
        }
    }

    public void ToggleDoubleEngine()
    {
        if (DoubleEngineEnabled)
        {
            TurnOffDoubleEngine();
        }
        else
        {
            TurnOnDoubleEngine();
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (!trainController.IsOppositeTrain)
        {
            // If SelectedEngine changes while a double is shown, the entry at the new index is
            // still inactive, so this clears the flag and hides the old one.
            if (DoubleEngines[trainController.SelectedEngine].gameObject.activeInHierarchy == false)
            {
                TurnOffDoubleEngine();
            }
            // When the entry is not "Blank" and the train is moving, the buttons are shown. When
            // the train is stopped, they are shown only for a train that is not a passenger train
            // and has a real double. They are hidden for passenger trains and for "Blank" entries.
            if (DoubleEngines[trainController.SelectedEngine].gameObject.tag == "Blank" || trainController.SplineCurvy.Speed == 0f)
            {
                if (trainController.IsPassengerTrain())
                {
                    DoubleEngineButton.gameObject.SetActive(false);
                    NewDoubleEngineButton.gameObject.SetActive(false);
                }
                else if(DoubleEngines[trainController.SelectedEngine].gameObject.tag != "Blank")
                {

                    DoubleEngineButton.gameObject.SetActive(true);
                    NewDoubleEngineButton.gameObject.SetActive(true);
                }
                else
                {
                    DoubleEngineButton.gameObject.SetActive(false);
                    NewDoubleEngineButton.gameObject.SetActive(false);
                }
                
            }
            else
            {
                DoubleEngineButton.gameObject.SetActive(true);
                NewDoubleEngineButton.gameObject.SetActive(true);
            }
        }
        else
        {
            // The opposite train follows the master's state, switching only when it differs, so its
            // own buttons are never changed.
            if(MasterDoubleEngineController != null)
            {
                if (MasterDoubleEngineController.DoubleEngineEnabled && !DoubleEngineEnabled)
                {
                    TurnOnDoubleEngine();
                }
                else if (!MasterDoubleEngineController.DoubleEngineEnabled)
                {
                    TurnOffDoubleEngine();
                }
            }
           
        }


    }
}
