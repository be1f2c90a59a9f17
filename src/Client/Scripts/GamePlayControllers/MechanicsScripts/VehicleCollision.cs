/*
 * Turns contacts with tagged track colliders into a crash. On a crash it stops the vehicle, throws
 * it with a gear-scaled force and spin, and decides whether a crash override runs, the driver is
 * ejected or a slow-motion driver crash plays. For a short window after the crash, further
 * contacts add more spin and one extra bounce. Update runs the crash timers, starts the engine
 * fire once the wreck slows down, and after five real seconds reports the crash as complete.
 * CanCollide gates the crash checks, and ResetCollisionStuff clears the crash state, so it has to
 * be followed by CanCollide before crashes register again.
 */
using UnityEngine;

public class VehicleCollision : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Reference to vehiclemovement script")]
    public VehicleMovement vehicleMovement;
    [Tooltip("Reference to VehicleArrangement script to pass on damage"), System.NonSerialized]
    public VehicleArrangement vehicleArrangement;
    [Tooltip("Reference to rigidbody that detects collision - must be on same object currently")]
    public Rigidbody vehicleRB;
    [SerializeField, Tooltip("Ambulance prefab coming to 'help' sticky")]
    private Ambulance ambulancePrefab;

    [SerializeField]
    private LayerMask ambulanceCheckLayerMask;
    [System.NonSerialized]
    public bool hasCrashed;
    private bool crashComplete;
    private bool canCollide;
    private float crashEndMinTimerMax;
    /// <summary>
    /// The speed thresholds compare against squared magnitudes, so 50 is a combined speed of about
    /// 7.
    /// </summary>
    private readonly float velocityForCrashEnd = 50f;
    private float crashEndMinTimer = 1f;
    private float ragdollEndMinTimer = 1f;
    public GameObject genericCollisionPFXPrefab;
    [SerializeField]
    private GameObject closeExplosionPfx;
    [SerializeField]
    private GameObject carExplosion;
    [SerializeField]
    private GameObject engineSmoke;
    [SerializeField]
    private GameObject engineFire;
    private bool engineOnFire;

    [Header("Crash Values")]
    [Tooltip("How much extra dramatic force is added to the crash.")]
    [SerializeField]
    private float minCrashForce = 15;
    [SerializeField]
    private float maxCrashForce = 30;
    /// <summary>
    /// Caps the crash spin and scales it: it is used as the Rigidbody's angular speed limit and as
    /// the multiplier for every crash spin axis.
    /// </summary>
    private readonly float maxCrashAngularVelocity = 13;
    [System.NonSerialized]
    public bool HitLaunchCollider;
    /// <summary>
    /// Once a slow-down collider has been hit, this one-second gate stops further slow-down hits
    /// from decelerating the vehicle again until it expires.
    /// </summary>
    private float collisionSlowDownTimer = 1f;
    private bool slowDownCollision;
    [System.NonSerialized]
    public CharacterRagdoll DriverRagdoll;

    private CrashCameraManager crashCamMan;
    private Vector3 continousCrashAngular;
    /// <summary>
    /// Length of the window after a crash during which every new contact feeds more spin into the
    /// wreck.
    /// </summary>
    private float continousCrashTimer;

    [System.NonSerialized]
    public bool inRewind;

    private void Start()
    {
        crashCamMan = SprintGameplayManager.Instance.CrashCamMan;
        // Copied from the constant so that ResetCollisionStuff and each new crash restart the
        // five-second countdown.
        crashEndMinTimerMax = CrashRecordTime;
    }

    /// <summary>
    /// Number of extra bounces allowed after each crash. ResetCollisionStuff restores it to one.
    /// </summary>
    private int bounceCount = 1;

    void Update()
    {
        // Once the crash is complete, Update stops, so InCrashComplete is only reported once for
        // each crash.
        if (!canCollide || crashComplete)
        {
            return;
        }
        if (continousCrashTimer > 0)
        {
            continousCrashTimer -= Time.deltaTime;
        }
        if (slowDownCollision)
        {
            collisionSlowDownTimer -= Time.deltaTime;
            if (collisionSlowDownTimer <= 0)
            {
                collisionSlowDownTimer = 1;
                slowDownCollision = false;
            }
        }
        if (hasCrashed && !inRewind)
        {
            // Unscaled time is used so that crash slow motion does not stretch the five seconds.
            crashEndMinTimer -= Time.unscaledDeltaTime;
            if (crashEndMinTimer <= 0)
            {
                crashComplete = true;
                SprintGameplayManager.Instance.RaceStateManager.InCrashComplete();
            }
            // Squared linear speed plus squared angular speed, for example 25 + 16 = 41, which is
            // below 50. The engineOnFire flag means only one fire is spawned per crash.
            if (vehicleRB.velocity.sqrMagnitude + vehicleRB.angularVelocity.sqrMagnitude < velocityForCrashEnd && !engineOnFire)
            {
                GameObject fire = Instantiate(engineFire, vehicleArrangement.FireEnginePosition, false);
                fire.transform.localPosition = Vector3.zero;
                fire.transform.localRotation = Quaternion.identity;
                engineOnFire = true;
            }
            if (DriverRagdoll != null)
            {
                if (ragdollEndMinTimer > 0)
                {
                    float ragdollMagnitude = DriverRagdoll.HipsRigidBody.velocity.sqrMagnitude;
                    if (ragdollMagnitude < velocityForCrashEnd)
                    {
                        // Only counts down while the driver's hips move slower than the crash-end
                        // threshold.
                        ragdollEndMinTimer -= Time.unscaledDeltaTime;
                    }
                }
            }
        }
    }

    private void AmbulanceSpawn(Vector3 startTarget, Vector3 endTarget)
    {
        // Both points are flattened to ground height before the ambulance is initialised with
        // them.
        startTarget.y = endTarget.y = 0f;
        Ambulance ambulance = Instantiate(ambulancePrefab, SprintGameplayManager.Instance.spawnCleanerTransform);
        ambulance.Init(startTarget, endTarget);
        SprintGameplayManager.Instance.TimeManager.AnimateBackToNormal();
    }

    public void LoadInVehicle(VehicleArrangement vaRef)
    {
        vehicleArrangement = vaRef;
        // The movement script gets the same arrangement, so both scripts act on the one loaded
        // vehicle.
        vehicleMovement.vehicleArrangement = vaRef;
        vehicleMovement.hudDisplayScript.SelectVehicleHUD(vaRef.currentVehicleType);
    }

    public void CanCollide()
    {
        canCollide = true;
    }

    public void CannotCollide()
    {
        canCollide = false;
    }

    void OnCollisionEnter(Collision cols)
    {
        if (continousCrashTimer > 0)
        {
            // The remaining window, clamped to 0–1, scales the extra spin and upward kick. For
            // example, with 0.1 seconds left the spin is 1.3 and the upward impulse is 0.3.
            float seg = Mathf.Clamp01(continousCrashTimer);
            continousCrashAngular = vehicleRB.angularVelocity.normalized * (maxCrashAngularVelocity * seg);
            vehicleRB.AddForce(Vector3.up * 3f * seg, ForceMode.Impulse);
            vehicleRB.AddTorque(continousCrashAngular);
        }

        // Adds one extra bounce while the wreck is falling at a speed of 15 or more. For example,
        // a velocity of (20,-5,0) becomes the direction (20,12,0) and is pushed with 90% of its
        // speed of 20.6.
        if (hasCrashed && bounceCount > 0)
        {
            if (vehicleRB.velocity.y < 0)
            {
                Vector3 vel = vehicleRB.velocity;
                float mag = vel.magnitude;
                if (mag >= 15)
                {
                    vel.y = Mathf.Abs(12 * bounceCount);
                    vel.Normalize();
                    vehicleRB.AddForce(vel * (mag * 0.9f));

                    vehicleRB.AddTorque(vel.normalized * (vehicleRB.angularVelocity.magnitude * 0.25f));
                    bounceCount--;
                }
            }
        }

        if(canCollide)
        {
            if (vehicleMovement.canMove)
            {
                // The gate keeps a run of contacts with the same slow-down collider down to a
                // single deceleration.
                if (cols.collider.gameObject.CompareTag("SlowDownColliders") && !slowDownCollision)
                {
                    vehicleMovement.DoDeceleration(false);
                    slowDownCollision = true;
                }
                if (cols.collider.gameObject.CompareTag("CrashCollidersReflect") || cols.collider.gameObject.CompareTag("CrashCollidersLaunch") || cols.collider.gameObject.CompareTag("Barrier") || cols.collider.gameObject.CompareTag("CrashColliders") || cols.collider.gameObject.CompareTag("CrashExplode"))
                {
                    ragdollEndMinTimer = 1f;
                    vehicleMovement.StopVehicle();
                    vehicleArrangement.PrepCrash();

                    hasCrashed = true;
                    crashEndMinTimer = crashEndMinTimerMax;
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Crashed, 1f, SpeedwayGameManager.Instance.eventsMan.vType, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
                    vehicleRB.constraints = RigidbodyConstraints.None;

                    //adding some external force
                    float crashForce = Mathf.Lerp(minCrashForce, maxCrashForce, vehicleMovement.currentGearLevel / 6f);
                    if (cols.collider.gameObject.CompareTag("CrashCollidersReflect") || cols.collider.gameObject.CompareTag("CrashColliders") || cols.collider.gameObject.CompareTag("CrashExplode"))
                    {
                        HitLaunchCollider = false;
                        // Mirrors the heading off the wall and keeps only its ground-plane part,
                        // so the wreck slides away from the wall instead of climbing it.
                        Vector3 adjDir = ReflectDirection(transform.forward, cols.contacts[0].normal);
                        Vector3 simpleDir = new Vector3(adjDir.x, 0, adjDir.z);
                        simpleDir.Normalize();
                        Vector3 directForce = simpleDir * crashForce;
                        vehicleRB.AddForce(directForce, ForceMode.VelocityChange); //apply force in that direction

                        // Relative velocity is not normalized, so a harder hit asks for more spin
                        // than the cap set below allows.
                        continousCrashAngular = cols.relativeVelocity * maxCrashAngularVelocity;
                        continousCrashTimer = 0.2f;
                    }
                    else
                    {
                        HitLaunchCollider = true;
                        Vector3 crashDir = transform.forward;
                        crashDir.y = 0f;
                        crashDir.Normalize();
                        crashDir.y = 0.5f;
                        // With the flattened forward at unit length, the launch rises at half the
                        // forward rate. For example, forward (0,0,1) and force 22.5 give the
                        // velocity (0,11.25,22.5).
                        vehicleRB.velocity = crashDir * crashForce;

                        if (cols.collider.gameObject.CompareTag("Barrier"))
                        {
                            continousCrashAngular = transform.right * maxCrashAngularVelocity;
                            continousCrashTimer = 0.1f;
                        }
                        else
                        {
                            continousCrashAngular = VehicleCollisionRotation(cols) * maxCrashAngularVelocity;
                            continousCrashTimer = 0.1f;
                        }


                    }
                    // The limit is raised to the crash value before the spin is assigned.
                    vehicleRB.maxAngularVelocity = maxCrashAngularVelocity;
                    vehicleRB.angularVelocity = continousCrashAngular;

                    Track.CrashOverride foundColliderOverride = cols.gameObject.GetComponent<Track.CrashOverride>(); //more reliable because must be between the car and wall it crashed into

                    // Vehicle types not listed below keep the default even chance of ejection.
                    float chanceOfRagdollEjected = 0.5f;
                    if(vehicleArrangement.currentVehicleType == VehicleType.Sprint_Car)
                    {
                        chanceOfRagdollEjected = vehicleArrangement.vehicleCrashSettings.CarChanceOfRagdollEjected;
                    }
                    else if(vehicleArrangement.currentVehicleType == VehicleType.Sprint_Racer)
                    {
                        chanceOfRagdollEjected = vehicleArrangement.vehicleCrashSettings.RacerChanceOfRagdollEjected;
                    }
                    else if(vehicleArrangement.currentVehicleType == VehicleType.Sprint_Truck)
                    {
                        chanceOfRagdollEjected = vehicleArrangement.vehicleCrashSettings.TruckChanceOfRagdollEjected;
                    }
                    
                    // The checks run in order: a crash override on the struck object wins, then
                    // ejection if the gear is high enough and the random roll falls below the
                    // chance, and otherwise slow motion with the driver crash animation.
                    if (foundColliderOverride!=null && foundColliderOverride.IsCrashOverrided(this))
                    {
                       foundColliderOverride.DoCrash(this);
                    }
                    else if (vehicleMovement.currentGearLevel >= vehicleArrangement.vehicleCrashSettings.MinGearToEjectDriver && UnityEngine.Random.value < chanceOfRagdollEjected)
                    {
                        vehicleArrangement.DriverCharacter.SwitchRagdollMode(this);
                    }
                    else
                    {
                        SprintGameplayManager.Instance.TimeManager.PrepCrashSlowMo();
                        vehicleArrangement.DriverCharacter.DriverCrash(this);
                    }

                    vehicleRB.useGravity = true;
                    vehicleRB.angularDrag = 0.05f;

                    SprintGameplayManager.Instance.RaceStateManager.InCrashed();

                    if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
                    {
                        SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckCrashedState(cols.collider.gameObject.tag);
                    }
                }
            }


            // Debris handling for every contact made while the vehicle cannot move. A squared
            // speed above 10 is a speed of about 3.2.
            if (!vehicleMovement.canMove)
            {
                float mag = vehicleRB.velocity.sqrMagnitude;
                if (mag > 10)
                {
                    SoundManager.Instance.PlayEngineSound(CarSFX.None, VehicleType.None, true);
                    if (crashCamMan.currentCamera.crashFollowObj != null)
                    {
                        crashCamMan.currentCamera.GetComponent<CrashFollowCamera>().MattStartShake();
                    }

                    SpawnCollisionPFX(cols);
                    vehicleArrangement.DetachParts(cols);
                }
            }
        }
        
        
    }

    Vector3 VehicleCollisionRotation(Collision cols)
    {
        // A near-zero impulse gives no usable direction, so the spin follows the vehicle's current
        // turn speed around its forward axis.
        if (cols.impulse.sqrMagnitude < 1f)
        {
            return vehicleMovement.currentTurnSpeed * transform.forward;
        }

        Vector3 vehicleRt = transform.right;
        Vector3 colForward = cols.impulse;
        colForward.Normalize();
        float dotVal = Vector3.Dot(vehicleRt, colForward);
        // A hit that is mostly from ahead or behind flips the vehicle end over end around its
        // right axis. A side hit rolls it around forward with the opposite sign, so a dot of 0.9
        // gives -forward.
        if (Mathf.Abs(dotVal) <= 0.75f)
        {
            return transform.right;
        }
        return transform.forward * -Mathf.Sign(dotVal);
    }


    void OnVehicleExplode()
    {
    }

    public void Explode()
    {
        if (carExplosion)
        {
            Instantiate(carExplosion, transform.position, Quaternion.identity, transform.parent);
        }
        vehicleRB.AddTorque(Random.onUnitSphere * 2000);
    }

    void SpawnCollisionPFX(Collision col)
    {
        CollisionParticleHit collisionPCH = col.gameObject.GetComponentInParent<CollisionParticleHit>();
        if (collisionPCH == null && SprintGameplayManager.Instance.TrackManager.PlayerCurrentPiece != null)
        {
            collisionPCH = SprintGameplayManager.Instance.TrackManager.PlayerCurrentPiece.GetComponent<CollisionParticleHit>();// try to get the track pieces, generic default collision pfx
        }

        for (int t = 0; t < col.contacts.Length; t++)
        {
            // Each contact point has a one-in-four chance of spawning an effect, which keeps
            // multi-contact hits from flooding the scene.
            if (UnityEngine.Random.value < 0.25f)
            {
                ContactPoint cp = col.contacts[t];
                // The effect faces into the struck surface.
                Quaternion pfxRot = Quaternion.LookRotation(-cp.normal);
                if (collisionPCH)
                {
                    Instantiate(SprintGameplayManager.Instance.ParticleCollisionSettings.GetCollisionPrefab(collisionPCH.CollisionGroup), cp.point, pfxRot, SprintGameplayManager.Instance.spawnCleanerTransform);
                }
                else
                {
                    Instantiate(genericCollisionPFXPrefab, cp.point, pfxRot, SprintGameplayManager.Instance.spawnCleanerTransform);
                }
            }
        }
    }

    public static Vector3 ReflectDirection(Vector3 inDirection, Vector3 normal)
    {
        inDirection.Normalize();
        normal.Normalize();
        // The expression works out to d − 2(d·n)n, the mirror bounce. For example, d (0,0,1)
        // against n (0,0,-1) returns (0,0,-1), straight back.
        return ((2 * (Vector3.Dot(inDirection, normal) * normal)) - inDirection).normalized * -1;
    }

    public void EffectCrashWithInput(Vector3 swipeDirection)
    {
        vehicleRB.angularVelocity = Vector3.zero;
        // Old spin is cleared before the swipe torque is applied, so the player's swipe alone sets
        // the new spin. Freezing Y rotation afterwards stops the wreck from yawing.
        vehicleRB.AddTorque(swipeDirection * 20000f, ForceMode.Impulse);

        vehicleRB.AddForce(Vector3.up * 10000f);
        vehicleRB.constraints = RigidbodyConstraints.FreezeRotationY;
    }


    public void ResetCollisionStuff()
    {
        crashEndMinTimer = crashEndMinTimerMax;
        engineOnFire = false;
        crashComplete = false;
        // Collisions stay off after a reset until CanCollide is called again.
        canCollide = false;
        hasCrashed = false;
        inRewind = false;
        bounceCount = 1;
        continousCrashTimer = 0;
    }

   /// <summary>
   /// Seconds of real time between the crash and the crash-complete report.
   /// </summary>
   const float CrashRecordTime=5f;

    void EndCollision()
    {
        SprintGameplayManager.Instance.RaceStateManager.InCrashComplete();
    }

}
