/*
 * Drives one race vehicle over a track built from 90-degree headings. Before the race it rolls the
 * car forward at a fixed speed. During the race each physics step eases speed from one gear level
 * to the next, rotates through the active turn, moves along the flattened facing and runs scripted
 * ramp jumps. The input methods (DoAcceleration, DoDeceleration, DoLeftTurn, DoRightTurn) only
 * change the gear or the target heading, and FixedUpdate applies those changes over time. The
 * routing methods store the next corner heading ahead of time. The player car also drives the HUD,
 * camera, juice effects, replay data points and profile stats, and a ghost set up by SetupGhost
 * skips those.
 */
using UnityEngine;

public class VehicleMovement : MonoBehaviour
{
    [Header("References")]
    public SprintGameplayManager playMan;
    public Rigidbody vehicleRB;
    [System.NonSerialized]
    public VehicleArrangement vehicleArrangement;
    public VehicleAnimationController vehicleAnimatorController;
    [SerializeField]
    private JuicySpeed juiceSpeedScript;
    public BetterCameraFollow followCamera;
    public ReplayRecorder replayRecorder;
    public VehicleMovementSchemes vSchemes;
    public GameHUDDisplay hudDisplayScript;

    /// <summary>
    /// When false the car acts as a ghost: it records no replay points, does no HUD gear or speed
    /// updates, cannot jump, and reports its position to the HUD on every moving step.
    /// </summary>
    public bool isPlayerCar = true;
    public bool onRollingStart = false; //WARNING - Controls player falling input -Prerace - true starts, false stops control
    public bool canMove = false; //controls drive inputs
    [System.NonSerialized]
    public bool isTurning = false; //this controls input too, because "power sliding" disables the eases acceleration only
    /// <summary>
    /// While true, every grounded turn also drops one gear through DoDeceleration(true, true).
    /// </summary>
    [System.NonSerialized]
    public bool doDecelerateOnTurn = true;

    //Driving Speed Values
    bool isChangingSpeed = false; //Control for input acceleration ease
    /// <summary>
    /// The gear whose speed the car has fully reached. It trails currentGearLevel one gear at a
    /// time while NewAccelerate blends speeds.
    /// </summary>
    int lastGearLevel = 0;
    /// <summary>
    /// Indexed by gear minus one, so gear 1 reads entry 0. The HUD reads entry 5 as the top of the
    /// gauge, so the array needs at least six entries.
    /// </summary>
    public float[] orderedGearSpeeds; // Stores stipulated move speeds, this is done since gear level indexing with 0 will clash with the moveSpeedIndex, realistically doesn't change anything but for it to be readable
    [System.NonSerialized]
    public int maxGearLevel = 6; //maximum gear level, 0 indexed
    /// <summary>
    /// The speed at which the current one-gear blend starts. NewAccelerate reloads it from
    /// orderedGearSpeeds at the start of each step.
    /// </summary>
    float lastGearSpeed = 0;
    [System.NonSerialized]
    public float accelTimePerGear;
    [System.NonSerialized]
    public float decelTimePerGear;
    /// <summary>
    /// Seconds elapsed in the current one-gear blend. It is clamped to the blend time and reset to
    /// 0 when the step completes.
    /// </summary>
    float currentGearAccelTime = 0;
    /// <summary>
    /// Units per second during the rolling start. The default equals 40 / 3, the value
    /// UpdateRollingSpeed gives for a roll time of 3.
    /// </summary>
    float rollingSpeed = 13.333333f;

    float currentMoveSpeed = 10;
    /// <summary>
    /// Degrees per second of yaw while turning, taken from orderedTurningAngles by gear.
    /// </summary>
    public float currentTurnSpeed = 100f;


    /// <summary>
    /// World direction of the start rotation. RollingStart moves along it with y dropped.
    /// </summary>
    Vector3 rollDirection;
    Vector3 startRotation;

    [System.NonSerialized]
    public int currentGearLevel = 0;

    /// <summary>
    /// Degrees of rotation since the last recorded pose that trigger a replay point in
    /// UpdatePositionDataPoint.
    /// </summary>
    readonly float minRotationChange = 10f;
    /// <summary>
    /// Height change in world units since the last recorded pose that triggers a replay point.
    /// </summary>
    readonly float minHeightChange = 4f;
    /// <summary>
    /// Per-gear tables that use the same gear-minus-one indexing as orderedGearSpeeds.
    /// </summary>
    public float[] orderedTurningAngles;
    public float[] orderedAccelTimes;
    public float[] orderedDecelTimes;
    [System.NonSerialized]
    public Vector3 currentHeading;//Heading of vehicle towards track direction

    [SerializeField]
    private float turnGoalAllowance = 5f; //allowance for turns to complete -accounts for floating point errors and helps with turn control
    /// <summary>
    /// The heading the active turn rotates toward. DoLeftTurn and DoRightTurn set it, and
    /// UpcomingLeft or UpcomingRight can move it during a turn.
    /// </summary>
    Vector3 currentTargetEulerAngle;
    /// <summary>
    /// Default goals for the next turn, kept 90 degrees either side of currentHeading whenever a
    /// turn completes.
    /// </summary>
    Vector3 leftTurnGoalEulerAngles;
    Vector3 rightTurnGoalEulerAngles;

    [SerializeField]
    private float angleFromGoalToVisuallyStraighten = 20f; //accounts for half the visual turn the vehicle makes
    /// <summary>
    /// Set by the routing methods and used by the next DoLeftTurn or DoRightTurn, which then take
    /// the stored heading instead of turning 90 degrees from the current target.
    /// </summary>
    bool nextIsStraight = false; //Preloaded turn values
    bool nextTurnIsRight = false;
    bool nextTurnIsLeft = false;
    Vector3 nextLeftTurnGoalEulerAngles;
    Vector3 nextRightTurnGoalEulerAngles;

    [SerializeField]
    private FollowAndDriftPFXController vehiclePFXController;

    /// <summary>
    /// Set only by DoLeftTurn and DoRightTurn, and each sets one true and the other false.
    /// </summary>
    bool isLeftTurn = false;
    bool isRightTurn = false;

    bool isStraightening = false; //indicates the vehicle has reached its new heading and is straightening the controller animations

    /// <summary>
    /// Updated by the downward raycast in MoveForward. Turn presses made while this is false are
    /// deferred until landing.
    /// </summary>
    bool isGrounded = false;
    /// <summary>
    /// DoLeftTurn and DoRightTurn set at most one of these two flags, and MoveForward runs it on
    /// the first grounded step.
    /// </summary>
    bool doRightTurnOnLanding = false;
    bool doLeftTurnOnLanding = false; //kick off on landing?
    [SerializeField]
    private LayerMask downMask;
    RaycastHit hit;
    public bool doJumping = false; //switch on for jumping, using the demo controls
    /// <summary>
    /// Set when a jump launches, so the next grounded step runs the landing reaction once.
    /// </summary>
    bool wasJumping = false;
    //on jump setup
    [SerializeField]
    private float jumpHeightMin;
    [SerializeField]
    private float jumpHeightMax;
    [SerializeField]
    private AnimationCurve jumpCurve;
    /// <summary>
    /// Greater than 0 while a jump arc is running. It is -1 when a launch ran without an arc (the
    /// car was turning) and 0 while grounded.
    /// </summary>
    float jumpDuration = 0f;
    float jumpHeight = 0f;
    float jumpTimer = 0f;
    Vector3 jumpStart;
    Vector3 jumpLandTarget;
    [SerializeField]
    private float jumpDistanceMin = 60f;
    [SerializeField]
    private float jumpDistanceMax = 120f;

    //For the juice
    bool accelerateJustBegan = false;
    bool decelerateJustBegan = false;

    public int ghostCarID;
    int groundRoutePosition; //That which the vehicle will return to when jumping
    /// <summary>
    /// Next write slot of the surfaceHeights ring buffer, which is also its oldest sample.
    /// </summary>
    int currentSample = 0;
    /// <summary>
    /// Ring buffer of the vehicle's height on the last five grounded steps. IsUpRamp reads it to
    /// detect a climb.
    /// </summary>
    float[] surfaceHeights = new float[5];

    #region Hack Related
    //No remodeling has been done for positioning in lanes during sprints.. these vars are a bit to control it as needed.
    Quaternion prevRotation; //used to control data points for replay
    float prevHeight;
    #endregion

    /// <summary>
    /// Flat heading held throughout a jump arc, before the per-step pitch is applied.
    /// </summary>
    Quaternion originalRotation;
    /// <summary>
    /// Only a change of surface reaches vSchemes, so driving over more tiles of the same surface
    /// does not reapply the scheme.
    /// </summary>
    private TrackSurfaceTypes currentSurfType = TrackSurfaceTypes.Default;

    float distanceTravelled = 0f; //Navigation Stats, allows tracking distance traveled in comp

    /// <summary>
    /// Limits how fast grounded steps tilt toward the surface normal. It is set to 10 on landing
    /// and eases toward 2 afterward.
    /// </summary>
    float stabilizationAmount = 0f;

    //Move To Game Stats
    public float CurrentSpeed
    {
        // World units per second, the same value MoveForward applies each step.
        get {
            return currentMoveSpeed;
        }
    }
    public bool IsLeftTurn
    {
        get
        {
            return isLeftTurn;
        }
    }
    public bool IsRightTurn
    {
        get
        {
            return isRightTurn;
        }
    }


    /// <summary>
    /// Anchor for lane placement. A non-player car is placed from it directly, and the player's
    /// lane shift also moves it.
    /// </summary>
    private Vector3 vehicleStartPos;

    /// <summary>
    /// Stops any leftover rigidbody motion and subscribes to the race events. OnDisable removes the
    /// same handlers, so a disabled car stops reacting to the pre-race or race-completed signals.
    /// </summary>
    private void OnEnable()
    {
        vehicleRB.Sleep();
        vehicleRB.angularVelocity = Vector3.zero;
        vehicleRB.velocity = Vector3.zero;

        RaceStateManager.racePreRace += RollingStart;
        RaceStateManager.raceCompleted += PauseVehicle;
    }
    private void OnDisable()
    {
        RaceStateManager.racePreRace -= RollingStart;
        RaceStateManager.raceCompleted -= PauseVehicle;
    }
    private void Start()
    {
        canMove = false;
        //Start Game trigger call from VehicleDataLoader and managed through SpeedwayGameManager
    }
    /// <summary>
    /// Spins the wheels by gear only while driving or rolling, so a parked car's wheels stay still.
    /// </summary>
    private void Update()
    {
            if (canMove || onRollingStart)
            {
                vehicleArrangement.RotateWheels(currentGearLevel); // on Rolling Start
            }
    }
    /// <summary>
    /// Turns this car into a ghost. Input handling and collisions go away, gravity is off, and
    /// followCamera is null, so every null-guarded camera call is skipped.
    /// </summary>
    public void SetupGhost(int ghostID)
    {
        ghostCarID = ghostID;

        isPlayerCar = false;
        juiceSpeedScript.enabled = false;
        vehicleRB.useGravity = false;
        this.GetComponent<VehicleCollision>().enabled = false;
        Destroy(this.GetComponent<PlayerInput>());
        followCamera = null;
    }
    /// <summary>
    /// Per physics step, the rolling start has priority. Otherwise driving runs while canMove is
    /// set and the race is not Crashed, and ghosts keep moving in the Crashed state too. When not
    /// turning, speed blends only while grounded. During a turn, speed blends and yaw advances
    /// every step, even in the air. MoveForward and the replay check then run every driving step.
    /// </summary>
    private void FixedUpdate()
    {
        if (onRollingStart)
        {
            RollingStart();
        }
        else
        if (canMove && SprintGameplayManager.Instance.RaceStateManager.currentRaceState != RaceStates.Crashed || (canMove && !isPlayerCar))
        {
            if (!isTurning)
            {
                if (isGrounded)
                {
                    NewAccelerate();
                }
            }

            else
            {
                NewAccelerate();

                if (isLeftTurn)
                {
                    TurnVehicleLeft();
                }

                if (isRightTurn)
                {
                    TurnVehicleRight();
                }
                
            }

            MoveForward();

            UpdatePositionDataPoint();

        }
        else
        if (vehicleRB.velocity.y > 3f)
        {
            // Damps upward motion after driving stops. For example, a vertical velocity of 5 adds
            // a force of (0, -15, 0).
            vehicleRB.AddForce(new Vector3(0, vehicleRB.velocity.y * -3f));
        }
    }

    /// <summary>
    /// Maps a compass direction to a yaw of 0, 90, 180 or 270 degrees. An unhandled value keeps a
    /// zero rotation.
    /// </summary>
    public void PlaceAtStartPos(Vector3 startPos, Direction direction)
    {
        Vector3 startRot = Vector3.zero;
        switch (direction)
        {
            case Direction.Up:
                startRot = new Vector3(0f, 0f, 0f);
                break;
            case Direction.Right:
                startRot = new Vector3(0f, 90f, 0f);
                break;
            case Direction.Down:
                startRot = new Vector3(0f, 180f, 0f);
                break;
            case Direction.Left:
                startRot = new Vector3(0f, 270f, 0f);
                break;
            default:
                break;
        }

        PlaceAtStartPos(startPos, startRot);
    }

    /// <summary>
    /// Resets the car for a new start. ClearRoutingData has to run first because it zeroes
    /// currentHeading, which this method then sets from startRot before the lane methods read it.
    /// The car is dropped 1.5 units above the start point with gravity on. The replay lane flags
    /// are cleared so the player's lane shift applies once, measured from this new position.
    /// </summary>
    public void PlaceAtStartPos(Vector3 startPos, Vector3 startRot)
    {
        vehicleStartPos = startPos;

        ClearRoutingData();

        if(replayRecorder != null)
        {
            replayRecorder.wasLeftStart = false;
            replayRecorder.wasRightStart = false;
        }

        Vector3 lifted = startPos;
        lifted.y += 1.5f;

        vehicleRB.velocity = Vector3.zero;
        vehicleRB.angularVelocity = Vector3.zero;
        
        transform.position = lifted;
        transform.eulerAngles = startRot;

        vehicleRB.isKinematic = false;

        vehicleRB.useGravity = true;

        currentTargetEulerAngle = startRot;

        currentHeading = startRot;

        leftTurnGoalEulerAngles = startRot;
        rightTurnGoalEulerAngles = startRot;

        rollDirection = Quaternion.Euler(startRot) * Vector3.forward;

        //Dictate Move Speed Here

        currentGearLevel = 2;

        // Matching the settled gear to the current gear means NewAccelerate sees no pending change
        // until the first gear press.
        lastGearLevel = currentGearLevel;

        // Gear 2 reads entry 1 of each per-gear table.
        currentMoveSpeed = orderedGearSpeeds[currentGearLevel - 1];
        currentTurnSpeed = orderedTurningAngles[currentGearLevel - 1];
        accelTimePerGear = orderedAccelTimes[currentGearLevel - 1];
        decelTimePerGear = orderedDecelTimes[currentGearLevel - 1];

        

        if (isPlayerCar)
        {
            hudDisplayScript.UpdateGear(currentGearLevel);
            // The HUD gauge spans the gear-1 speed to the sixth table entry.
            hudDisplayScript.UpdateSpeed(orderedGearSpeeds[0], orderedGearSpeeds[5], currentMoveSpeed);
        }

        onRollingStart = false;
        canMove = false;
        isTurning = false;
        isChangingSpeed = false;
        isLeftTurn = false;
        isRightTurn = false;
        isStraightening = false;

        doRightTurnOnLanding = false;
        doLeftTurnOnLanding = false;

        nextTurnIsLeft = false;
        nextTurnIsRight = false;
        nextIsStraight = false;


        // In every branch the player takes the startLane side and the other car the opposite side,
        // whether or not the format is head to head.
        if (SpeedwayGameManager.Instance.eventsMan.startLane == GameStartLane.Left && SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Head_to_Head)
        {
            if (isPlayerCar)
            {
                DoLeftStart();
            } else
            {
                DoRightStart();
            }
        }else
        if (SpeedwayGameManager.Instance.eventsMan.startLane == GameStartLane.Right && SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Head_to_Head)
        {
            if (isPlayerCar)
            {
                DoRightStart();
            }
            else
            {
                DoLeftStart();
            }
        }else
        if (SpeedwayGameManager.Instance.eventsMan.startLane == GameStartLane.Left)
        {
            if (isPlayerCar)
            {
                DoLeftStart();
            }
            else
            {
                DoRightStart();
            }
        }else
        if (SpeedwayGameManager.Instance.eventsMan.startLane == GameStartLane.Right)
        {
            if (isPlayerCar)
            {
                DoRightStart();
            }
            else
            {
                DoLeftStart();
            }
        }

        vehiclePFXController.ShowDriverPreRace();
    }

    /// <summary>
    /// On its first call (from the pre-race event or from FixedUpdate) this does one-time setup and
    /// sets onRollingStart, so FixedUpdate keeps calling it. Each step moves the car kinematically
    /// with MovePosition and zeroes the rigidbody velocities, so physics adds no drift. The player
    /// car also tilts toward the ground below it, or toward world up when nothing is hit within 5
    /// units.
    /// </summary>
    public void RollingStart()
    {

        if (!onRollingStart)
        {
            vehiclePFXController.HideDriverPreRace();

            if (isPlayerCar)
            {
                followCamera.DoCameraRollingStart();
                hudDisplayScript.DoRollingStartHUD();
            }

            // leftTurnGoalEulerAngles still holds the start rotation here, because PlaceAtStartPos
            // set it and no turn has run yet.
            transform.eulerAngles = leftTurnGoalEulerAngles;

            onRollingStart = true;

        }


        Vector3 rollVector = new Vector3(rollDirection.x, 0, rollDirection.z);

        // For example, at 13.33 units per second with a fixed step of 0.02 s, the car moves about
        // 0.27 units per step.
        vehicleRB.MovePosition(transform.position + rollVector * rollingSpeed * Time.fixedDeltaTime);
        vehicleRB.angularVelocity = Vector3.zero;
        vehicleRB.velocity = Vector3.zero;

        if (isPlayerCar)
        {
            if (Physics.Raycast(transform.position, -transform.up, out hit, 5f, downMask))
            {
                Stabilize(hit.normal, 0.3f);
            }
            else
            {
                Stabilize(Vector3.up, 1f);
            }

            vehiclePFXController.DoRollingStartPFX();
        }

    }

    /// <summary>
    /// FromToRotation maps the current up onto the surface normal. Composing it with the current
    /// rotation keeps the facing while aligning the up vector. RotateTowards then caps the change
    /// at deltaTime × recoverAmount × 60 degrees. For example, a recoverAmount of 0.3 at a 0.02 s
    /// step allows 0.36 degrees.
    /// </summary>
    private void Stabilize(Vector3 surfaceNormal, float recoverAmount)
    {
        Quaternion targetRot = Quaternion.FromToRotation(transform.up, surfaceNormal) * transform.rotation;
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, Time.deltaTime * recoverAmount * 60f);
    }

    private void MoveForward()
    {
        
        // y is dropped so a pitched nose never lifts or sinks the car. Vertical motion comes only
        // from physics, the jump arc or stabilizing.
        Vector3 moveDir = new Vector3(transform.forward.x, 0, transform.forward.z);

        vehicleRB.MovePosition(transform.position + moveDir * currentMoveSpeed * Time.fixedDeltaTime);

        // Kept in thousandths of a unit. For example, one second at 50 units per second adds 0.05.
        distanceTravelled += currentMoveSpeed * Time.fixedDeltaTime * 0.001f;

        //Up ramp counters
        if (Physics.Raycast(vehicleArrangement.middleBasePointForJumps.position, Vector3.down, out hit, 3f, downMask))
        {
            // Heights are sampled only on grounded steps, so the buffer tracks the ground profile
            // under the car.
            surfaceHeights[currentSample] = transform.position.y;
            currentSample = (currentSample + 1) % surfaceHeights.Length;

            // Recorded every grounded step, so a jump can look up the route tile the car left
            // from.
            groundRoutePosition = SprintGameplayManager.Instance.TrackManager.RouteMan.currentPlayerPosIndex - 1;

            // First grounded step after being airborne.
            if (!isGrounded)
            {
                isGrounded = true;

                if (wasJumping)
                {
                    vehicleRB.angularVelocity = Vector3.zero;
                    // Replaces the leftover motion with a downward velocity equal to gravity, so
                    // the car settles onto the track.
                    vehicleRB.velocity = Physics.gravity;

                    AddDataPoint(VehicleState.Landed);

                    vehicleArrangement.ApplySuspensionForce();

                    stabilizationAmount = 10f;

                    if (isPlayerCar)
                    {
                        juiceSpeedScript.DoLanding();
                        followCamera.DoCameraLanding();
                    }

                    vehiclePFXController.PlayFollowPFX();
                    vehiclePFXController.PlayDriftPFX();
                    vehiclePFXController.PlayLandingPfx();
                }

                // A turn pressed in the air runs now. Without one, the car snaps hard to the
                // surface, with a stronger factor for the RC car.
                if (doRightTurnOnLanding)
                {
                    DoRightTurn();
                    doRightTurnOnLanding = false;
                }
                else if (doLeftTurnOnLanding)
                {
                    DoLeftTurn();
                    doLeftTurnOnLanding = false;
                }
                else
                {
                    
                    if (vehicleArrangement.currentVehicleType == VehicleType.RC_Car)
                    {
                        Stabilize(hit.normal, 100f);
                    }
                    else
                    {
                        Stabilize(hit.normal, 16.5f);
                    }
                }
            }
            else
            {
                // After a landing the factor eases from 10 toward 2, so alignment starts fast and
                // then softens.
                stabilizationAmount = Mathf.Lerp(stabilizationAmount, 2f, Time.deltaTime);
                Stabilize(hit.normal, stabilizationAmount);
            }

            jumpDuration = 0f;

            isGrounded = true;

            wasJumping = false;
        }
        else
        {
            //Do Jumping
            if (isPlayerCar && isGrounded && doJumping && IsUpRamp())//check the count offsetting pattern from the rampcount pass thru (passes, then empties, then counts up)
            {
                // A launch happens on the first airborne step after a grounded one (isGrounded is
                // still true from the last step), when jumping is enabled and the last five ground
                // heights rise strictly. Zeroing the buffer makes IsUpRamp false until five new
                // rising samples arrive.
                for(int i = 0; i < surfaceHeights.Length; i++)
                {
                    surfaceHeights[i] = 0f;
                }

                currentSample = 0;
                AddDataPoint(VehicleState.Jumping);

                if (isPlayerCar)
                {
                    juiceSpeedScript.DoJump();

                    //Jump Profile Stat Update
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Jump, 1, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
                }

                vehiclePFXController.StopFollowPFX();

                doJumping = false;

                // Marks a launch with no arc, so later airborne steps fall through to the gravity
                // branch unless the code below sets a positive duration.
                jumpDuration = -1f;

                // A launch during a turn returns here, before isGrounded is cleared and before the
                // yaw snap below. The car then falls under gravity with no scripted arc.
                if (isTurning)
                    return;

                // Tile index from the last grounded step. Its route direction is the preferred
                // jump heading.
                TrackRouteData groundRouteData = SprintGameplayManager.Instance.TrackManager.RouteMan.routeByTileCoords[groundRoutePosition];

                Direction routeDir = groundRouteData.Direction;

                Quaternion routeQuat = Quaternion.LookRotation(TrackRouteData.GetUnityDirection(routeDir));
                Quaternion currentRotation = Quaternion.LookRotation(moveDir);

                float angle = Quaternion.Angle(currentRotation, routeQuat);

                // If the facing is within 35 degrees of the route, the jump follows the route
                // direction. Otherwise it follows the car's own forward.
                if (angle < 35f)
                {
                    wasJumping = true;

                    //Length is based on the curent Gear Level
                    float speedStep = currentGearLevel / 6f;

                    jumpStart = transform.position;
                    jumpHeight = Mathf.Lerp(jumpHeightMin, jumpHeightMax, speedStep);

                    jumpLandTarget = transform.position + routeQuat * Vector3.forward * Mathf.Lerp(jumpDistanceMin, jumpDistanceMax, speedStep);

                    Vector3 flatTraveled = transform.position - jumpLandTarget;
                    flatTraveled.y = 0;

                    // The arc lasts as long as driving the flat distance at the current speed
                    // would take. For example, 90 units at 45 units per second takes 2 s.
                    jumpDuration = flatTraveled.magnitude / currentMoveSpeed;
                    jumpTimer = 0f;


                    originalRotation = routeQuat;
                }
                else
                {
                    wasJumping = true;

                    //Length is based on the curent Gear Level
                    float speedStep = currentGearLevel / 6f;

                    jumpStart = transform.position;
                    jumpHeight = Mathf.Lerp(jumpHeightMin, jumpHeightMax, speedStep);
                    routeQuat = Quaternion.LookRotation(transform.forward);

                    jumpLandTarget = transform.position + routeQuat * Vector3.forward * Mathf.Lerp(jumpDistanceMin, jumpDistanceMax, speedStep);

                    Vector3 flatTraveled = transform.position - jumpLandTarget;
                    flatTraveled.y = 0;

                    jumpDuration = flatTraveled.magnitude / currentMoveSpeed;
                    jumpTimer = 0f;


                    originalRotation = routeQuat;
                }
            }
            else
            {
                // Each arc step places the rigidbody on a straight line from start to target, plus
                // jumpCurve × jumpHeight upward. For example, at the halfway point the car is
                // midway along the line, lifted by curve(0.5) × jumpHeight. Velocities are zeroed
                // so physics cannot pull it off the path, and the pitch sweeps from -15 to 15
                // degrees about the local x axis.
                if (jumpDuration > 0f && jumpTimer < jumpDuration)
                {
                    jumpTimer += Time.deltaTime;

                    float speedDelta = jumpTimer / jumpDuration;

                    Vector3 jumpPos = Vector3.Lerp(jumpStart, jumpLandTarget, speedDelta);

                    jumpPos.y += jumpCurve.Evaluate(speedDelta) * jumpHeight;

                    vehicleRB.position = jumpPos;
                    vehicleRB.velocity = Vector3.zero;
                    vehicleRB.angularVelocity = Vector3.zero;

                    transform.rotation = originalRotation;
                    transform.Rotate(Vector3.right * Mathf.Lerp(-15, 15, speedDelta), Space.Self);
                }
                else
                {
                    if (isPlayerCar) {
                        // After the arc, or when no arc exists, the player car is pushed down at
                        // gravity's rate and levels toward world up.
                        vehicleRB.velocity = Physics.gravity;
                    }

                    Stabilize(Vector3.up, 0.5f);
                }
            }

            isGrounded = false;
        }

        if (!isPlayerCar)
        {
            // A ghost reports its position on every driving step, grounded or not.
            hudDisplayScript.UpdateGhostPosition();
        }


        //Make sure all surface movement-based changes are smooth
        if (!isTurning)
        {
            // Outside turns, yaw eases toward the nearest multiple of 90. For example, a yaw of 87
            // rounds to 90, and a factor of deltaTime × 5 closes about a tenth of the gap per 0.02
            // s step.
            float closestAngle = Mathf.Round(transform.eulerAngles.y / 90f) * 90f;
            Quaternion straightenedRot = Quaternion.Euler(new Vector3(transform.eulerAngles.x, closestAngle, transform.eulerAngles.z));
            transform.rotation = Quaternion.Lerp(transform.rotation, straightenedRot, Time.deltaTime * 5f);
        }


    }

    /// <summary>
    /// Reads the ring buffer from its oldest sample (currentSample) to its newest and returns true
    /// only if all four consecutive pairs strictly rise. Heights 1, 2, 3, 4, 5 return true. Any
    /// flat or falling pair, including the all-zero buffer after a launch, returns false.
    /// </summary>
    private bool IsUpRamp()
    {
        for(int i = 0; i < surfaceHeights.Length - 1; i++)
        {
            float height1 = surfaceHeights[(currentSample + i) % surfaceHeights.Length];
            float height2 = surfaceHeights[(currentSample + i + 1) % surfaceHeights.Length];

            if(height1 >= height2)
            {
                return false;
            }
        }

        return true;
    }


#region Routing Methods
    //we only want to take the corner marker if the marker ahead of it in the route chunks is straight
    public void UpcomingStraight()
    {
        // The next UpcomingLeft or UpcomingRight call uses this flag and stores its heading as the
        // next turn.
        nextIsStraight = true;
    }

    /// <summary>
    /// Stores the heading of a left corner marker. After a straight marker, or when a left is
    /// already stored, the stored heading is replaced. During an active left turn, the marker
    /// retargets that turn instead. During a right turn, or with no turn active, it is stored for
    /// the next left press. All three heading values are then wrapped into 0 to 360.
    /// </summary>
    public void UpcomingLeft(Direction compassDir)
    {
        Vector3 cornerMarkerDirection = TrackRouteData.GetHeading(compassDir);

        if (nextIsStraight)//If normal, Straight is next, update to Left
        {
            nextTurnIsLeft = true;
            nextLeftTurnGoalEulerAngles = cornerMarkerDirection;
            nextIsStraight = false;
        }
        else
        if (nextTurnIsLeft)//It's normal or doing a straight turn AND another left is set.
        {
            nextTurnIsLeft = true;
            nextLeftTurnGoalEulerAngles = cornerMarkerDirection;
        }
        else
        //Acting on two left corners without a straight if we've made it this far down the if/else, if currently turning, replace the first with the second
        if (isTurning)
        {
            if (isLeftTurn)
            {
                //Update new goal of current turn
                leftTurnGoalEulerAngles = cornerMarkerDirection;
                currentTargetEulerAngle = leftTurnGoalEulerAngles;
            }
            else //if right assume it's going from a right turn to its opposite
            {
                nextTurnIsLeft = true;
                nextLeftTurnGoalEulerAngles = cornerMarkerDirection;
            }
        }
        else if (!isTurning)
        {
            nextTurnIsLeft = true;
            nextLeftTurnGoalEulerAngles = cornerMarkerDirection;
        }

        // A single wrap is enough because each value is at most 90 degrees outside the range. For
        // example, -90 becomes 270.
        nextLeftTurnGoalEulerAngles.y = ClampAngleBetween0And360(nextLeftTurnGoalEulerAngles.y);

        leftTurnGoalEulerAngles.y = ClampAngleBetween0And360(leftTurnGoalEulerAngles.y);

        currentTargetEulerAngle.y = ClampAngleBetween0And360(currentTargetEulerAngle.y);

    }



    /// <summary>
    /// Mirror of UpcomingLeft for right corner markers. An active right turn is retargeted, and
    /// otherwise the heading is stored for the next right press.
    /// </summary>
    public void UpcomingRight(Direction compassDir)
    {
        Vector3 cornerMarkerDirection = TrackRouteData.GetHeading(compassDir);

        if (nextIsStraight)//If normal, Straight is next, update to right
        {
            nextTurnIsRight = true;
            nextRightTurnGoalEulerAngles = cornerMarkerDirection;
            nextIsStraight = false;
        }
        else
        if (nextTurnIsRight)//It's normal or doing a straight turn AND another right is set.
        {
            nextTurnIsRight = true;
            nextRightTurnGoalEulerAngles = cornerMarkerDirection;
        }
        else
        //Acting on two right corners without a straight if we've made it this far down the if/else, if currently turning, replace the first with the second
        if (isTurning)
        {
            if (isRightTurn)
            {
                //Update new goal of current turn
                rightTurnGoalEulerAngles = cornerMarkerDirection;
                currentTargetEulerAngle = rightTurnGoalEulerAngles;
            }
            else //if left assume it's going from a left turn to its opposite
            {
                nextTurnIsRight = true;
                nextRightTurnGoalEulerAngles = cornerMarkerDirection;
            }
        }
        else if (!isTurning)
        {
            nextTurnIsRight = true;
            nextRightTurnGoalEulerAngles = cornerMarkerDirection;
        }

        nextRightTurnGoalEulerAngles.y = ClampAngleBetween0And360(nextRightTurnGoalEulerAngles.y);

        rightTurnGoalEulerAngles.y = ClampAngleBetween0And360(rightTurnGoalEulerAngles.y);

        currentTargetEulerAngle.y = ClampAngleBetween0And360(currentTargetEulerAngle.y);

    }
    #endregion


    /// <summary>
    /// Each step turns the yaw down by currentTurnSpeed × deltaTime. For example, 120 degrees per
    /// second at 0.02 s is 2.4 degrees. Once the yaw enters target ±
    /// angleFromGoalToVisuallyStraighten, straightening starts once. For example, a target of 270
    /// gives a window of 250 to 290.
    /// </summary>
    private void TurnVehicleLeft()
    {
        //leniency to check while turning as well as handling inversely speed changes mid-turn

        transform.Rotate(transform.up, -currentTurnSpeed * Time.deltaTime);

        if (!isStraightening)
        {
            //The check should be closer to -15-90-105, so if the closest euler y is - 195, x = 360-195.
            //Almost has to act as a buffer from ease to value/ small allowance. 


            float minAngle = currentTargetEulerAngle.y - angleFromGoalToVisuallyStraighten;
            float maxAngle = currentTargetEulerAngle.y + angleFromGoalToVisuallyStraighten;

            if (transform.eulerAngles.y >= minAngle)
            {
                if (transform.eulerAngles.y <= maxAngle)
                    DoStraightening();
            }
                
        }

        // The +360 on both sides cancels, so the turn completes when the yaw lies between target -
        // window and target + turnGoalAllowance. Because the yaw is falling, it enters at target +
        // allowance (275 for a 270 target), and the lower bound absorbs overshoot. The remaining
        // few degrees are closed by the yaw snap in MoveForward, since isTurning is now false.
        if (transform.eulerAngles.y + 360 >= currentTargetEulerAngle.y - angleFromGoalToVisuallyStraighten + 360)
        {
            if (transform.eulerAngles.y <= currentTargetEulerAngle.y + turnGoalAllowance)
            {
                currentHeading = currentTargetEulerAngle;
                isTurning = false; isLeftTurn = false; isStraightening = false;

                //update new turn options
                leftTurnGoalEulerAngles = currentHeading - new Vector3(0, 90, 0);
                leftTurnGoalEulerAngles.y = ClampAngleBetween0And360(leftTurnGoalEulerAngles.y);

                // The new default goals sit 90 degrees either side of the completed heading and
                // are wrapped into 0 to 360. For example, a heading of 0 gives 270 and 90.
                rightTurnGoalEulerAngles = currentHeading + new Vector3(0, 90, 0);
                rightTurnGoalEulerAngles.y = ClampAngleBetween0And360(rightTurnGoalEulerAngles.y);

                if (isPlayerCar)
                {
                    //Left Turn Profile Stat Update
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Turn_Left, 1, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
                }
            }
        }
    }


    /// <summary>
    /// Mirror of TurnVehicleLeft with the yaw rising. For a target of 0, the straightening window
    /// is shifted by 360 to 340..380 so the yaw can reach it from the 270 side. The completion
    /// check then passes only once the yaw wraps into 0..20.
    /// </summary>
    private void TurnVehicleRight()
    {
        transform.Rotate(transform.up, currentTurnSpeed * Time.deltaTime);

        if (!isStraightening)
        {
            float minAngle = currentTargetEulerAngle.y - angleFromGoalToVisuallyStraighten;
            float maxAngle = currentTargetEulerAngle.y + angleFromGoalToVisuallyStraighten;

            if (currentTargetEulerAngle.y == 0)
            {
                minAngle += 360;
                maxAngle += 360;
            }

            if (transform.eulerAngles.y >= minAngle)
            {
                if (transform.eulerAngles.y <= maxAngle)
                    DoStraightening();
            }

        }

        // Rising yaw enters this range at target - turnGoalAllowance, and target +
        // angleFromGoalToVisuallyStraighten absorbs overshoot.
        if (transform.eulerAngles.y + 360 >= currentTargetEulerAngle.y - turnGoalAllowance + 360)
        {
            if (transform.eulerAngles.y <= currentTargetEulerAngle.y + angleFromGoalToVisuallyStraighten)
            {
                currentHeading = currentTargetEulerAngle;
                isTurning = false; isRightTurn = false; isStraightening = false;

                //update new turn options
                leftTurnGoalEulerAngles = currentHeading - new Vector3(0, 90, 0);
                leftTurnGoalEulerAngles.y = ClampAngleBetween0And360(leftTurnGoalEulerAngles.y);

                rightTurnGoalEulerAngles = currentHeading + new Vector3(0, 90, 0);
                rightTurnGoalEulerAngles.y = ClampAngleBetween0And360(rightTurnGoalEulerAngles.y);

                if (isPlayerCar)
                {
                    //Right Turn Profile Stat Update
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Turn_Right, 1, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
                }

            }
        }
    }

    /// <summary>
    /// Runs at most once per turn. The turn methods clear isStraightening when a turn starts or
    /// completes.
    /// </summary>
    public void DoStraightening()
    {
        if (isStraightening)
            return; //only do it once

        AddDataPoint(VehicleState.Straight_Forward);

        isStraightening = true;

        if (followCamera != null)
        {
            followCamera.ResetCamera();
        }

        vehiclePFXController.StopDriftPFX();
        
        vehicleAnimatorController.DrivingAnimate();
    }

    /// <summary>
    /// Records the press even when the turn is deferred. A grounded press chooses the goal: a
    /// stored heading wins. Otherwise, when turning right or not turning, the goal is 90 degrees
    /// left of the current target (a target of 90 gives 0, and 0 gives 270). A repeated press
    /// during a left turn keeps the existing goal.
    /// </summary>
    public void DoLeftTurn()
    {
        //Add Data Point
        AddDataPoint(VehicleState.Turning_Left);

#region Good Code
        if (isGrounded)
        {
            //check if we're doing a next left turn
            if (nextTurnIsLeft)
            {
                leftTurnGoalEulerAngles = nextLeftTurnGoalEulerAngles;
                nextTurnIsLeft = false;
            }
            else
            {
                //if just going to *forward* left or its opposite, right
                if (isRightTurn || !isLeftTurn)
                {
                    leftTurnGoalEulerAngles = currentTargetEulerAngle - new Vector3(0, 90, 0);
                    leftTurnGoalEulerAngles.y = ClampAngleBetween0And360(leftTurnGoalEulerAngles.y);

                    if (followCamera != null)
                    {
                        followCamera.ResetCamera();
                    }
                }
            }

            currentTargetEulerAngle = leftTurnGoalEulerAngles; //change the current target to the left target goal


            //Do Animation
            vehicleAnimatorController.LeftTurnAnimate((float)currentGearLevel / maxGearLevel);

            //control bools
            isTurning = true; isLeftTurn = true; isRightTurn = false; isStraightening = false;

            //Gearing Signal With Visuals, don't repeat same gear signals
            if (juiceSpeedScript.currentState == VehicleState.Turning_Left)
            {
                juiceSpeedScript.sameMove = true;
            }
            else
            {
                juiceSpeedScript.currentState = VehicleState.Turning_Left;
                juiceSpeedScript.sameMove = false;
            }

            if (followCamera != null)
            {
                followCamera.DoCameraLeftTurn();
            }

            vehiclePFXController.PlayDriftPFX();

            if (doDecelerateOnTurn)
                DoDeceleration(true, true);
        }
        else//if we're not grounded at the start of corner press so that we can do it at the next available chance
        {
            doLeftTurnOnLanding = true;
            doRightTurnOnLanding = false; //we cant do both
        }
#endregion
    }

    /// <summary>
    /// Mirror of DoLeftTurn. A stored right heading wins. Otherwise the goal is 90 degrees right of
    /// the current target, and a repeated press during a right turn keeps the goal.
    /// </summary>
    public void DoRightTurn()
    {
        //Add Data Point
        AddDataPoint(VehicleState.Turning_Right);

#region Good Shit
        if (isGrounded)
        {
            //check if we're doing a next right turn
            if (nextTurnIsRight)
            {
                rightTurnGoalEulerAngles = nextRightTurnGoalEulerAngles;
                nextTurnIsRight = false;
            }
            else
            {
                if (isLeftTurn || !isRightTurn)
                {
                    rightTurnGoalEulerAngles = currentTargetEulerAngle + new Vector3(0, 90, 0);
                    rightTurnGoalEulerAngles.y = ClampAngleBetween0And360(rightTurnGoalEulerAngles.y);

                    if (followCamera != null)
                    {
                        followCamera.ResetCamera();
                    }
                }
            }

            currentTargetEulerAngle = rightTurnGoalEulerAngles; //change the current target to the right target goal

            //Do Animation
            vehicleAnimatorController.RightTurnAnimate((float)currentGearLevel / maxGearLevel);

            //control bools
            isTurning = true; isLeftTurn = false; isRightTurn = true; isStraightening = false;

            //Manage respective appearance and trigger
            if (juiceSpeedScript.currentState == VehicleState.Turning_Right)
            {
                juiceSpeedScript.sameMove = true;
            }
            else
            {
                juiceSpeedScript.currentState = VehicleState.Turning_Right;
                juiceSpeedScript.sameMove = false;
            }

            if (followCamera != null)
            {
                followCamera.DoCameraRightTurn();
            }

            vehiclePFXController.PlayDriftPFX();

            if (doDecelerateOnTurn)
                DoDeceleration(true, true);
        }
        else//if we're not grounded at the start of corner press so that we can do it at the next available chance
        {
            doRightTurnOnLanding = true;
            doLeftTurnOnLanding = false; //we cant do both
        }
#endregion
    }

    /// <summary>
    /// Raises currentGearLevel by one, up to maxGearLevel, and triggers effects. The speed itself
    /// changes later, as NewAccelerate blends toward the new gear. The replay point is recorded
    /// even at the top gear, where nothing else happens.
    /// </summary>
    public void DoAcceleration()
    {
        AddDataPoint(VehicleState.Accelerating);

        if (currentGearLevel < maxGearLevel)
        {
            currentGearLevel++;

            // The animator gets the gear as a fraction of the table length. For example, gear 3 of
            // six entries gives 0.5.
            vehicleAnimatorController.SpeedChange((float)currentGearLevel / orderedGearSpeeds.Length);

            vehicleAnimatorController.GearUp();

            if (followCamera)
            {
                followCamera.DoCameraGearUp();
            }

            // The juice speed-up runs only when no blend was already in progress. NewAccelerate
            // fires the later steps of a multi-gear change.
            if (!isChangingSpeed && isPlayerCar)
            {
                juiceSpeedScript.SpeedUp(currentGearLevel, true);
            }

            if (isPlayerCar)
            {
                hudDisplayScript.UpdateGear(currentGearLevel);
            }

            isChangingSpeed = true; 

            vehiclePFXController.StopAfterburnerPFX();
            vehiclePFXController.PlayAfterburnerPFX(currentGearLevel);

            //set state against other overlaps
            if (juiceSpeedScript.currentState == VehicleState.Accelerating)
            {
                juiceSpeedScript.sameMove = true;
            }
            else
            {
                juiceSpeedScript.currentState = VehicleState.Accelerating;
                juiceSpeedScript.sameMove = false;
            }

            accelerateJustBegan = true;
        }
    }

    /// <summary>
    /// Lowers the gear by one, with gear 1 as the floor. The replay point, gear-down animation and
    /// blend-start reset happen only for presses (fromInput). Turn-driven drops come from
    /// DoLeftTurn or DoRightTurn with isCorner set.
    /// </summary>
    public void DoDeceleration(bool fromInput, bool isCorner = false)
    {
        if(fromInput && replayRecorder != null)
        {
            replayRecorder.NewSimpleDataPoint(VehicleState.Decelerating);
        }

        if (currentGearLevel > 1)
        {
            currentGearLevel--;

            if (followCamera)
            {
                followCamera.DoCameraGearDown();
            }

            isChangingSpeed = true;
            vehiclePFXController.StopAfterburnerPFX();

            vehicleAnimatorController.SpeedChange((float)currentGearLevel / orderedGearSpeeds.Length);

            if (fromInput)
            {
                vehicleAnimatorController.GearDown();
                decelerateJustBegan = true;
            }

            if (isPlayerCar)
            {
                juiceSpeedScript.SlowDown(currentGearLevel, isCorner);
                hudDisplayScript.UpdateGear(currentGearLevel);
            }
        }
    }

    /// <summary>
    /// Moves speed one gear at a time from lastGearLevel toward currentGearLevel. Each step blends
    /// from the settled gear's speed to its neighbor's over that gear's accel or decel time. For
    /// example, with speeds 20, 30, 40, 50, settled gear 2 and current gear 4, the first step
    /// blends 30 to 40, then gear 3 settles and the next step blends 40 to 50.
    /// </summary>
    private void NewAccelerate()
    {
        float targetGearSpeed = 0;
        float lastTurnSpeed = currentTurnSpeed;

        if (isChangingSpeed)
        {
            // A new change starts its blend from the settled gear's table speed.
            if (accelerateJustBegan)
            {
                lastGearSpeed = orderedGearSpeeds[lastGearLevel - 1];
                accelerateJustBegan = false;
            }

            if (decelerateJustBegan)
            {
                lastGearSpeed = orderedGearSpeeds[lastGearLevel - 1];
                decelerateJustBegan = false;
            }

            if(currentGearLevel > lastGearLevel)
            {
                // (lastGearLevel - 1) + 1 is the table entry of the gear one above the settled
                // gear. Turn speed and blend times switch to that gear's values as soon as the
                // step begins.
                targetGearSpeed = orderedGearSpeeds[(lastGearLevel - 1) + 1];
                currentTurnSpeed = orderedTurningAngles[(lastGearLevel - 1) + 1];
                accelTimePerGear = orderedAccelTimes[(lastGearLevel - 1) + 1];
                decelTimePerGear = orderedDecelTimes[(lastGearLevel - 1) + 1];

                currentGearAccelTime += Time.fixedDeltaTime;
                currentGearAccelTime = Mathf.Clamp(currentGearAccelTime, 0f, accelTimePerGear);
               
                currentMoveSpeed = Mathf.Lerp(lastGearSpeed, targetGearSpeed, currentGearAccelTime / accelTimePerGear);
            }else
            if (currentGearLevel < lastGearLevel)
            {
                targetGearSpeed = orderedGearSpeeds[(lastGearLevel-1) - 1];
                currentTurnSpeed = orderedTurningAngles[(lastGearLevel - 1) - 1];
                accelTimePerGear = orderedAccelTimes[(lastGearLevel - 1) - 1];
                decelTimePerGear = orderedDecelTimes[(lastGearLevel - 1) - 1];

                currentGearAccelTime += Time.fixedDeltaTime;
                currentGearAccelTime = Mathf.Clamp(currentGearAccelTime, 0f, decelTimePerGear);

                currentMoveSpeed = Mathf.Lerp(lastGearSpeed, targetGearSpeed, currentGearAccelTime / decelTimePerGear);
            }else
            if(currentGearLevel == lastGearLevel)//shouldnt need this, but it ensures we have
            {
                targetGearSpeed = orderedGearSpeeds[lastGearLevel-1];
                currentTurnSpeed = orderedTurningAngles[lastGearLevel - 1];
                accelTimePerGear = orderedAccelTimes[lastGearLevel - 1];
                decelTimePerGear = orderedDecelTimes[lastGearLevel - 1];

                currentGearAccelTime += Time.fixedDeltaTime;
                currentGearAccelTime = Mathf.Clamp(currentGearAccelTime, 0f, accelTimePerGear);

                currentMoveSpeed = Mathf.Lerp(lastGearSpeed, targetGearSpeed, currentGearAccelTime / accelTimePerGear);
            }


            // Completing a step snaps to the target speed, restarts the timer and moves the
            // settled gear one notch, clamped to 1..6.
            if ((currentGearAccelTime >= accelTimePerGear && currentGearLevel > lastGearLevel) || (currentGearAccelTime >= decelTimePerGear && currentGearLevel < lastGearLevel))
            {
                currentMoveSpeed = targetGearSpeed;
                currentGearAccelTime = 0;

                if (currentGearLevel > lastGearLevel)
                {
                    lastGearLevel++;
                }else
                if (currentGearLevel < lastGearLevel)
                {
                    lastGearLevel--;
                }

                lastGearLevel = Mathf.Clamp(lastGearLevel, 1, 6);
                // Ends the change when the gears match. Otherwise the next step begins from the
                // speed just reached and fires the juice effect again.
                if (currentGearLevel == lastGearLevel)
                {
                    isChangingSpeed = false;
                }
                else//If we havent fully accelerated, set the new max we are accelerating to
                {
                    lastGearSpeed = orderedGearSpeeds[lastGearLevel - 1];

                    if (currentGearLevel > lastGearLevel)
                    {
                        if (isPlayerCar)
                        {
                            juiceSpeedScript.SpeedUp(currentGearLevel, false);
                        }
                    } else
                    if (currentGearLevel < lastGearLevel)
                    {
                        if (isPlayerCar)
                        {
                            juiceSpeedScript.SlowDown(currentGearLevel, false);
                        }
                    }


                }
            }
        }

        if (isPlayerCar)
        {
            if (hudDisplayScript != null && Mathf.Abs(lastTurnSpeed - currentMoveSpeed) > 0.1f)
            {
                hudDisplayScript.UpdateSpeed(orderedGearSpeeds[0], orderedGearSpeeds[5], currentMoveSpeed);
            }
        }



    }

    /// <summary>
    /// Only the first call while stopped does anything. Storing the pose gives
    /// UpdatePositionDataPoint its first baseline. The car switches from rolling to driving and
    /// shifts up at once, so from the starting gear 2 it begins racing toward gear 3.
    /// </summary>
    public void BeginRacing()
    {
        if (!canMove)
        {
            prevRotation = transform.rotation;
            prevHeight = transform.position.y;

            onRollingStart = false;
            canMove = true;
            DoAcceleration();

            vehiclePFXController.PlayFollowPFX();
            vehiclePFXController.StopDriftPFX();
            vehiclePFXController.PlayAfterburnerPFX(currentGearLevel);

            vehicleAnimatorController.KickStart();

            if (!isPlayerCar)
            {
                vehicleRB.useGravity = false;
            }
            else
            {

                hudDisplayScript.EndRollingStartHUD();


                //Attempts Stat profile adjust
                SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Attempts, 1, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
            }
        }
    }



    /// <summary>
    /// A crash stop. Driving ends and the player's distance total goes to the profile.
    /// onRollingStart is left unchanged.
    /// </summary>
    public void StopVehicle()
    {
        canMove = false;

        vehiclePFXController.StopAllVehiclePFX();
        
        if (isPlayerCar)
            juiceSpeedScript.Crashed();

        vehicleAnimatorController.CrashAnimate();

        AddDataPoint(VehicleState.Crashing);

        //Distance Traveled
        if (isPlayerCar)
        {
            SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Distance, distanceTravelled, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
        }
    }

    /// <summary>
    /// Handler for race completion. It also ends a rolling start and records a Finished point
    /// instead of Crashing.
    /// </summary>
    public void PauseVehicle()
    {
        canMove = false;
        onRollingStart = false;
        vehiclePFXController.StopAllVehiclePFX();

        vehicleAnimatorController.CrashAnimate();

        AddDataPoint(VehicleState.Finished);


        //Distance Traveled
        if (isPlayerCar)
        {
            SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Distance, distanceTravelled, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
        }
    }

    /// <summary>
    /// Wraps by a single 360, so results land in 0 to 360 only for inputs from -360 up to just
    /// under 720. For example, -90 gives 270 and 450 gives 90.
    /// </summary>
    float ClampAngleBetween0And360(float angle)
    {
        float restultAngle = angle;

        if (angle < 0)
        {
            restultAngle = restultAngle + 360;
        }
        else if (angle >= 360)
        {
            restultAngle = restultAngle - 360;
        }

        return restultAngle;
    }

    /// <summary>
    /// Resets headings, stored corners and every turn and motion flag. PlaceAtStartPos calls it
    /// before setting the new heading.
    /// </summary>
    public void ClearRoutingData()
    {
        currentHeading = Vector3.zero;
        currentTargetEulerAngle = Vector3.zero;
        leftTurnGoalEulerAngles = Vector3.zero;
        rightTurnGoalEulerAngles = Vector3.zero;

        nextIsStraight = false;
        nextTurnIsRight = false;
        nextTurnIsLeft = false;
        nextLeftTurnGoalEulerAngles = Vector3.zero;
        nextRightTurnGoalEulerAngles = Vector3.zero;

        onRollingStart = false;
        canMove = false; //controls drive inputs
        isTurning = false; //this controls input too, because "power sliding" disables the eases acceleration only

        isChangingSpeed = false;
        isLeftTurn = false;
        isRightTurn = false;
        isStraightening = false;

        doRightTurnOnLanding = false;
        doLeftTurnOnLanding = false;

    }


    /// <summary>
    /// Player only. It records a point when the height has moved at least minHeightChange, or the
    /// rotation at least minRotationChange, since the last recorded pose. The baseline moves only
    /// when a point fires, so small changes add up: three 4-degree changes fire on the third, at 12
    /// degrees.
    /// </summary>
    private void UpdatePositionDataPoint() // capture data on position change
    {
        if (isPlayerCar)
        {
            float deltaHeight = Mathf.Abs(transform.position.y - prevHeight);
            bool shouldFire = deltaHeight >= minHeightChange;

            if (!shouldFire)
            {
                shouldFire = Quaternion.Angle(transform.rotation, prevRotation) >= minRotationChange;
            }

            if(shouldFire)
            {
                AddDataPoint(VehicleState.None);
                prevRotation = transform.rotation;
                prevHeight = transform.position.y;
            }
        }
    }

    /// <summary>
    /// The single gate for replay points: player car with a recorder present.
    /// </summary>
    private void AddDataPoint(VehicleState state)
    {
        if(isPlayerCar && replayRecorder != null)
        {
            replayRecorder.NewSimpleDataPoint(state);
        }
    }

    #region Surface Type Interactions
    public void UpdateTilePos(TrackGridPiece currentGridPiece)
    {
        if (currentSurfType != currentGridPiece.surfaceType)
        {
            currentSurfType = currentGridPiece.surfaceType;

            vSchemes.UpdateMovementScheme(currentSurfType);
        }
    }

    #endregion

    /// <summary>
    /// Shifts the car one lane to its left. The axis comes from currentHeading: a heading of 0
    /// moves along -x, 90 along +z, 180 along +x and 270 along -z, and any other heading gives no
    /// shift. The player moves from its current spot, and the move doubles when coming from the
    /// right lane, to cross both lane widths. A non-player car is set from vehicleStartPos
    /// directly, so repeated calls land in the same place.
    /// </summary>
    public void DoLeftStart()
    {
        if(isPlayerCar && !replayRecorder.wasLeftStart)//do this if the ai hasnt already been pushed to the right
        {
            //take the distance between markers, then setup the conversion to the x position.
            float moveAmount = SpeedwayGameManager.Instance.eventsMan.currentLaneMoveAmount;
            if (replayRecorder.wasRightStart)
            {
                moveAmount = moveAmount * 2;
            }
            //starting direction and end direction affect the same axis in the same way
            Vector3 moveVector = Vector3.zero;
            if (currentHeading.y == 0f)
            {
                moveVector.x = -moveAmount;
            }
            else if (currentHeading.y == 90f)
            {
                moveVector.z = moveAmount;
            }
            else if (currentHeading.y == 180f)
            {
                moveVector.x = moveAmount;
            }
            else if (currentHeading.y == 270f)
            {
                moveVector.z = -moveAmount;
            }

            transform.position = transform.position + moveVector;
            vehicleStartPos = vehicleStartPos + moveVector; //update start pos to reflect the new position
            replayRecorder.wasLeftStart = true;
            replayRecorder.wasRightStart = false;
            // Writes the lane back, so later placements start from this choice.
            SpeedwayGameManager.Instance.eventsMan.startLane = GameStartLane.Left;

            if (replayRecorder != null)
            {
                // Gives the replay the shifted pose as its starting point.
                replayRecorder.SetStartPos(transform.position, transform.eulerAngles); //update start pos to reflect the new position
            }
        }
        else if(!isPlayerCar)
        {
            float moveAmount = SpeedwayGameManager.Instance.eventsMan.currentLaneMoveAmount;
            Vector3 moveVector = Vector3.zero;
            if (currentHeading.y == 0f)
            {
                moveVector.x = -moveAmount;
            }
            else if (currentHeading.y == 90f)
            {
                moveVector.z = moveAmount;
            }
            else if (currentHeading.y == 180f)
            {
                moveVector.x = moveAmount;
            }
            else if (currentHeading.y == 270f)
            {
                moveVector.z = -moveAmount;
            }

            transform.position = vehicleStartPos + moveVector;
        }
    }

    /// <summary>
    /// Mirror of DoLeftStart toward the right lane. The heading-to-axis signs are reversed, and the
    /// move doubles when coming from the left lane.
    /// </summary>
    public void DoRightStart()
    {
        if (isPlayerCar && !replayRecorder.wasRightStart)
        {
            float moveAmount = SpeedwayGameManager.Instance.eventsMan.currentLaneMoveAmount;
            if (replayRecorder.wasLeftStart)
            {
                moveAmount = moveAmount * 2;
            }

            Vector3 moveVector = Vector3.zero;
            if (currentHeading.y == 0f)
            {
                moveVector.x = moveAmount;
            }
            else if (currentHeading.y == 90f)
            {
                moveVector.z = -moveAmount;
            }
            else if (currentHeading.y == 180f)
            {
                moveVector.x = -moveAmount;
            }
            else if (currentHeading.y == 270f)
            {
                moveVector.z = moveAmount;
            }

            transform.position = transform.position + moveVector;
            vehicleStartPos = vehicleStartPos + moveVector; //update start pos to reflect the new position
            replayRecorder.wasRightStart = true;
            replayRecorder.wasLeftStart = false;
            // Writes the lane back, so later placements start from this choice.
            SpeedwayGameManager.Instance.eventsMan.startLane = GameStartLane.Right;

            if (replayRecorder != null)
            {
                replayRecorder.SetStartPos(transform.position, transform.eulerAngles); //update start pos to reflect the new position
            }
        }else if(!isPlayerCar)
        {
            float moveAmount = SpeedwayGameManager.Instance.eventsMan.currentLaneMoveAmount;
            Vector3 moveVector = Vector3.zero;
            if (currentHeading.y == 0f)
            {
                moveVector.x = moveAmount;
            }
            else if (currentHeading.y == 90f)
            {
                moveVector.z = -moveAmount;
            }
            else if (currentHeading.y == 180f)
            {
                moveVector.x = -moveAmount;
            }
            else if (currentHeading.y == 270f)
            {
                moveVector.z = moveAmount;
            }

            transform.position = vehicleStartPos + moveVector;
        }
    }

    #region SpeedWay Employee & Contractor Control

    /// <summary>
    /// Sets the speed so the rolling start covers 40 units in rollTime seconds. For example, 3 s
    /// gives 13.33 units per second. A rollTime of 0 gives an infinite float speed.
    /// </summary>
    public void UpdateRollingSpeed(float rollTime)
    {
        rollingSpeed = 40 * (1 / rollTime);
    }

    #endregion
}
