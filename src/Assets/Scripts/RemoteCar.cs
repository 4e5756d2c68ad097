/*
 * Drives the visible state of a remote player's car from the RtmPlayerSync component on the same
 * object. Every frame it updates headlight glow, a collision sound, wheel roll and front-wheel
 * steering. Every three seconds it updates the name and time labels. Wheel roll is derived from
 * how far the transform moved since the previous frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteCar : MonoBehaviour
{
	#region Variables
	public Transform wheelLeft;
	public Transform wheelRight;
	public Transform wheelBackLeft;
	public Transform wheelBackRight;
	public Camera standCamera;
	public UILabel playerName;
	public UILabel playerScore;
	public Renderer bodyRenderer;
	public int bodyMaterial;
	public AudioSource collisionSound;

	Material material;
	private RtmPlayerSync networkSync;
	private Vector3 oldPosition;
	private float smoothAngle;
	private float currentSmoothAngle;
	private bool collisionStarted = false;
	#endregion


	private void Start()
	{
		oldPosition = transform.position;
		networkSync = GetComponent<RtmPlayerSync>();

		// Renderer.materials returns copies owned by this renderer, so the intensity set in Update
		// affects only this car. bodyMaterial must be a valid index into that array.
		material = bodyRenderer.materials[bodyMaterial];
		PhotoCamera(false);
		StartCoroutine(UpdateStatus());
	}

	private void Update()
	{
		// Headlights
		if (material != null)
		{
			if (networkSync.GetNetworkFlag(RtmPlayerSync.NetworkFlags.Headlight))
			{
				material.SetFloat("_Intensity", 3.0f);
			}
			else
			{
				material.SetFloat("_Intensity", 0.0f);
			}
		}

		// Check Collision start event
		if (collisionSound != null)
		{
			bool coll = networkSync.GetNetworkFlag(RtmPlayerSync.NetworkFlags.Collision);
			// Plays only on the frame the flag turns on, so a collision that lasts several frames
			// gives one sound.
			if(!collisionStarted && coll){
				collisionSound.Play();
			}
			collisionStarted = coll;
		}
		
		Vector3 diff = transform.position - oldPosition;

		// The y part of this cross product is negative when moving along the car's forward axis.
		// Moving backward flips sign to -1, so the wheels roll the other way.
		Vector3 cross = Vector3.Cross(transform.right, diff);
		float sign = 1;
		if (cross.y > 0.0f)
		{
			sign = -1;
		}
		
		// Uses the squared distance, so roll grows with the square of per-frame movement. For
		// example, moving 0.1 units forward adds 0.01 × 2000 = 20 degrees to each wheel's x angle.
		float dist = diff.sqrMagnitude * sign * 2000;
		
		// Eases toward the synced steer value with a 0.25-second smoothing time. Only the front
		// wheels take this angle, and the rear wheels keep y at 0.
		smoothAngle = Mathf.SmoothDamp(smoothAngle, networkSync.steer, ref currentSmoothAngle, 0.25f);

		wheelLeft.localEulerAngles = new Vector3(wheelLeft.localEulerAngles.x + dist, smoothAngle, 0);
		wheelRight.localEulerAngles = new Vector3(wheelRight.localEulerAngles.x + dist, smoothAngle, 0);
		wheelBackLeft.localEulerAngles = new Vector3(wheelBackLeft.localEulerAngles.x + dist, 0, 0);
		wheelBackRight.localEulerAngles = new Vector3(wheelBackRight.localEulerAngles.x + dist, 0, 0);
		oldPosition = transform.position;
	}

	private IEnumerator UpdateStatus()
	{
		while (true)
		{
			if (playerName != null)
			{
				playerName.text = NetworkUtils.GetPlayerName();
			}

			if (playerScore != null)
			{
				playerScore.text = NetworkUtils.GetOpponentTime().ToString("F2");
			}
			
			// The loop runs until the object is disabled or destroyed, which stops the coroutine.
			yield return new WaitForSeconds(3.0f);
		}
	}

	public void PhotoCamera(bool enable)
	{
		if (standCamera == null)
		{
			return;
		}

		standCamera.gameObject.SetActive(enable);
	}
}
