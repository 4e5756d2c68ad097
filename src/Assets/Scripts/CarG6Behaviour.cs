/*
 * Drives a car's brake and headlight effects from its RoarCar input. Each LateUpdate,
 * CarLightSystem sets the brake material intensity and the lens flare brightness from brake and
 * steering input. DistanceToLight then divides that brightness by the squared distance to the
 * current player's car. The order matters: brightness is reset every frame before the division, so
 * it does not shrink further each frame.
 */
using UnityEngine;

public class CarG6Behaviour : MonoBehaviour
{
    public LensFlare red_left;
    public LensFlare red_right;
    public LensFlare white_left;
    public LensFlare white_right;
    public Renderer brakeMesh;
    public int materialIndex;
    public float realLensValue = 15;
    public float fakeLensValue = 1;

    Material brakeMaterial;
    RoarCar car;
    
    // Use this for initialization
    void Start()
    {
        car = GetComponent<RoarCar>();
        // The material is taken by index from the renderer's materials array once, so
        // materialIndex must be within that array.
        brakeMaterial = brakeMesh.materials[materialIndex];
    }

    // Update is called once per frame
    void LateUpdate()
    {
        CarLightSystem();
        DistanceToLight();
    }

    private void DistanceToLight()
    {
        // Without a manager or a current player, the division is skipped and the flares keep the
        // undivided values from CarLightSystem.
        if (null == GameManager.getInstance())
            return;

        if (null == GameManager.getInstance().currentPlayer)
            return;

        // Squared distance is used as an inverse-square falloff. For example, a brightness of 15
        // at 5 units becomes 15 / 25 = 0.6.
        Vector3 distance = GameManager.getInstance().currentPlayer.transform.position - transform.position;
        float sqrDistance = distance.sqrMagnitude;

        if (null != red_left)
            red_left.brightness /= sqrDistance;

        if (null != red_right)
            red_right.brightness /= sqrDistance;

        if (null != white_left)
            white_left.brightness /= sqrDistance;

        if (null != white_right)
            white_right.brightness /= sqrDistance;
    }

    private void CarLightSystem()
    {
        if (null != brakeMaterial)
        {
            // Any positive brake input lights the brake mesh at intensity 3, and no brake input
            // sets it to 0.
            if (car.GetBrakeInput() > 0.0f)
            {
                brakeMaterial.SetFloat("_Intensity", 3);
            }
            else
            {
                brakeMaterial.SetFloat("_Intensity", 0);
            }
        }

        if (null != white_left)
            white_left.brightness = realLensValue;

        if (null != white_right)
            white_right.brightness = realLensValue;

        if (null != red_left)
        {
            if (car.GetBrakeInput() > 0.0f)
            {
                red_left.brightness = realLensValue;
            }
            else
            {
                red_left.brightness = fakeLensValue;
            }
        }

        if (null != red_right)
        {
            if (car.GetBrakeInput() > 0.0f)
            {
                red_right.brightness = realLensValue;
            }
            else
            {
                red_right.brightness = fakeLensValue;
            }

            // The right red flare turns white while steering is negative and is red otherwise.
            if(car.GetSteering() < 0.0f)
            {
                red_right.color = Color.white;
            }
            else
            {
                red_right.color = Color.red;
            }
        }
    }
}
