/*
 * Keeps a car's pose in step across a multiplayer race. Start picks a role once. Without a
 * NetEntity the component drives the local RoarCar, and during a race Update broadcasts its
 * position, Euler rotation, speed, steering angle and flag bits at most ten times a second. With a
 * NetEntity it registers OnReceive, and Update eases the transform toward the last state received
 * from that car's participant. Both roles fill the flags and steer fields, which GetNetworkFlag
 * and the public field expose.
 */
using UnityEngine;
using Net;

public class RtmPlayerSync : MonoBehaviour
{
	public enum NetworkFlags
	{
		Headlight,
		Collision
	}

	public float steer;

	private const float sendInterval = 0.1f;
	private const float collisionFlagTime = 0.5f;	// The Collision flag stays on this long after a hit
	private const float smoothing = 10f;

	private int flags;
	private RoarCar car;
	private float lastSendTime;
	/// <summary>
	/// Starts far in the past, so the Collision bit is not set before the first hit.
	/// </summary>
	private float lastCollisionTime = -1000f;
	private bool hasTarget;
	private Vector3 targetPosition;
	private Quaternion targetRotation;

	void Start()
	{
		if (null == GetComponent<NetEntity>())
		{
			car = GetComponent<RoarCar>();	// The player's car: sends its state
		}
		else if (null != NetworkUtils.Instance())
		{
			NetworkUtils.Instance().AddReceiveCallback(new ReceiveCallback(OnReceive));	// The opponent's car: follows the received state
		}
	}

	public bool GetNetworkFlag(NetworkFlags f)
	{
		// Tests the bit at the enum's position: Headlight is mask 1 and Collision is mask 2.
		return 0 != (flags & (1 << (int)f));
	}

	void Update()
	{
		if (null != car)
		{
			UpdateSending();
		}
		else if (hasTarget)
		{
			// This is the fraction of the remaining gap closed this frame. At 60 fps it is about
			// 10 × 0.0167 ≈ 0.17, and any frame longer than 0.1 s snaps straight to the target.
			float t = Mathf.Clamp01(smoothing * Time.deltaTime);
			transform.position = Vector3.Lerp(transform.position, targetPosition, t);
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, t);
		}
	}

	void UpdateSending()
	{
		if (GameManager.GetGameMode() != GameManager.EnGameModeType.Multiplayer || null == GameManager.getInstance()
			|| GameManager.getInstance().GetCurrentState() != GameManager.EState.InRace || null == NetworkUtils.Instance())
			return;
		// Throttles sends to one every 0.1 s, about ten a second.
		if (Time.time - lastSendTime < sendInterval)
			return;
		lastSendTime = Time.time;

		EVP.VehicleController vehicle = GetComponent<EVP.VehicleController>();
		steer = car.GetSteering() * (null != vehicle ? vehicle.maxSteerAngle : 35f);
		// Headlight is always set, so the sent flags are 1, or 3 within 0.5 s after a collision.
		flags = 1 << (int)NetworkFlags.Headlight;
		if (Time.time - lastCollisionTime < collisionFlagTime)
			flags |= 1 << (int)NetworkFlags.Collision;

		CarStateMessage message = new CarStateMessage();
		message.positionX = transform.position.x;
		message.positionY = transform.position.y;
		message.positionZ = transform.position.z;
		message.rotationX = transform.eulerAngles.x;
		message.rotationY = transform.eulerAngles.y;
		message.rotationZ = transform.eulerAngles.z;
		message.speed = car.GetForwardSpeed();
		message.steer = steer;
		message.flags = flags;
		NetworkUtils.Instance().SendMessage(false, message, byte.MaxValue);
	}

	void OnCollisionEnter(Collision collision)
	{
		lastCollisionTime = Time.time;
	}

	void OnReceive(bool success, string sender, Message message)
	{
		// Unity's equality reports a destroyed component as null, so a message arriving after
		// destruction does nothing.
		if (this == null || !(message is CarStateMessage))
			return;
		Participant participant = NetworkUtils.Instance().GetParticipant(sender);
		if (null == participant || participant.GetCar() != GetComponent<NetEntity>())
			return;	// Another participant's car
		CarStateMessage state = (CarStateMessage)message;
		targetPosition = new Vector3(state.positionX, state.positionY, state.positionZ);
		targetRotation = Quaternion.Euler(state.rotationX, state.rotationY, state.rotationZ);
		steer = state.steer;
		flags = state.flags;
		hasTarget = true;
	}
}
