/*
 * Copies target's world rotation onto this object every frame, when target is set.
 */
using UnityEngine;

public class RotationFixer : MonoBehaviour
{
    public Transform target;
    
    protected void Update()
    {
        if (null != target)
        {
            transform.eulerAngles = target.eulerAngles;
        }
    }
}
