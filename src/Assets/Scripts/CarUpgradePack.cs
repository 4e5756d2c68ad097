/*
 * Holds a set of optional tuning values and writes them onto a RoarCar and its EVP
 * VehicleController. ApplyUpgrade first caches the controller in the vehicle field, then runs the
 * helper methods, which all read that field. Most values use kLeaveAttribute as a marker for
 * "leave unchanged". The drive, brake and driving-aid fields instead use their sign: positive
 * enables, exactly 0 disables, and negative values change nothing.
 */
using UnityEngine;

public class CarUpgradePack : MonoBehaviour
{
    public int price = 1000;

    /// <summary>
    /// A value counts as unset when it lies within tolerance (0.1) of -1000. For example, -1000.05
    /// is skipped and -999.8 is applied.
    /// </summary>
    public const float kLeaveAttribute = -1000.0f;
    [Header("Information")]
    public float maxSpeed = kLeaveAttribute;
    public float maxReverseSpeed = kLeaveAttribute;
    public float enginePower = kLeaveAttribute;

    [Header("Wheels")]
    public float driveRear = kLeaveAttribute;
    public float driveFront = kLeaveAttribute;
    public float brakeRear = kLeaveAttribute;
    public float brakeFront = kLeaveAttribute;
    public float sideFrictionRear = kLeaveAttribute;
    public float sideFrictionFront = kLeaveAttribute;

    [Header("Handling & behavior")]
    public float centerOfMassX = kLeaveAttribute;
    public float centerOfMassY = kLeaveAttribute;
    public float centerOfMassZ = kLeaveAttribute;
    public float tireFriction = kLeaveAttribute;
    public float antiRoll = kLeaveAttribute;
    public float maxSteerAngle = kLeaveAttribute;
    public float aeroDrag = kLeaveAttribute;
    public float aeroDownforce = kLeaveAttribute;
    public float aeroAppPointOffset = kLeaveAttribute;

    [Header("Motor")]
    public float maxSpeedForward = kLeaveAttribute;
    public float maxSpeedReverse = kLeaveAttribute;
    public float maxDriveForce = kLeaveAttribute;
    public float maxDriveSlip = kLeaveAttribute;
    public float driveForceToMaxSlip = kLeaveAttribute;
    public float forceCurveShape = kLeaveAttribute;

    [Header("Brakes")]
    public float maxBrakeForce = kLeaveAttribute;
    public float brakeForceToMaxSlip = kLeaveAttribute;
    public float maxBrakeSlip = kLeaveAttribute;
    public float maxHandbrakeSlip = kLeaveAttribute;

    [Header("Driving Aids")]
    public float tcRatio = kLeaveAttribute;
    public float absRatio = kLeaveAttribute;
    public float espRatio = kLeaveAttribute;

    /// <summary>
    /// Set in ApplyUpgrade and used by every private helper, so those helpers must not run before
    /// it.
    /// </summary>
    private EVP.VehicleController vehicle;
    private const float tolerance = 0.1f;
	// Use this for initialization
	void Start () 
    {
	
	}

    public void ApplyUpgrade(RoarCar car)
    {
        if (null == car)
            return;

        vehicle = car.GetComponent<EVP.VehicleController>();
        if (null == vehicle)
            return;

        // Top speed, reverse speed and engine power are written to RoarCar itself; the rest go to
        // the VehicleController.
        if (Mathf.Abs(kLeaveAttribute - maxSpeed) > tolerance)
        {
            car.maxSpeed = maxSpeed;
        }
        if (Mathf.Abs(kLeaveAttribute - maxReverseSpeed) > tolerance)
        {
            car.effReverseSpeed = maxReverseSpeed;
        }
        if (Mathf.Abs(kLeaveAttribute - enginePower) > tolerance)
        {
            car.effEnginePower = enginePower;
        }
            
        ApplyUpgradeWheel();
        ApplyUpgradeVehicle1();
        ApplyUpgradeEngine();
        ApplyUpgradeVehicle2();
        ApplyDrivingAids();
    }

    /// <summary>
    /// Wheels 0 and 1 follow the rear fields and wheels 2 and 3 the front fields, so the controller
    /// must have at least four wheels. Since the sentinel is negative, it falls through both
    /// branches and leaves the drive and brake flags alone.
    /// </summary>
    private void ApplyUpgradeWheel()
    {
        if (driveRear > 0)
        {
            vehicle.wheels[0].drive = true;
            vehicle.wheels[1].drive = true;
        }
        else if (driveRear == 0)
        {
            vehicle.wheels[0].drive = false;
            vehicle.wheels[1].drive = false;
        }

        if (driveFront > 0)
        {
            vehicle.wheels[2].drive = true;
            vehicle.wheels[3].drive = true;
        }
        else if (driveFront == 0)
        {
            vehicle.wheels[2].drive = false;
            vehicle.wheels[3].drive = false;
        }

        if (brakeRear > 0)
        {
            vehicle.wheels[0].brake = true;
            vehicle.wheels[1].brake = true;
        }
        else if (brakeRear == 0)
        {
            vehicle.wheels[0].brake = false;
            vehicle.wheels[1].brake = false;
        }

        if (brakeFront > 0)
        {
            vehicle.wheels[2].brake = true;
            vehicle.wheels[3].brake = true;
        }
        else if (brakeFront == 0)
        {
            vehicle.wheels[2].brake = false;
            vehicle.wheels[3].brake = false;
        }

        // Side friction uses the sentinel test, so 0 here is applied as a value rather than
        // ignored.
        if (Mathf.Abs(kLeaveAttribute - sideFrictionRear) > tolerance)
        {
            vehicle.wheels[0].sidewayFrictionFactor = sideFrictionRear;
            vehicle.wheels[1].sidewayFrictionFactor = sideFrictionRear;
        }
        
        if (Mathf.Abs(kLeaveAttribute - sideFrictionFront) > tolerance)
        {
            vehicle.wheels[2].sidewayFrictionFactor = sideFrictionFront;
            vehicle.wheels[3].sidewayFrictionFactor = sideFrictionFront;
        }
    }

    private void ApplyUpgradeVehicle1()
    {
        // The local position is copied, only the set axes are replaced, and it is written back.
        // For example, centerOfMassY = -0.5 with the other axes unset moves only y.
        Vector3 CoM = vehicle.centerOfMass.localPosition;
        if (Mathf.Abs(kLeaveAttribute - centerOfMassX) > tolerance)
        {
            CoM.x = centerOfMassX;
        }
        if (Mathf.Abs(kLeaveAttribute - centerOfMassY) > tolerance)
        {
            CoM.y = centerOfMassY;
        }
        if (Mathf.Abs(kLeaveAttribute - centerOfMassZ) > tolerance)
        {
            CoM.z = centerOfMassZ;
        }
        vehicle.centerOfMass.localPosition = CoM;
        
        if (Mathf.Abs(kLeaveAttribute - tireFriction) > tolerance)
        {
            vehicle.tireFriction = tireFriction;
        }
        if (Mathf.Abs(kLeaveAttribute - antiRoll) > tolerance)
        {
            vehicle.antiRoll = antiRoll;
        }
        if (Mathf.Abs(kLeaveAttribute - maxSteerAngle) > tolerance)
        {
            vehicle.maxSteerAngle = maxSteerAngle;
        }
        if (Mathf.Abs(kLeaveAttribute - aeroDrag) > tolerance)
        {
            vehicle.aeroDrag = aeroDrag;
        }
        if (Mathf.Abs(kLeaveAttribute - aeroDownforce) > tolerance)
        {
            vehicle.aeroDownforce = aeroDownforce;
        }
        if (Mathf.Abs(kLeaveAttribute - aeroAppPointOffset) > tolerance)
        {
            vehicle.aeroAppPointOffset = aeroAppPointOffset;
        }
    }

    /// <summary>
    /// Engine and motor values are copied field by field; each unset field keeps the controller's
    /// current value.
    /// </summary>
    private void ApplyUpgradeEngine()
    {
        if (Mathf.Abs(kLeaveAttribute - maxSpeedForward) > tolerance)
        {
            vehicle.maxSpeedForward = maxSpeedForward;
        }
        if (Mathf.Abs(kLeaveAttribute - maxSpeedReverse) > tolerance)
        {
            vehicle.maxSpeedReverse = maxSpeedReverse;
        }
        if (Mathf.Abs(kLeaveAttribute - maxDriveForce) > tolerance)
        {
            vehicle.maxDriveForce = maxDriveForce;
        }
        if (Mathf.Abs(kLeaveAttribute - maxDriveSlip) > tolerance)
        {
            vehicle.maxDriveSlip = maxDriveSlip;
        }
        if (Mathf.Abs(kLeaveAttribute - driveForceToMaxSlip) > tolerance)
        {
            vehicle.driveForceToMaxSlip = driveForceToMaxSlip;
        }
        if (Mathf.Abs(kLeaveAttribute - forceCurveShape) > tolerance)
        {
            vehicle.forceCurveShape = forceCurveShape;
        }
    }

    /// <summary>
    /// Brake and handbrake slip values follow the same rule.
    /// </summary>
    private void ApplyUpgradeVehicle2()
    {
        if (Mathf.Abs(kLeaveAttribute - maxBrakeForce) > tolerance)
        {
            vehicle.maxBrakeForce = maxBrakeForce;
        }
        if (Mathf.Abs(kLeaveAttribute - brakeForceToMaxSlip) > tolerance)
        {
            vehicle.brakeForceToMaxSlip = brakeForceToMaxSlip;
        }
        if (Mathf.Abs(kLeaveAttribute - maxBrakeSlip) > tolerance)
        {
            vehicle.maxBrakeSlip = maxBrakeSlip;
        }
        if (Mathf.Abs(kLeaveAttribute - maxHandbrakeSlip) > tolerance)
        {
            vehicle.maxHandbrakeSlip = maxHandbrakeSlip;
        }
    }

    private void ApplyDrivingAids()
    {
        // A positive ratio enables the aid and sets its ratio. Zero disables it but leaves the
        // stored ratio unchanged. For example, tcRatio 0.5 enables traction control at 0.5.
        if (tcRatio > 0)
        {
            vehicle.tcEnabled = true;
            vehicle.tcRatio = tcRatio;
        }
        else if (tcRatio == 0)
        {
            vehicle.tcEnabled = false;
        }

        if (absRatio > 0)
        {
            vehicle.absEnabled = true;
            vehicle.absRatio = absRatio;
        }
        else if (absRatio == 0)
        {
            vehicle.absEnabled = false;
        }

        if (espRatio > 0)
        {
            vehicle.espEnabled = true;
            vehicle.espRatio = espRatio;
        }
        else if (espRatio == 0)
        {
            vehicle.espEnabled = false;
        }
    }
}
