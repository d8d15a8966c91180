using UnityEngine;

/// <summary>
/// Whether the engine is coupled to its cars at the front, or at the back.
/// </summary>
public class CoupleController : MonoBehaviour
{
    public bool IsCoupled, IsBackCoupled;
}
