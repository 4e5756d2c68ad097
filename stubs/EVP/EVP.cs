// Stand-in for Edy's Vehicle Physics (EVP): VehicleController turns throttle, brake and steer input into the
// Rigidbody's velocity and yaw rate (a simple bicycle model); VehicleAudio works out a simulated gear and engine RPM.
using System;
using UnityEngine;

namespace EVP
{
	[Serializable]
	public class Wheel
	{
		public bool drive;
		public bool brake = true;
		public float sidewayFrictionFactor = 1f;
	}

	public class VehicleController : MonoBehaviour
	{
		public Wheel[] wheels = { new Wheel { drive = true }, new Wheel { drive = true }, new Wheel(), new Wheel() };	// rear left/right, front left/right
		public Transform centerOfMass;

		public float throttleInput;
		public float brakeInput;
		public float steerInput;

		public float maxSpeedForward = 27f;
		public float maxSpeedReverse = 12f;
		public float maxDriveForce = 2000f;
		/// <summary>
		/// This stub never reads the slip, force-curve, handbrake, anti-roll, downforce,
		/// application-point or TC/ABS/ESP settings, while EVP uses them in its wheel forces and
		/// driving aids.
		/// </summary>
		public float maxDriveSlip = 4f;
		public float driveForceToMaxSlip = 1000f;
		public float forceCurveShape = 0.5f;
		public float maxBrakeForce = 3000f;
		public float brakeForceToMaxSlip = 1000f;
		public float maxBrakeSlip = 2f;
		public float maxHandbrakeSlip = 10f;
		public float tireFriction = 1f;
		public float antiRoll = 0.2f;
		public float maxSteerAngle = 35f;
		public float aeroDrag = 0f;
		public float aeroDownforce = 1f;
		public float aeroAppPointOffset = -0.5f;
		public bool tcEnabled;
		public float tcRatio = 1f;
		public bool absEnabled;
		public float absRatio = 1f;
		public bool espEnabled;
		public float espRatio = 0.5f;

		const float kWheelbase = 2.5f;
		const float kRollingResistance = 0.3f;	// m/s^2
		Rigidbody body;

		void Awake()
		{
			if (centerOfMass == null)
			{
				centerOfMass = new GameObject("CenterOfMass").transform;
				centerOfMass.parent = transform;
				centerOfMass.localPosition = Vector3.zero;
			}
		}

		void FixedUpdate()
		{
			if (body == null)
				body = GetComponent<Rigidbody>();
			if (body == null || body.isKinematic)
				return;

			float dt = Time.fixedDeltaTime;
			float mass = body.mass > 0f ? body.mass : 1f;
			bool drive = false, brake = false;
			float grip = 0f;
			foreach (Wheel w in wheels)
			{
				drive |= w.drive;
				brake |= w.brake;
				grip += w.sidewayFrictionFactor / wheels.Length;
			}

			float speed = Vector3.Dot(body.velocity, transform.forward);
			if (drive)
				speed += Math.Clamp(throttleInput, -1f, 1f) * maxDriveForce / mass * dt;
			if (brake && brakeInput > 0f)
				speed = Toward(speed, Mathf.Clamp01(brakeInput) * maxBrakeForce / mass * dt);
			speed = Toward(speed, (kRollingResistance + aeroDrag * speed * speed / mass) * dt);
			speed = Math.Max(-maxSpeedReverse, Math.Min(maxSpeedForward, speed));

			float wheelAngle = Math.Clamp(steerInput, -1f, 1f) * maxSteerAngle * Mathf.Deg2Rad;
			float yawRate = speed * MathF.Tan(wheelAngle) / kWheelbase;
			float maxYawRate = Math.Max(0f, tireFriction * grip) * 9.81f / Math.Max(Math.Abs(speed), 1f);
			yawRate = Math.Max(-maxYawRate, Math.Min(maxYawRate, yawRate));

			Vector3 forward = transform.forward;
			body.velocity = new Vector3(forward.x, 0f, forward.z).normalized * speed;
			body.angularVelocity = new Vector3(0f, yawRate, 0f);	// the physics step turns the heading
		}

		static float Toward(float speed, float step)	// slows towards 0 without passing it
		{
			return speed > 0f ? Math.Max(0f, speed - step) : Math.Min(0f, speed + step);
		}
	}

	public class VehicleAudio : MonoBehaviour
	{
		public int simulatedGear;
		public float simulatedEngineRpm;

		const int kGears = 6;
		const float kIdleRpm = 800f;
		const float kMaxRpm = 7000f;

		/// <summary>
		/// Only the gear and RPM numbers are computed here, whereas EVP's VehicleAudio also plays
		/// the vehicle sounds.
		/// </summary>
		void Update()
		{
			VehicleController vehicle = GetComponent<VehicleController>();
			Rigidbody body = GetComponent<Rigidbody>();
			if (vehicle == null || body == null)
				return;

			float gearSpan = Math.Max(vehicle.maxSpeedForward, 1f) / kGears;
			float speed = MathF.Sqrt(body.velocity.sqrMagnitude);
			simulatedGear = Math.Min(kGears, 1 + (int)(speed / gearSpan));
			simulatedEngineRpm = kIdleRpm + (kMaxRpm - kIdleRpm) * Math.Min(1f, (speed - (simulatedGear - 1) * gearSpan) / gearSpan);
		}
	}
}
