/*
 * Poses a driver's two hand targets from the car's steering wheel angle and hands them to the
 * Animator as IK goals. Start records each hand's rest pose. Update turns the wheel angle into one
 * angle per hand and offsets each hand from that rest pose. OnAnimatorIK then pins both hands and
 * both elbow hints to those transforms.
 */
using UnityEngine;

public class Hands : MonoBehaviour
{
	Animator animator;

	public Transform leftHand;
	public Transform amp;
	public Transform 뉳;
	public Transform 눳;
	public Transform 뉧;
	public Transform rightHand;
	public Transform 뉣;
	public Transform 눪;
	public Transform 눤;
	public Transform 뇷;
	public Transform leftElbow;
	public Transform rightElbow;


    private float steer, rightAngle, leftAngle, spareAngle;
    private Quaternion rightHandRotation;
    private Vector3 rightHandPosition;
    private Quaternion leftHandRotation;
    private Vector3 leftHandPosition;
    private Quaternion initialRotation3;
    private Vector3 initialPosition3;
    private Quaternion initialRotation4;
    private Vector3 initialPosition4;
    private Quaternion initialRotation5;
    private Vector3 initialPosition5;
    private Quaternion initialRotation6;
    private Vector3 initialPosition6;


	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();

        // Rest poses are kept so each frame's offset starts from the original pose instead of
        // building on the previous frame's result.
        rightHandRotation = rightHand.localRotation;
        rightHandPosition = rightHand.localPosition;
        leftHandRotation = leftHand.localRotation;
        leftHandPosition = leftHand.localPosition;
        initialRotation3 = 눪.localRotation;
        initialPosition3 = 눪.localPosition;
        initialRotation4 = 뉳.localRotation;
        initialPosition4 = 뉳.localPosition;
        initialRotation5 = 뇷.localRotation;
        initialPosition5 = 뇷.localPosition;
        initialRotation6 = 뉧.localRotation;
        initialPosition6 = 뉧.localPosition;
	}

    /// <summary>
    /// Weights of 1 make the IK goals and elbow hints fully replace the animated hand and elbow
    /// placement.
    /// </summary>
    private float leftWeight = 1f;
    private float rightWeight = 1f;


    // Update is called once per frame
    void Update()
    {
        // Expects a RoarCar on the parent or on one of its ancestors, since the search starts at
        // the parent itself.
        steer = transform.parent.GetComponentInParent<RoarCar>().GetSteeringWheelAngle();

        if (steer < -340)
        {
            steer = -340;
        }

        if (steer > 340)
        {
            steer = 340;
        }

        // The right hand moves only for negative angles. At -70 it gets 30, and from -100 to -190
        // it holds 60. Past -190 the second formula brings it back to 0 by -280, and it climbs
        // again to 60 at the -340 clamp.
        rightAngle = -steer - 40;

        if (steer < -190)
            rightAngle = -steer - 280;

        if (rightAngle < 0)
        {
            rightAngle = 0;
        }

        if (rightAngle > 60)
        {
            rightAngle = 60;
        }

        // Tilt and roll grow with the angle, and at the 60 limit the hand also shifts 0.078 along
        // local x.
        rightHand.localRotation = rightHandRotation * Quaternion.Euler(new Vector3(-rightAngle, 0, rightAngle * 0.5f));
        rightHand.localPosition = rightHandPosition - new Vector3(rightAngle * 0.0013f, 0, 0);


        // Mirrors the right hand: positive steer drives the left hand, and the roll and the x
        // shift have the opposite sign.
        leftAngle = steer - 40;

        if (steer > 190)
            leftAngle = steer - 280;
        if (leftAngle < 0)
        {
            leftAngle = 0;
        }

        if (leftAngle > 60)
        {
            leftAngle = 60;
        }

        leftHand.localRotation = leftHandRotation * Quaternion.Euler(new Vector3(-leftAngle, 0, leftAngle * -0.5f));
        leftHand.localPosition = leftHandPosition - new Vector3(leftAngle * -0.0013f, 0, 0);
    }
    void FixedUpdate()
    {
    }

    /// <summary>
    /// Unity runs this in the animation pass after Update, so the goals use this frame's hand
    /// transforms, taken in world space.
    /// </summary>
    void OnAnimatorIK()
    {
        animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, leftWeight);
        animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, rightWeight);

        animator.SetIKHintPosition(AvatarIKHint.LeftElbow, leftElbow.position);
        animator.SetIKHintPosition(AvatarIKHint.RightElbow, rightElbow.position);

        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftWeight);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightWeight);

        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);
        animator.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);

        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftWeight);
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rightWeight);

        animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHand.rotation);
        animator.SetIKRotation(AvatarIKGoal.RightHand, rightHand.rotation);
    }
}
