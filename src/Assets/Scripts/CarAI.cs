/*
 * Drives a car around the track by following the shared waypoint list from RoadDefinition. Each
 * Update checks the race state first. CalculateSteer then picks the current waypoint, measures the
 * angle to it, and pushes a steering value and a braking factor into ring buffers. ControlCar
 * averages those buffers into left or right presses and an external brake on RoarCar. A stuck
 * check brakes the car for 1.5 s once it stands still, and 10 s without reaching a waypoint
 * teleports it back onto the track. The car also boosts while the current player is ahead of it.
 */
using UnityEngine;
using System.Collections;
using EVP;

[RequireComponent(typeof(RoarCar))]
[RequireComponent(typeof(VehicleController))]
public class CarAI : MonoBehaviour
{
    //Components:
    private RoadDefinition roadDef;
    /// <summary>
    /// Index of the waypoint being chased. It stays -1 when Start found no nearby waypoint, and
    /// that keeps Update idle.
    /// </summary>
    private int curIndex = -1;
    private RoarCar car;

    //Status:
    private Vector3 curTarget;
    private float steer;
    /// <summary>
    /// Set by CheckMoving when the car has stood still. While it is true, no waypoint progress or
    /// new braking samples are made and ControlCar holds the brake.
    /// </summary>
    private bool stopped = false;

    /// <summary>
    /// Last time the car was seen moving. Standing still for more than 0.5 s past this counts as
    /// stuck.
    /// </summary>
    private float stopTimer;
    /// <summary>
    /// Last time a waypoint was reached or a recovery was done. Once 10 s pass after it,
    /// OffTrackRecover runs.
    /// </summary>
    private float retryTimer;

    /// <summary>
    /// The buffers keep the last 10 braking factors and the last 5 steering values. ControlCar
    /// averages them to smooth the output, and each write index wraps with modulo.
    /// </summary>
    private const int ANGLE_SAMPLES = 10;
    private const int STEER_SAMPLES = 5;
    private float[] angleBuffer;
    private int angleBufferIndex;
    private float[] steerBuffer;
    private int steerBufferIndex;

    private float aiReactionTime;
    /// <summary>
    /// Game state captured in Start. OnGameEvent compares against it.
    /// </summary>
    GameManager.EState lastGameState;

    // Use this for initialization
    void Start()
    {
        retryTimer = Time.time;

        roadDef = RoadDefinition.instance;
        angleBuffer = new float[ANGLE_SAMPLES];
        steerBuffer = new float[STEER_SAMPLES];

        if (null == roadDef)
        {
            Debug.LogError("WayPoints not found!");
        }

        car = GetComponent<RoarCar>();
        if (null == roadDef || null == car)
            return;

        stopTimer = Time.time;

        // Starts from the nearest waypoint rather than index 0, so a car placed mid-track does not
        // turn back to the first waypoint.
        curIndex = RoadDefinition.GetNearestVectorIndex(roadDef.waypoints, transform.position, 1000);
        if (curIndex >= 0)
        {
            curTarget = roadDef.waypoints[curIndex];
        }

        GameManager.getInstance().gameEvent += OnGameEvent;
        lastGameState = GameManager.getInstance().GetCurrentState();
    }

    void OnDestroy()
    {
        if (null != GameManager.getInstance())
        {
            GameManager.getInstance().gameEvent -= OnGameEvent;
        }
    }

    /// <summary>
    /// On the change from waitingStart to InRace, stopTimer is reset. This keeps the time spent
    /// waiting on the grid from counting as being stuck.
    /// </summary>
    void OnGameEvent()
    {
        if (lastGameState == GameManager.EState.waitingStart && GameManager.getInstance().GetCurrentState() == GameManager.EState.InRace)
        {
            stopTimer = Time.time;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (null == roadDef)
            return;

        // Once the car has driven the maximum number of laps, it is stopped and gets no further
        // input.
        if (null != GameManager.getInstance() && GameManager.GetGameMode() != GameManager.EnGameModeType.MainMenu && car.GetLap() >= GameManager.getInstance().GetMaxLaps())
        {
            car.SetStopped(true);
            return;
        }

        // The guards below keep the car idle before the start and while waiting for players;
        // outside the main menu the car does not drive during waitingStart.
        if (GameManager.GetGameMode() != GameManager.EnGameModeType.MainMenu && GameManager.getInstance().GetCurrentState() == GameManager.EState.waitingStart)
            return;

        if (GameManager.getInstance().GetCurrentState() == GameManager.EState.waitingForPlayers)
            return;

        if (curIndex < 0)
            return;

        CalculateSteer();
        ControlCar();

        if (null!=GameManager.getInstance().currentPlayer)
        {
            // Boosts while the player is a lap ahead, or on the same lap and more than one
            // waypoint ahead. For example, an AI at waypoint 5 boosts when the player is at 7 but
            // not at 6.
            if (GameManager.getInstance().currentPlayer.GetLap() > car.GetLap() || 
                (GameManager.getInstance().currentPlayer.GetLap() == car.GetLap() && 
                    GameManager.getInstance().currentPlayer.GetWaypoint() > car.GetWaypoint()+1))
            {
                car.StartBoost();
            }
            else
            {
                car.StopBoost();
            }
        } 
    }

    /// <summary>
    /// Puts the car back on its current target waypoint, facing the next one (wrapping after the
    /// last). This runs only during InRace.
    /// </summary>
    void OffTrackRecover()
    {
        if (null == roadDef)
            return;

        if (GameManager.getInstance().GetCurrentState() != GameManager.EState.InRace)
            return;

        int num = curIndex;

        if (num >= 0 && num < roadDef.waypoints.Count)
        {
            transform.position = roadDef.waypoints[num];
            int numNext = (num + 1) % roadDef.waypoints.Count;
            transform.LookAt(roadDef.waypoints[numNext]);

            RaycastHit hit = new RaycastHit();
            // Casts 50 units down from 10 units above the waypoint against layer mask 1024 (only
            // layer 10), then sets the car 0.1 above the hit. Without a hit, the car is lifted 1
            // unit instead.
            bool raycastResult = Physics.Raycast(transform.position + new Vector3(0, 10, 0), Vector3.down, out hit, 50.0f, 1024);
            if (raycastResult)
            {
                transform.position = new Vector3(transform.position.x, hit.point.y + 0.1f, transform.position.z);
            }
            else
            {
                transform.position += new Vector3(0, 1, 0);
            }

            // Clearing both velocities stops the teleported car from keeping its old motion.
            Rigidbody rigidbody = GetComponent<Rigidbody>();
            if (null != rigidbody)
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }
    }

    private void CalculateSteer()
    {
        if(Time.time - retryTimer > 10.0f)
        {
            OffTrackRecover();
            retryTimer = Time.time;
        }

        // While stopped, a zero is pushed so the averaged steering returns to centre. Returning
        // here also skips CheckMoving, so only one restart coroutine starts per stop.
        if (stopped)
        {
            steer = 0.0f;

            steerBuffer[steerBufferIndex] = steer;
            steerBufferIndex = (steerBufferIndex + 1) % STEER_SAMPLES;
            return;
        }

        Vector3 vecToCurTarget = transform.position - roadDef.waypoints[curIndex];
        // The squared compare counts a waypoint as reached within 8 units (64 squared). The index
        // then wraps to 0 after the last waypoint.
        if (vecToCurTarget.sqrMagnitude < 8.0f * 8.0f)
        {
            curIndex++;
            curIndex = curIndex % roadDef.waypoints.Count;
            curTarget = roadDef.waypoints[curIndex];
            retryTimer = Time.time;
        }

        CheckMoving();

        Vector3 realDirection = curTarget - transform.position;

        float angle = Vector3.Angle(realDirection, transform.forward);
        float calendAngle = 0.0f;
        // The braking factor is set only for sharp angles at speed: 60° gives sin 20° ≈ 0.34, and
        // 45° gives sin 15° ≈ 0.26.
        if (angle > 25.0f && car.GetSpeed() > 35.0f)
        {
            calendAngle = Mathf.Sin(Mathf.Deg2Rad * angle / 3.0f);
        }

        // Below 0.3, the code looks one waypoint further ahead. At speeds above 75, a 50° angle to
        // it gives sin 25° ≈ 0.42. Both formulas stay within 0..1.
        if (calendAngle < 0.3f)
        {
            int followingIndex = curIndex + 1;
            followingIndex = followingIndex % roadDef.waypoints.Count;
            Vector3 followingTarget = roadDef.waypoints[followingIndex];

            Vector3 followingDirection = followingTarget - transform.position;
            float followingRotation = Vector3.Angle(followingDirection, transform.forward);
            if (followingRotation > 25.0f && car.GetSpeed() > 75.0f)
            {
                calendAngle = Mathf.Sin(Mathf.Deg2Rad * followingRotation / 2.0f);
            }
        }

        angleBuffer[angleBufferIndex] = calendAngle;
        angleBufferIndex = (angleBufferIndex + 1) % ANGLE_SAMPLES;

        // Vector3.Angle is unsigned, so the sign of the cross product's y picks the side to turn.
        // It is negated before being applied to steer.
        Vector3 cross = Vector3.Cross(realDirection, transform.forward);
        float angleDir = Mathf.Sign(cross.y);

        if (angle > 60.0f)
        {
            angle = 60.0f;
        }
        // Steering grows with the square of the angle, which is capped at 60°: 8° gives about 0.1,
        // 20° gives 0.6, and 60° gives 5.4.
        steer = 0.0015f * angle * angle;
        steer *= -angleDir;

        steerBuffer[steerBufferIndex] = steer;
        steerBufferIndex = (steerBufferIndex + 1) % STEER_SAMPLES;
    }

    /// <summary>
    /// Marks the car stopped after it has stayed below speed 0.3 for over 0.5 s, and starts the
    /// coroutine that releases it. Any movement refreshes the timer.
    /// </summary>
    private void CheckMoving()
    {
        if (car.GetSpeed() < 0.3f)
        {
            if (Time.time - stopTimer > 0.5f)
            {
                stopped = true;
                StartCoroutine(RestartDrivingCoroutine());
            }
        }
        else
        {
            stopTimer = Time.time;
            stopped = false;
        }
    }

    /// <summary>
    /// Releases the stop after 1.5 s and resets stopTimer, so the car gets another 0.5 s to start
    /// moving before it counts as stuck again.
    /// </summary>
    IEnumerator RestartDrivingCoroutine()
    {
        yield return new WaitForSeconds(1.5f);

        stopTimer = Time.time;
        stopped = false;
    }

    private void ControlCar()
    {
        if (stopped)
        {
            car.PressBrake();
        }

        float currentSteer = 0.0f;
        for (int i = 0; i < STEER_SAMPLES; i++)
        {
            currentSteer += steerBuffer[i];
        }
        currentSteer /= STEER_SAMPLES;

        // Differences under 0.1 are ignored, so the car does not flip between left and right
        // around its target steering.
        float steerDir = currentSteer - car.GetSteering();
        if (Mathf.Abs(steerDir) < 0.1f)
        {
            steerDir = 0.0f;
        }

        if (steerDir < 0.0f)
        {
            car.PressLeft();
        }
        else if (steerDir > 0.0f)
        {
            car.PressRight();
        }

        // The averaged braking factor is passed to the car as an external brake amount.
        float currentAngle = 0.0f;
        for (int i = 0; i < ANGLE_SAMPLES; i++)
        {
            currentAngle += angleBuffer[i];
        }
        currentAngle /= ANGLE_SAMPLES;
        car.SetExternalBrake(currentAngle);
    }
}
