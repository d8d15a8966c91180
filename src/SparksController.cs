/*
 * Shows every spark object only while the GUI reports the brakes on and the train's speed is above
 * zero, and hides them otherwise, starting hidden.
 */
using UnityEngine;

public class SparksController : MonoBehaviour
{
    public GUIController MyGUIController;
    public GameObject[] Sparks;

    private void Start()
    {
        foreach (GameObject Spark in Sparks)
        {
            Spark.SetActive(false);
        }
    }

    private void Update()
    {
        // Braking in reverse (negative speed) shows no sparks.
        if (MyGUIController.BreaksOn && MyGUIController.Train.GetSpeed() > 0)
        {
            foreach (GameObject Spark in Sparks)
            {
                Spark.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject Spark in Sparks)
            {
                Spark.SetActive(false);
            }
        }
    }
}
