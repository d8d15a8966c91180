using UnityEngine;

/// <summary>
/// The engine data of every engine, indexed by the selected engine.
/// </summary>
public class TrainInfo : MonoBehaviour
{
    public EngineInfo[] TrainInformation;
}
