using UnityEngine;

/// <summary>
/// Follow camera placed `distance` behind the target along a damped yaw. Its height is damped and
/// then clamped above the target.
/// </summary>
public class CarCamera : MonoBehaviour
{
    public Transform target;
    public float distance;
    public float height;
    private float maximumX = 0f;
    public float heightDamping = 2f;
    public float rotationDamping = 3f;
    public float offsetMin = 1.14f;
    public float offsetMax = 1.34f;

    void LateUpdate()
    {
        if (null == target)
            return;

        if (target.position.x > maximumX )
            maximumX = target.position.x;
        
        Vector3 wantedPosition = target.position;
        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = wantedPosition.y + height;

        // Calculate the current rotation angles
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        float deltaHeight = currentHeight - target.position.y;

        // With the defaults, the camera always sits between 1.14 and 1.34 above the target,
        // whatever the height and damping settings.
        if(deltaHeight < offsetMin)
        {
            currentHeight = target.position.y + offsetMin;
        }
        else if (deltaHeight > offsetMax)
        {
            currentHeight = target.position.y + offsetMax;
        }

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        Vector3 newPosition = wantedPosition;
        newPosition -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        newPosition.y = currentHeight;

        transform.position = newPosition;        
        
        // Rotation is copied straight from the target, so only the position is smoothed.
        transform.rotation = target.rotation;
    }
}
