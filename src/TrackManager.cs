/*
 * Keeps this track mesh's cap width equal to the selected engine's track width. It fills missing
 * references at start from the Player-tagged object and from this object.
 */
using UnityEngine;

public class TrackManager : MonoBehaviour
{
    public TrainController Train;
    public SplinePathMeshBuilder MyTrack;

    // Start is called before the first frame update
    void Start()
    {
        if (Train == null)
        {
            Train = GameObject.FindGameObjectWithTag("Player").GetComponent<TrainController>();
        }

        if (MyTrack == null)
        {
            MyTrack = gameObject.GetComponent<SplinePathMeshBuilder>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The comparison means Refresh rebuilds the mesh only after the selected engine's width
        // changes, not on every frame.
        if (MyTrack.CapWidth != Train.TrainInformation.TrainInformation[Train.SelectedEngine].TrackWidth)
        {
            MyTrack.CapWidth = Train.TrainInformation.TrainInformation[Train.SelectedEngine].TrackWidth;
            MyTrack.Refresh();
        }
    }
}
