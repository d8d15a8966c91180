/*
 * Holds one engine's details for other scripts to read. The descriptive fields such as name,
 * builder, dimensions and power are kept as display text, while a few numeric fields hold tuning
 * values such as curve speed, size offset, track width and coupling distance. Its Start and Update
 * methods do nothing.
 */
using UnityEngine;

public class EngineInfo : MonoBehaviour
{
    public string EngineName;

    public string Builder;
    public string BuildDate;

    public string Produced;
    public string TopSpeed;

    public string Wheel;
    public string Guage;
    public string Length;
    public string Height;
    public string Width;
    public string Weight;

    public string Cylinders;
    public string Power;
    public string Operated;
    public string Current;

    public string AltNames;

    /// <summary>
    /// Unlike TopSpeed, which is text for display, this is a number that code can compare with a
    /// speed.
    /// </summary>
    public float CurvyTopSpeed;

    public float SizeOffset;

    public float TrackWidth;


    public bool Steam;
    public bool Electric;
    public bool Diesel;

    public float BackCoupleDistance;

    public int MyCarIndex;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
