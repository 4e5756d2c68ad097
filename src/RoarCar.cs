/*
 * Drives one race car each frame on top of the EVP vehicle controller. It turns one-frame button
 * presses into throttle, brake and steering, follows the road's waypoints, counts laps and
 * distance, and times how long the car stays above 50 and 100 km/h. Press methods only set flags,
 * which UpdateSteering copies into the turning and braking state and then clears, so callers press
 * again every frame they want an input held. The car registers with the GameManager singleton in
 * Start, and that singleton's state decides whether it brakes, drives or does nothing. Trigger
 * contacts with the finish line and two checkpoints decide lap completion, and delegates report
 * laps, hint points and collisions to subscribers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class RoarCar : MonoBehaviour
{
    public Transform wheelsRoot;    // Rotated around its z axis with the steering angle
    public Indicator engineRpmIndicator;    // Show engine's RPM
    public Indicator speedIndicator;    // Show car's travel speed
    public GameObject wingWingHit;  // Hidden when the car is frozen
    public Transform smokeFrontLeft, smokeFrontRight;
    public GameObject noNitro;
    public GameObject fire;
    public UILabel labelPoint, labelPoint2; // Both labels show the same text
    public Camera previewCamera;    // Rendering the first-person view, disabled on awake
    public GameObject space;
    public GameObject doit;
    public GameObject crazySide;    // Shown now and then when the car shifts up
    public AudioSource horn;    // The horn audio source
    public Action<RoarCar> onFinishLap;   // Event of when finishing one lap
    public Action<RoarCar, int> onRemoveHintPoint;    // Event when touching a hint point
    public Action<Collision> onCarCollision;    // Event when crashing with another object
    
    public bool automatic = true;   // Respawn the car when it stays idle
    public bool smoothSteering = true;  // Steering moves gradually towards the pressed direction
    
    [Header("Information")]
    public int carValue = 15000;
    public float maxSpeed = 0.45f;
    public float brakePower = 0.55f;
    public float grip = 0.45f;
    public float traction = 0.5f;
    public float startSpeed = 0.65f;
    public float breakSpeed = 0.6f;
    public float effReverseSpeed;
    public float effEnginePower;
    public bool isGhost;  // Set on the ghost cars

    private const float Two_2 = 0.01f;  // Constant variable
    private RoadDefinition roadDefinition;      // We store all roads' information in RoadDefinition class
    private EVP.VehicleController vehicleController;    // Vehicle physics
    private EVP.VehicleAudio vehicleAudio;  // Vehicle audio, also provides gear and RPM
    private float inputSteer = 0;   // Current steering, -1 (left) to 1 (right)
    private bool inputTurnLeft = false; // Is left pressed this frame
    private bool inputTurnRight = false;    // Is right pressed this frame
    private bool inputReverse = false;   // Is reverse pressed this frame
    private bool inputBrake = false;    // Is brake pressed this frame
    private float externalBrake = 0;    // Brake applied from outside, used when above 0.1
    private float idleCheckTime = 0;    // Last time the car was seen moving
    private GameManager.EState lastGameState;   // Game's state seen last time
    /// <summary>
    /// Set by the first checkpoint's trigger. The finish line only counts a lap when both
    /// checkpoints were reached with the second one later, and CompleteLap clears all four values.
    /// </summary>
    private bool checkpointReached = false;
    private float checkpointTime = 0;
    private bool secondCheckpointReached = false;
    private float secondCheckpointTime = 0;
    /// <summary>
    /// Time.time when the current lap began. It is reset by OnReset and on each completed lap, and
    /// GetRaceTime reads it after the race.
    /// </summary>
    private float lapStartTime = 0;
    /// <summary>
    /// Last even-numbered waypoint the car was on, used by FindWaypoint as the reference for
    /// judging direction; -1 until the first frame sets it.
    /// </summary>
    private int lastEvenWaypoint = -1;
    /// <summary>
    /// Waypoint that Respawn returns the car to. FindWaypoint moves it only in small steps along
    /// the track.
    /// </summary>
    private int respawnWaypoint = 0;
    /// <summary>
    /// Cleared by StopBoost, which lets BoostRoutine leave its wait loop and restore the physics
    /// values.
    /// </summary>
    private bool boosting = false;
    private bool boostRunning = false;   // BoostRoutine holds the values it will restore
    private Rigidbody rgd;  // Rigidbody
    private UnityEngine.Vector3 lastPosition;
    /// <summary>
    /// Gear from the previous frame, so UpdateGearEffect reacts only to an upshift.
    /// </summary>
    private int lastGear = 0;
    /// <summary>
    /// Latched the first frame the car reaches 100 km/h, along with the distance travelled by then;
    /// OnReset doesn't clear either value.
    /// </summary>
    private bool reached100 = false;
    private float distanceAt100 = 0;
    /// <summary>
    /// Small random offset added to the drawn steering wheel angle. SteerJitterRoutine picks a new
    /// target and GetSteeringWheelAngle smooths toward it.
    /// </summary>
    private float steerJitter = 0;
    private float steerJitterTarget = 0;
    private float steerJitterVelocity = 0;
    private bool turningLeft = false;
    private bool turningRight = false;
    private bool reversing = false;
    private bool hornPlaying = false;
    private bool braking = false;
    private int lap = 0;
    private int waypoint = 0;
    private float lastLapDuration = 0;
    private float currentLapDuration = 0;
    private bool goingForward = false;
    /// <summary>
    /// Sum of frame-to-frame position changes, so sideways, backward and vertical motion all add to
    /// it.
    /// </summary>
    private float distance = 0;
    private float speed = 0;
    /// <summary>
    /// Velocity along transform.forward. It is negative when the car rolls backward, which makes
    /// GetSpeedKmh negative too.
    /// </summary>
    private float forwardSpeed = 0;
    private float lateralSpeed = 0;
    private float timeAbove50 = 0;
    private float timeAbove100 = 0;
    private bool stopped = false;
    private float above50Since = -1;    // Time the car reached 50 km/h, -1 while slower
    private float above100Since = -1;   // Time the car reached 100 km/h, -1 while slower
    
    protected void Awake()  // Awake unity callback
    {
        // These components are fetched in Awake, so other scripts' Start methods can already call
        // the methods that use them.
        rgd = GetComponent<Rigidbody>();    // Get rigidbody
        vehicleController = GetComponent<EVP.VehicleController>();  // Get vehicle physics
        vehicleAudio = GetComponent<EVP.VehicleAudio>();    // Get vehicle audio
        
        if (null != previewCamera)  // Disable the preview camera
        {
            previewCamera.gameObject.SetActive(false);
        }
    }

    protected void Start()  // Start unity callback
    {
        // roadDefinition may stay null. Every method here that reads it either returns early or
        // skips that step when it is null.
        roadDefinition = RoadDefinition.instance;   // Get all road's information
        idleCheckTime = Time.time;

        if (null != GameManager.getInstance()) // Subscribe events
        {
            GameManager.getInstance().gameEvent += OnGameStateChanged;
            GameManager.getInstance().gameFinished += OnGameFinished;
            // Seeds the transition test in OnGameStateChanged with the state as it was at
            // registration.
            lastGameState = GameManager.getInstance().GetCurrentState();   // Get current game's state
            GameManager.getInstance().AddCar(this);       // Register this car
        }

        // OnReset runs after roadDefinition is set, so the respawn waypoint can be found from the
        // starting position.
        OnReset();
        // Started once; the routine loops for as long as this component's coroutines run.
        StartCoroutine(SteerJitterRoutine());
    }

    protected void OnDestroy()  // Cancel the registration and the events
    {
        // Unsubscribing here means GameManager events no longer call into this car after it is
        // destroyed.
        if (null != GameManager.getInstance())
        {
            GameManager.getInstance().RemoveCar(this);     // Cancel registration
            GameManager.getInstance().gameEvent -= OnGameStateChanged;
            GameManager.getInstance().gameFinished -= OnGameFinished;    // Cancel the event
        }
    }

    private void OnGameStateChanged()   // When the game starts playing, restart the idle check
    {
        // Only a step from the default state straight into InRace restarts the idle timer. Time
        // spent waiting before the start therefore doesn't count toward a respawn in AvoidIdle.
        if (lastGameState == default(GameManager.EState) && GameManager.getInstance().GetCurrentState() == GameManager.EState.InRace)
        {
            idleCheckTime = Time.time;
        }
        // Updated on every event, so a later move back into InRace from another state doesn't
        // restart the timer.
        lastGameState = GameManager.getInstance().GetCurrentState();
    }

    private void OnGameFinished()   // Add the still running high speed times
    {
        // above50Since > 0 marks an interval that is still open, and its elapsed time is added
        // just as UpdateSpeedTimers adds it when the speed drops.
        if (GetSpeedKmh() >= 50 && above50Since > 0)       
        {
            float time = Time.time - above50Since;
            SetTimeAbove50(GetTimeAbove50() + time);
        }
        if (GetSpeedKmh() >= 100 && above100Since > 0)
        {
            float time = Time.time - above100Since;
            SetTimeAbove100(GetTimeAbove100() + time);
        }
    }

    protected void Update() // update unity callback, run every frame
    {
        // Order matters: UpdateProgress refreshes the velocities, so driving, indicators, timers
        // and the 100 km/h check all read this frame's speed.
        UpdateProgress();
        UpdateDriving();
        UpdateIndicators();
        UpdateSpeedTimers();
        UpdateGearEffect();
        // The latch makes distanceAt100 record the distance only the first time 100 km/h is
        // reached.
        if (GetSpeedKmh() >= 100 && !reached100)
        {
            reached100 = true;
            distanceAt100 = GetDistance();
        }
    }

    private void UpdateGearEffect()
    {
        // An upshift that lands in gear 2, 3 or 4 (for example 1 to 2 or 3 to 4) shows crazySide
        // with 40% chance. Upshifts into gear 5 or higher never show it.
        if (null != crazySide && GetGear() > 1 && GetGear() < 5 && GetGear() > lastGear && UnityEngine.Random.Range(0f, 1f) < 0.4f)
        {
            crazySide.SetActive(true);
        }
        lastGear = GetGear();
    }

    private void UpdateProgress()
    {
        // Velocities are refreshed first, so the speeds read later in this frame are current.
        UpdateVelocities();
        // Distance grows by the straight-line step since the last frame, even before the race
        // starts or without a road definition.
        SetDistance(GetDistance() + UnityEngine.Vector3.Distance(transform.position, lastPosition));
        lastPosition = transform.position;
        if (null == roadDefinition || null == GameManager.getInstance())
        {
            return;
        }
        FindWaypoint();         // Find which waypoint the car is at
        // For example, Time.time 95.2 with a lap start of 60.0 gives a current lap time of 35.2 s.
        SetCurrentLapDuration(Time.time - lapStartTime);
    }

    private void UpdateDriving()
    {
        if (null == GameManager.getInstance())
        {
            return;
        }
        // brakeInput is cleared every frame, so the brake only stays on while one of the branches
        // below sets it again.
        vehicleController.brakeInput = 0;
        GameManager.EState state = GameManager.getInstance().GetCurrentState();

        if (state == GameManager.EState.waitingForPlayers)    // The game is over, brake
        {
            // PressBrake here makes the check just below apply full brake in this same frame.
            PressBrake();
        }

        // Full brake wins over every other input and skips steering, so the press flags other than
        // brake are kept for a later frame.
        if (inputBrake || state == default(GameManager.EState) || IsStopped())
        {
            vehicleController.throttleInput = 0;
            vehicleController.brakeInput = 1;
            inputBrake = false;     // The brake is pressed for this frame only
            return;
        }

        if (state != GameManager.EState.InRace)    // If the game is not playing right now, return here.
        {
            return;
        }

        if (automatic)
        {
            AvoidIdle();
        }

        if (inputReverse)
        {
            // Reverse first brakes while the car moves forward faster than 1.5 units per second,
            // then drives backward once slower. For example, it brakes at 3.0 and applies throttle
            // -1 at 1.0.
            if (GetForwardSpeed() > 1.5f)
            {
                vehicleController.throttleInput = 0;
                vehicleController.brakeInput = 1;
            }
            else
            {
                vehicleController.throttleInput = -1;
            }
        }
        else
        {
            // With no reverse pressed the throttle is always full; there is no coasting state.
            vehicleController.throttleInput = 1;
        }

        // An external brake above 0.1 overrides the throttle chosen above, with brake force equal
        // to its value, so a value of 0.05 has no effect.
        if (externalBrake > 0.1f)
        {
            vehicleController.throttleInput = 0;
            vehicleController.brakeInput = externalBrake;
        }

        UpdateSteering();
    }

    private void UpdateIndicators()
    {
        if (null != engineRpmIndicator) // Show the RPM on GUI
        {
            // Both indicators take their value through the same mps field: engine RPM for one and
            // km/h for the other.
            engineRpmIndicator.mps = GetEngineRpm();
        }

        if (null != speedIndicator) // Show the speed on GUI
        {
            speedIndicator.mps = GetSpeedKmh();
        }
    }

    private void UpdateSpeedTimers()   // Time spent above 50 and 100 km/h
    {
        if (null == GameManager.getInstance())
        {
            return;
        }

        // Outside InRace nothing is opened or closed, so an interval still open when the race
        // leaves InRace stays open.
        if (GameManager.getInstance().GetCurrentState() != GameManager.EState.InRace)
        {
            return;
        }

        // Each threshold keeps the start time of an open interval. When the speed drops below it,
        // the elapsed time is added to the total and the start goes back to -1. For example,
        // staying above 50 from 10.0 s to 14.5 s adds 4.5 s.
        if (GetSpeedKmh() >= 50)     // 50 km/h
        {
            if (above50Since < 0)
            {
                above50Since = Time.time;
            }
        }
        else if (above50Since > 0)
        {
            float time = Time.time - above50Since;      // Time spent above 50 km/h
            SetTimeAbove50(GetTimeAbove50() + time);
            above50Since = -1;
        }

        if (GetSpeedKmh() >= 100)    // 100 km/h
        {
            if (above100Since < 0)
            {
                above100Since = Time.time;
            }
        }
        else if (above100Since > 0)
        {
            float time = Time.time - above100Since;     // Time spent above 100 km/h
            SetTimeAbove100(GetTimeAbove100() + time);
            above100Since = -1;
        }
    }
    
    private void SetTurningLeft(bool a)
    {
        turningLeft = a;
    }
    
    public bool IsTurningLeft()
    {
        return turningLeft;
    }

    private void SetTurningRight(bool a)
    {
        turningRight = a;
    }
    
    public bool IsTurningRight()
    {
        return turningRight;
    }
    
    private void SetReversing(bool a)
    {
        reversing = a;
    }
    
    public bool IsReversing()
    {
        return reversing;
    }

    /// <summary>
    /// Reads the physics controller directly, so it reflects whatever UpdateDriving or Freeze last
    /// wrote.
    /// </summary>
    public float GetBrakeInput()
    {
        return vehicleController.brakeInput;
    }

    private void SetHornPlaying(bool a)
    {
        hornPlaying = a;
    }
    
    public bool IsHornPlaying()
    {
        return hornPlaying;
    }

    private void SetBraking(bool a)
    {
        braking = a;
    }
    
    public bool IsBraking()
    {
        return braking;
    }

    public float GetThrottleInput()
    {
        return vehicleController.throttleInput;
    }

    public float GetSteering()
    {
        return inputSteer;
    }

    public void SetSteering(float a)
    {
        inputSteer = a;
    }

    public float GetSteeringWheelAngle()     // Steering angle with a little speed dependent jitter
    {
        // The jitter advances by Time.deltaTime on every call, so calling this more than once per
        // frame moves it further.
        steerJitter = UnityEngine.Mathf.SmoothDamp(steerJitter, steerJitterTarget, ref steerJitterVelocity, 0.05f);
        // Jitter scales with speed up to 70 km/h: none when stopped, half at 35 km/h and full at
        // 70 km/h and above. A negative speed clamps to zero.
        float a = steerJitter * UnityEngine.Mathf.Clamp01(GetSpeedKmh() / 70.0f);
        // Maps the -1..1 steering range to 70..-70 degrees, so full right steering (1) gives -70.
        return (inputSteer + a) * -70.0f;
    }

    /// <summary>
    /// Picks a new random jitter target within ±0.01 every 0.05 s.
    /// </summary>
    private IEnumerator SteerJitterRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            steerJitterTarget = UnityEngine.Random.Range(-0.01f, 0.01f);
        }
    }
    
    private void UpdateSteering()
    {
        // The getters see this frame's presses before the flags are cleared below.
        SetTurningLeft(inputTurnLeft);
        SetTurningRight(inputTurnRight);
        SetReversing(inputReverse);
        SetBraking(inputBrake);
        // With smoothSteering off, inputSteer stays at whatever SetSteering last wrote, and the
        // press flags only feed the getters.
        if (smoothSteering)
        {
            if (inputTurnLeft && inputTurnRight)
            {
                // Both directions pressed: keep the current steering
            }
            else if (inputTurnLeft)
            {
                // Turning back toward center is faster (9.5 per second) than turning further out
                // (2.5 per second). From 0, full left takes 0.4 s; from full right, returning to
                // center takes about 0.1 s.
                if (inputSteer > 0)
                {
                    inputSteer -= 9.5f * Time.deltaTime;
                }
                else
                {
                    inputSteer -= 2.5f * Time.deltaTime;
                }

                if (inputSteer < -1)
                {
                    inputSteer = -1;
                }
            }
            else if (inputTurnRight)
            {
                if (inputSteer < 0)
                {
                    inputSteer += 9.5f * Time.deltaTime;
                }
                else
                {
                    inputSteer += 2.5f * Time.deltaTime;
                }

                if (inputSteer > 1)
                {
                    inputSteer = 1;
                }
            }
            else
            {
                // With no direction pressed, steering returns to center at 3 per second. It snaps
                // to zero once within 4 × deltaTime so it doesn't overshoot; at 60 fps that band
                // is about 0.067.
                if (UnityEngine.Mathf.Abs(inputSteer) < 4.0f * Time.deltaTime)
                {
                    inputSteer = 0;
                }
                else if (inputSteer > 0)
                {
                    inputSteer -= 3 * Time.deltaTime;
                }
                else if (inputSteer < 0)
                {
                    inputSteer += 3 * Time.deltaTime;
                }
            }
        }
        
        vehicleController.steerInput = inputSteer;
        
        // Each press lasts one frame only; a held button must call its Press method again every
        // frame.
        inputTurnLeft = false;
        inputTurnRight = false;
        inputReverse = false;
        inputBrake = false;

        if (null != wheelsRoot)
        {
            // Only the z angle of wheelsRoot is driven; the x and y angles are kept.
            wheelsRoot.localEulerAngles = new UnityEngine.Vector3(wheelsRoot.localEulerAngles.x, wheelsRoot.localEulerAngles.y, GetSteeringWheelAngle());
        }
    }
    
    private void AvoidIdle()
    {
        // If the car stays below 0.3 units per second for more than 2 s, it is respawned at
        // respawnWaypoint. The timer restarts after each respawn, so a stuck car is retried every
        // 2 s.
        if (GetSpeed() < 0.3f)    // The car is barely moving
        {
            if (Time.time - idleCheckTime > 2.0f)
            {
                Respawn(3.0f);
                idleCheckTime = Time.time;
            }
        }
        else
        {
            idleCheckTime = Time.time;
        }
    }
    
    public void PressLeft()
    {
        inputTurnLeft = true;
    }
    
    public void PressRight()
    {
        inputTurnRight = true;
    }
    
    public void PressReverse()
    {
        inputReverse = true;
    }
    
    public void PressBrake()
    {
        inputBrake = true;
    }
    
    public void SetExternalBrake(float a)
    {
        externalBrake = a;
    }

    private void UpdateVelocities()   // Project the velocity on the car's axes
    {
        SetForwardSpeed(UnityEngine.Vector3.Dot(rgd.velocity, transform.forward));
        SetLateralSpeed(UnityEngine.Vector3.Dot(rgd.velocity, transform.right));
        // Speed combines only the forward and right components, so motion along transform.up is
        // left out.
        SetSpeed(UnityEngine.Mathf.Sqrt(GetForwardSpeed() * GetForwardSpeed() + GetLateralSpeed() * GetLateralSpeed()));
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (null == roadDefinition)
        {
            return;
        }
        
        if (other.gameObject == roadDefinition.finishLine)  // Finish line
        {
            // The second checkpoint must come after the first, and CompleteLap clears both.
            // Crossing the line again without going around doesn't count, and neither does the
            // first crossing after OnReset.
            bool a = checkpointReached && secondCheckpointReached && secondCheckpointTime > checkpointTime;

            if (a)
            {
                SetLastLapDuration(Time.time - lapStartTime);
                lapStartTime = Time.time;
                CompleteLap();
            }

            if (a && null != onFinishLap)
            {
                onFinishLap(this);
            }
        }
        else if (other.gameObject == roadDefinition.firstCheckpoint)    // First checkpoint
        {
            checkpointReached = true;
            checkpointTime = Time.time;
        }
        else if (other.gameObject == roadDefinition.secondCheckpoint)  // Second checkpoint
        {
            secondCheckpointReached = true;
            secondCheckpointTime = Time.time;
        }
        else
        {
            // Any other trigger is looked up in the hint point list. The first match's index goes
            // to onRemoveHintPoint, and triggers not in the list are ignored.
            int hintPointIndex = -1;

            for (int i = 0; i < roadDefinition.hintPoints.Count; ++i)
            {
                if (roadDefinition.hintPoints[i].gameObject == other.gameObject)   // Car touched hint point
                {
                    hintPointIndex = i;
                    break;
                }
            }
            
            if (hintPointIndex >= 0 && null != onRemoveHintPoint)
            {
                onRemoveHintPoint(this, hintPointIndex);
            }
        }
    }

    protected void OnCollisionEnter(Collision collision)
    {
        if (null != onCarCollision)
        {
            onCarCollision(collision);
        }
    }
    
    private void FindWaypoint()
    {
        // The previous frame's waypoint is saved as the reference only when it is even.
        if (GetWaypoint() % 2 == 0)
        {
            lastEvenWaypoint = GetWaypoint();
        }

        SetWaypoint(RoadDefinition.GetNearestVectorIndex(roadDefinition.waypoints, transform.position, 2.0f));
        
        // respawnWaypoint follows the car only when the new waypoint is within 3 of it, or more
        // than Count - 3 away to cover the wrap past the last waypoint. With 100 waypoints, a move
        // from 99 to 0 differs by 99, so it follows; a jump of 10 leaves it where it was.
        if (UnityEngine.Mathf.Abs(respawnWaypoint - GetWaypoint()) < 4 || UnityEngine.Mathf.Abs(respawnWaypoint - GetWaypoint()) > roadDefinition.waypoints.Count - 3)
        {
            respawnWaypoint = GetWaypoint();
        }

        // c is the step from the reference. A step of 1 to 10 ahead counts as forward, and a step
        // below -10 is taken as the wrap past the start; for example, 98 to 2 gives c = -96.
        int c = GetWaypoint() - lastEvenWaypoint;

        if ((c > 0 && c <= 10) || c < -10) // Moving on along the track, or passed the start
        {
            SetGoingForward(true);
        }
        else if (GetWaypoint() < lastEvenWaypoint || c > 10)
        {
            // Backward is set only on an even waypoint that lies up to 10 behind the reference or
            // more than 10 ahead. When c is 0, or in the other cases on an odd waypoint, the
            // direction stays unchanged.
            if (GetWaypoint() % 2 == 0)
            {
                SetGoingForward(false);
            }
        }
    }

    private void CompleteLap()
    {
        // The checkpoint flags are cleared so the next lap must pass both checkpoints again.
        SetLap(GetLap() + 1);
        checkpointReached = false;
        secondCheckpointReached = false;
        checkpointTime = 0;
        secondCheckpointTime = 0;
    }

    public bool StartBoost()   // Returns false if a boost is already running
    {
        if (boosting)
        {
            return false;
        }
        
        boosting = true;
        // If StopBoost and StartBoost both run before the routine checks boosting, the running
        // routine simply continues. No second routine starts, so the saved values are never
        // replaced by boosted ones.
        if (!boostRunning)
        {
            StartCoroutine(BoostRoutine());
        }
        return true;
    }

    public void StopBoost()
    {
        boosting = false;
    }

    private IEnumerator BoostRoutine()
    {
        // Saves four physics values, doubles three of them and sets tire friction to 2. It then
        // waits one frame at a time until boosting is cleared and restores the saved values; a
        // maxSpeedForward of 40, for example, becomes 80 and returns to 40.
        boostRunning = true;
        float maxSpeedForward = vehicleController.maxSpeedForward;
        float forceCurveShape = vehicleController.forceCurveShape;
        float aeroDownforce = vehicleController.aeroDownforce;
        float tireFriction = vehicleController.tireFriction;
        vehicleController.maxSpeedForward = maxSpeedForward * 2;
        vehicleController.forceCurveShape = forceCurveShape * 2;
        vehicleController.aeroDownforce = aeroDownforce * 2;
        vehicleController.tireFriction = 2;

        while (boosting)
        {
            yield return null;
        }

        vehicleController.maxSpeedForward = maxSpeedForward;
        vehicleController.forceCurveShape = forceCurveShape;
        vehicleController.aeroDownforce = aeroDownforce;
        vehicleController.tireFriction = tireFriction;
        boostRunning = false;
    }

    public void OnReset() // Reset the car for the beginning of the race
    {
        SetLap(0); // Set current lap to 0
        checkpointReached = false;
        secondCheckpointReached = false;
        checkpointTime = 0;
        secondCheckpointTime = 0;
        // Lap timing and the idle timer restart from now.
        lapStartTime = Time.time;
        SetGoingForward(true);
        idleCheckTime = Time.time;
        // Resetting lastPosition makes the first distance step after a reset zero, even if the car
        // was moved.
        lastPosition = transform.position;
        SetDistance(0);
        SetTimeAbove50(0);
        SetTimeAbove100(0);
        above50Since = -1;
        above100Since = -1;

        if (null != roadDefinition)
        {
            // The respawn waypoint starts as the one GetNearestVectorIndex returns for the start
            // position.
            respawnWaypoint = RoadDefinition.GetNearestVectorIndex(roadDefinition.waypoints, transform.position, 1000.0f);
        }
    }
    
    public void SetLabelText(string text)
    {
        if (null != labelPoint)
        {
            labelPoint.text = text;
        }

        if (null != labelPoint2)
        {
            labelPoint2.text = text;
        }
    }

    public void Respawn(float range = 1000) // Put the car back on its waypoint
    {
        if (null == roadDefinition)
        {
            return;
        }
        
        var index = respawnWaypoint;
        
        // An index outside the waypoint list leaves the car where it is.
        if (index >= 0 && index < roadDefinition.waypoints.Count)
        {
            transform.position = roadDefinition.waypoints[index];
            // The car faces the next waypoint, wrapping to 0 after the last.
            var next = (index + 1) % roadDefinition.waypoints.Count;
            transform.LookAt(roadDefinition.waypoints[next]);
            UnityEngine.RaycastHit hit;
            hit = new UnityEngine.RaycastHit();
            // The ray starts 10 units above the waypoint and reaches 50 units down, testing only
            // colliders matching layer mask 1024. The car is then placed 0.1 above the hit, or
            // lifted 1 unit when nothing is hit.
            bool hasHit = UnityEngine.Physics.Raycast(transform.position + new UnityEngine.Vector3(0, 10, 0), UnityEngine.Vector3.down, out hit, 50.0f, 1024);

            if (hasHit)    // Find the road's surface
            {
                transform.position = new UnityEngine.Vector3(transform.position.x, hit.point.y + 0.1f, transform.position.z);
            }
            else
            {
                transform.position += new UnityEngine.Vector3(0, 1, 0);
            }
        }
    }
    
    public void SetPreviewCameraActive(bool active)
    {
        if (null != previewCamera)
        {
            previewCamera.gameObject.SetActive(active);
        }
    }
    
    public void SetSpaceActive(bool b)
    {
        if (null != space)
        {
            space.SetActive(b);
        }
    }
    
    public void SetDoitActive(bool a)
    {
        if (null != doit)
        {
            doit.SetActive(a);
        }
    }
    
    public void PlayHorn()
    {
        if (null != horn)
        {
            // IsHornPlaying reports true for 0.4 s after each call, regardless of the clip's
            // length.
            horn.Play();
            SetHornPlaying(true);
            StartCoroutine(HornRoutine());
        }
    }
    
    private IEnumerator HornRoutine()
    {
        yield return new WaitForSeconds(0.4f);
        SetHornPlaying(false);
    }

    public void SetEspEnabled(bool a)     // ESP
    {
        vehicleController.espEnabled = a;
    }

    public bool IsEspEnabled()
    {
        return vehicleController.espEnabled;
    }

    public void SetEspRatio(float a)     // ESP ratio
    {
        vehicleController.espRatio = a;
    }
    
    public float GetEspRatio()
    {
        return vehicleController.espRatio;
    }
    
    private void SetLap(int a)   // Current player's lap
    {
        lap = a;
    }
    
    public int GetLap()
    {
        return lap;
    }

    private void SetWaypoint(int a) // Current player's waypoint index
    {
        waypoint = a;
    }
    
    public int GetWaypoint()
    {
        return waypoint;
    }

    private void SetLastLapDuration(float a)
    {
        lastLapDuration = a;
    }
    
    public float GetLastLapDuration()
    {
        return lastLapDuration;
    }

    private void SetCurrentLapDuration(float a)
    {
        currentLapDuration = a;
    }
    
    public float GetCurrentLapDuration()
    {
        return currentLapDuration;
    }

    private void SetGoingForward(bool a)    // Check which direction does car progress
    {
        goingForward = a;
    }
    
    public bool IsGoingForward()
    {
        return goingForward;
    }
    
    public float GetRaceTime()
    {
        // In waitingForPlayers the time is frozen at the start of the last lap, measured from the
        // game's start time. In the default state it is 0; otherwise it runs from the start time
        // to now.
        if (GameManager.getInstance().GetCurrentState() == GameManager.EState.waitingForPlayers)
        {
            return lapStartTime - GameManager.getInstance().GetStartTime();
        }
        if (GameManager.getInstance().GetCurrentState() == default(GameManager.EState))
        {
            return 0f;
        }
        return Time.time - GameManager.getInstance().GetStartTime();
    }
    
    public float GetDistance()
    {
        return distance;
    }
    
    private void SetDistance(float a)     // Travelled distance
    {
        distance = a;
    }
    
    public float GetSpeed()
    {
        return speed;
    }
    
    private void SetSpeed(float a) // Horizontal speed
    {
        speed = a;
    }
    
    public float GetForwardSpeed()
    {
        return forwardSpeed;
    }
    
    private void SetForwardSpeed(float a)    // Velocity projected to the orientation of the car
    {
        forwardSpeed = a;
    }
    
    public float GetLateralSpeed()
    {
        return lateralSpeed;
    }
    
    private void SetLateralSpeed(float a)    // Car lateral velocity
    {
        lateralSpeed = a;
    }
    
    public float GetSpeedKmh()
    {
        // Multiplying by 3.6 reads forward speed as m/s and converts it to km/h, so 27.8 gives
        // about 100. Reversing gives a negative value, which never passes the 50 or 100 km/h
        // checks.
        return GetForwardSpeed() * 3.6f;
    }
    
    public float GetTimeAbove50()
    {
        return timeAbove50;
    }
    
    private void SetTimeAbove50(float a)     // Seconds spent above 50 km/h
    {
        timeAbove50 = a;
    }
    
    public float GetTimeAbove100()
    {
        return timeAbove100;
    }
    
    private void SetTimeAbove100(float a)     // Seconds spent above 100 km/h
    {
        timeAbove100 = a;
    }
    
    public int GetGear()
    {
        // Without a VehicleAudio component both gear and RPM read 0, so UpdateGearEffect never
        // sees an upshift.
        if (null != vehicleAudio)
        {
            return vehicleAudio.simulatedGear;   // Engine gear
        }

        return 0;
    }

    public int GetEngineRpm()
    {
        if (null != vehicleAudio)
        {
            return (int)vehicleAudio.simulatedEngineRpm; // Engine RPM
        }

        return 0;
    }
    
    public void Freeze()
    {
        if (null != wingWingHit)
        {
            wingWingHit.SetActive(false);
        }

        // Disabling the audio component stops engine sound and the gear and RPM it simulates for
        // the indicators.
        EVP.VehicleAudio a = GetComponent<EVP.VehicleAudio>();  // Engine audio

        if (null != a)
        {
            a.enabled = false;
        }

        // A kinematic rigidbody is no longer moved by physics, which holds the car in place.
        vehicleController.brakeInput = 1;   // set full brake
        rgd.isKinematic = true; // Isn't affected by physics
    }

    public void ShowEffects()
    {
        // noNitro, fire and wheelsRoot must be assigned before this is called; only wingWingHit is
        // checked for null.
        noNitro.SetActive(true);
        fire.SetActive(true);
        wheelsRoot.gameObject.SetActive(true);
        
        if (null != wingWingHit)
        {
            wingWingHit.SetActive(true);
        }
    }
    
    public void SetStopped(bool a)
    {
        // While true, UpdateDriving applies full brake every frame and skips throttle and
        // steering.
        stopped = a;
    }

    public bool IsStopped()
    {
        return stopped;
    }    
}
