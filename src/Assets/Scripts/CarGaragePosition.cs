using UnityEngine;

/// <summary>
/// Holds only rotationSpeed. Start does nothing.
/// </summary>
public class CarGaragePosition : MonoBehaviour
{
    public float rotationSpeed;
    // Use this for initialization
    void Start()
    {

    }
}
