/*
 * Drives a physics-based motorbike in Unity. The public input methods (SpeedUp, SlowDown, Brake,
 * Boost and the Tilt methods) only set flags and pending values. FixedUpdate turns those values
 * into wheel-joint motor settings, torque and forces, then runs its helper passes in a fixed
 * order. Ground-touch sensors on the body and on each wheel drive slope help, spike pops, stunt
 * detection, braking stages and particles. Booster fuel, kept between 0 and 1, is earned through
 * stunts and level triggers, and delegates set by InitDelegates report these events outward.
 * RewindGetState and RewindSetState capture and restore the control state through a nested record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bike : MonoBehaviour, IExplosionReceiver, ITriggerInLevelReceiver, ITriggerAreaInLevelReceiver, IRewindable {

    /// <summary>
    /// Handled by handleRotationHelp, which moves these two objects to the point where it applies
    /// its force and one unit along the force direction, so both must be assigned before that help
    /// can fire.
    /// </summary>
    public GameObject DebugSphereA;
    public GameObject DebugSphereB;


    /// <summary>
    /// These callbacks are stored by InitDelegates and invoked without null checks, so
    /// InitDelegates must run before any stunt, trigger or slow-motion area can be reached.
    /// </summary>
    public delegate void OnItemCollected(string item);
    protected OnItemCollected onItemCollected;
    public delegate void OnStartSlowMotion(float timeScale);
    protected OnStartSlowMotion onStartSlowMotion;
    public delegate void OnEndSlowMotion();
    protected OnEndSlowMotion onEndSlowMotion;
    public delegate void OnCheckpointReached(TriggerInLevel triggerInLevel);
    protected OnCheckpointReached onCheckpointReached;
    public delegate void OnCameraOffsetChangedDelegate(TriggerInLevel triggerInLevel);
    protected OnCameraOffsetChangedDelegate onCameraOffsetChanged;
    public delegate void OnCameraZoomOffsetChangedDelegate(TriggerInLevel triggerInLevel);
    protected OnCameraZoomOffsetChangedDelegate onCameraZoomOffsetChanged;

    /// <summary>
    /// Reported through onStunt by detectStunts. A wheelie needs 0.8 s on the back wheel alone; a
    /// single flip needs more than 200 degrees of rotation gathered in the air, a double more than
    /// 600.
    /// </summary>
    public enum Stunt {
        Wheelie,
        Backflip,
        DoubleBackflip,
        Frontflip,
        DoubleFrontflip
    }
    public delegate void OnStuntDelegate(Stunt stunt);
    protected OnStuntDelegate onStunt;

    /// <summary>
    /// Checkpoint snapshot holding only the booster fuel; Clone copies that one value into a new
    /// instance.
    /// </summary>
    public class CheckpointState
    {
        public float boosterFuel;
        public CheckpointState(float boosterFuel)
        {
            this.boosterFuel = boosterFuel;
        }

        public CheckpointState Clone()
        {
            return new CheckpointState(this.boosterFuel);
        }
    }

    // Collaborators
    public Character Character;
    public IBikeSprites BikeSprites;

    // Config
    protected float MaxMotorSpeed = 20000f;
    /// <summary>
    /// These defaults apply until SetBikeValues overwrites them. MaxMotorSpeed, declared just above
    /// and not touched by SetBikeValues, is the upper clamp for MotorSpeed in FixedUpdate.
    /// </summary>
    protected float MaxMotorTorque = 550f;
    protected float MaxMotorTorqueOnSlopes = 650f;
    protected float MotorSpeedIncrement = 2000f;
    protected float maxVelocity = 35f;
    protected float maxVelocityWithBoostMultiplier = 1.1f;

    /// <summary>
    /// TorqueForce is the torque that the Tilt methods queue in NextTorque. RotationHelpForce times
    /// RotationHelpFactor gives the 700-unit push in handleRotationHelp, and a factor of 0.01 or
    /// below switches that help off.
    /// </summary>
    protected float TorqueForce = 800;
    protected float RotationHelpForce = 1400;
    protected float RotationHelpFactor = 0.5f;

    /// <summary>
    /// Seconds a full tank lasts while boosting: handleBooster removes deltaTime / boosterDuration
    /// each step.
    /// </summary>
    protected float boosterDuration = 3f;
    protected float boosterForce = 1500;

    /// <summary>
    /// Passed to the InputASR built in Awake; handleBraking reads its Value against 0.15 and 0.3 to
    /// pick a braking stage.
    /// </summary>
    protected float brakeForceAttackDuration = 1f;
    protected float brakeForce = 1500;

    /// <summary>
    /// -1 marks the charge timer as not yet initialised. While charging it counts down from
    /// speedupChargeMaxTime, and charge = (max - timer) / max; for example, 2 s held leaves 1.5 s,
    /// so charge is 0.571 and the release impulse is 2000 * 0.571 = 1142.9.
    /// </summary>
    protected float speedupChargeTimer = -1f;
    protected float speedupChargeMaxTime = 3.5f;
    protected float speedupChargeMaxImpulse = 2000f;
    protected float speedupChargeMaxWheelSpinStart = 5f;
    protected float speedupChargeMaxWheelSpin = 380f;

    /// <summary>
    /// -1 means the original drag or radius has not been captured yet; the first call to the
    /// matching popped method stores it so that unpopping can restore it.
    /// </summary>
    protected float initialFrontWheelAngularDrag = -1f;
    protected float initialFrontWheelColliderRadius = -1f;
    protected float initialBackWheelAngularDrag = -1f;
    protected float initialBackWheelColliderRadius = -1f;

    // Sub gameobjects
    protected int _bikeNr;
    public GameObject BikeBack;
    public GameObject FrontWheel;
    public GameObject BackWheel;
    /// <summary>
    /// Point where both the steep-slope push and the back-wheel spike impulse are applied.
    /// </summary>
    public GameObject BackWheelForceLocation;
    public GameObject BackWheelSprite;
    /// <summary>
    /// Marker whose local position sets the body's centre of mass in Awake, and whose world
    /// position is where explosion impulses land.
    /// </summary>
    public GameObject CenterOfMass;

    // Physics
    public Rigidbody2D BikeBody;
    public Rigidbody2D FrontWheelBody;
    public Rigidbody2D BackWheelBody;
    public WheelJoint2D FrontWheelJoint;
    public WheelJoint2D BackWheelJoint;
    /// <summary>
    /// Gates explosions and all level-trigger handling. It is NonSerialized so the inspector never
    /// sets it, and RewindSetState restores it from the record.
    /// </summary>
    [System.NonSerialized]
    public bool HandleTriggers;

    // Sensors
    public GroundTouchTrigger GroundTouchTrigger;
    /// <summary>
    /// The whole-bike GroundTouchTrigger above gates the motor, speedup charge, braking force and
    /// most particles. These two inner wheel triggers drive spike pops, stunt detection,
    /// rotation-help timing and landing detection.
    /// </summary>
    public GroundTouchTrigger FrontWheelInnerGroundTouchTrigger;
    public GroundTouchTrigger BackWheelInnerGroundTouchTrigger;

    // Effects
    public GameObject BoostCollider;
    public ParticleSystem ExhaustParticleSystem;
    public ParticleSystem BoosterParticleSystem;
    public ParticleSystem DirtParticleSystemForward;
    public ParticleSystem DirtParticleSystemBackward;
    public ParticleSystem DirtParticleSystemFastForward;
    public ParticleSystem DirtParticleSystemChargeSpeedup;
    public ParticleSystem ImpactParticlesFront;
    public ParticleSystem ImpactParticlesBack;
    public GameObject FrontParticleSpawnPoint;
    public GameObject BackParticleSpawnPoint;
    public ParticleSystem FrontBrakeParticlesForward;
    public ParticleSystem BackBrakeParticlesForward;
    public ParticleSystem FrontBrakeParticlesBackward;
    public ParticleSystem BackBrakeParticlesBackward;
    public ParticleSystem FrontBike6Particles;
    public ParticleSystem BackBike6Particles;
    /// <summary>
    /// Lower bound of the MotorSpeed clamp. Nothing here assigns it, so it keeps the float default
    /// 0, which stops SlowDown's negative increments from pushing MotorSpeed below zero.
    /// </summary>
    protected float MinMotorSpeed;

    /// <summary>
    /// Speed as the magnitude of the body's velocity; it is compared with maxVelocity and with the
    /// particle thresholds.
    /// </summary>
    [HideInInspector]
    public float Velocity {
        get {
            return BikeBody.velocity.magnitude;
        }
    }
    [HideInInspector]
    public Vector2 VelocityVector {
        get {
            return this.BikeBody.velocity;
        }
    }
    protected float MotorSpeed;
    protected float nextMotorSpeedIncrement;
    protected float NextTorque;
    /// <summary>
    /// Holds the body velocities of the last five physics steps, maintained by handleParticles for
    /// landing detection; 15 is only the initial capacity.
    /// </summary>
    protected Queue<Vector2> velocities;
    protected float lastImpactParticlesSpawnTime;

    protected Vector3 initialBackWheelPos = new Vector3();
    protected Vector3 initialFrontWheelPos = new Vector3();


    /// <summary>
    /// Seconds since both inner wheel triggers last touched together, and the bike's forward
    /// direction at that moment; handleWheelTouches writes both and handleRotationHelp reads them.
    /// </summary>
    protected float lastGroundTouchTime;
    protected Vector3 lastGroundTouchDirection;

    protected float stuntWheelieTime;
    /// <summary>
    /// Null means no airborne sample has been taken yet, so on the first frame in the air
    /// detectStunts only records the rotation and adds nothing.
    /// </summary>
    protected float? stuntLastBikeRotationInAir;
    protected float stuntBikeRotationInAir;
    protected int stuntBikeFlipCount;

    protected bool isBoosting;
    /// <summary>
    /// Always kept within 0..1 by AddBoosterFuel and RemoveBoosterFuel.
    /// </summary>
    protected float boosterFuel;

    [HideInInspector]
    public float BoosterFuel {
        get{
            return this.boosterFuel;
        }
    }

    protected bool isSpeedingUp;
    protected bool isBraking;



    /// <summary>
    /// Set from isBraking each step in handleBraking; its Value picks the braking stage there and
    /// also gates the brake particles.
    /// </summary>
    protected InputASR brakeForceASR;

    /// <summary>
    /// Set only through frontWheelPopped and backWheelPopped, which swap sprites, drag and collider
    /// radius; while a flag is true its spike check is skipped.
    /// </summary>
    protected bool isFrontWheelPopped;
    protected bool isBackWheelPopped;

    [HideInInspector]
    public float SlopeInDegrees {
        get {
            // Maps Unity's 0..360 euler z to -180..180; for example, 350 becomes -10, so a nose-up
            // tilt reads positive and a nose-down tilt reads negative.
            var slopeInDegrees = transform.eulerAngles.z;
            if (slopeInDegrees > 180) {
                return slopeInDegrees - 360;
            }
            return slopeInDegrees;
        }
    }
    
    
    [HideInInspector]
    public bool IsTouchingGround {
        get {
            return this.GroundTouchTrigger.IsTouching;
        }
    }

    /// <summary>
    /// Derived from the euler z angle at the start of each FixedUpdate. Half 1 covers 270..360 and
    /// 0..90 degrees (roughly upright), half 2 covers 90..270, and several helpers act only in half
    /// 1.
    /// </summary>
    protected int bikeRotationQuadrant = 1;
    protected int bikeRotationHalf = 1;

    /// <summary>
    /// Takes the IBikeSprites component on this GameObject; if several match, the last one wins,
    /// and if none does, the Normal() call below throws.
    /// </summary>
    void Awake () {
        var scripts = this.gameObject.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour s in scripts) {
            if (s is IBikeSprites) {
                this.BikeSprites = s as IBikeSprites;
            }
        }
        this.BikeSprites.Normal();
        this.velocities = new Queue<Vector2>(15);
        // Multiplies the marker's local position component by component by the body's local scale;
        // for example, a marker at (0.5, -0.2) with scale (2, 2) gives a centre of mass of (1,
        // -0.4).
        BikeBody.centerOfMass = new Vector2(this.CenterOfMass.transform.localPosition.x * this.BikeBody.transform.localScale.x, this.CenterOfMass.transform.localPosition.y * this.BikeBody.transform.localScale.y);
        
        // Rest positions of the wheels: Reset puts the wheels back there, and handleRotationHelp
        // uses the front one as its force point.
        initialBackWheelPos = BackWheel.transform.localPosition;
        initialFrontWheelPos = FrontWheel.transform.localPosition;
        brakeForceASR = new InputASR(0, 1, brakeForceAttackDuration, 0, false);
    }

    public void InitDelegates(OnItemCollected onItemCollected, OnStartSlowMotion onStartSlowMotion, OnEndSlowMotion onEndSlowMotion, OnCheckpointReached onCheckpointReached, OnStuntDelegate onStunt, OnCameraOffsetChangedDelegate onCameraOffsetChanged, OnCameraZoomOffsetChangedDelegate onCameraZoomOffsetChanged) {
        this.onItemCollected = onItemCollected;
        this.onStartSlowMotion = onStartSlowMotion;
        this.onEndSlowMotion = onEndSlowMotion;
        this.onCheckpointReached = onCheckpointReached;
        this.onStunt = onStunt;
        this.onCameraOffsetChanged = onCameraOffsetChanged;
        this.onCameraZoomOffsetChanged = onCameraZoomOffsetChanged;
    }

    /// <summary>
    /// Linear mapping of four tuning factors onto the physics settings. With every factor at 0.5:
    /// maxVelocity 34, MaxMotorTorque 570, slope torque 670, increment 2000, TorqueForce 880,
    /// boosterDuration 2.2 s, boosterForce 1725 and boost multiplier 1.075, which gives a boost
    /// speed cap of 36.55.
    /// </summary>
    public void SetBikeValues(float topSpeedFactor, float accelerationFactor, float handlingFactor, float boostFactor)
    {
        maxVelocity = 32f + 4f * topSpeedFactor;
        MaxMotorTorque = 520f + 100f * accelerationFactor;
        MaxMotorTorqueOnSlopes = 630f + 80f * accelerationFactor;
        MotorSpeedIncrement = 1500f + 1000f * accelerationFactor;
        TorqueForce = 730f + 300f * handlingFactor;
        boosterDuration = 1.7f + 1f * boostFactor;
        boosterForce = 1600f + 250f * boostFactor;
        maxVelocityWithBoostMultiplier = 1.05f + 0.05f * boostFactor;
    }

    public float GetMaxVelocity()
    {
        return maxVelocity;
    }

    /// <summary>
    /// Bike number 6 switches on its two extra particle objects here; handleParticles then keeps
    /// them on only while speed exceeds 0.5.
    /// </summary>
    public void SetBikeNr(int bikeNr)
    {
        this._bikeNr = bikeNr;
        this.BikeSprites.BikeNr(bikeNr);
        this.FrontBike6Particles.gameObject.SetActive(bikeNr == 6);
        this.BackBike6Particles.gameObject.SetActive(bikeNr == 6);
    }

    public CheckpointState GetCheckpointState()
    {
        return new CheckpointState(this.boosterFuel);
    }

    public void SetCheckpointState(CheckpointState bikeCheckpointState)
    {
        this.boosterFuel = bikeCheckpointState.boosterFuel;
    }

    /// <summary>
    /// The Character is a separate GameObject, so it is switched on or off alongside the bike.
    /// </summary>
    public void Deactivate()
    {
        this.gameObject.SetActive(false);
        Character.gameObject.SetActive(false);
    }
    public void Activate()
    {
        this.gameObject.SetActive(true);
        Character.gameObject.SetActive(true);
    }

    void FixedUpdate () {
        // The four ranges meet at their edges, so exactly 90 counts as quadrant 1, 180 as quadrant
        // 2 and 270 as quadrant 4.
        if (this.transform.eulerAngles.z >= 0f && this.transform.eulerAngles.z <= 90f) {
            this.bikeRotationQuadrant = 1;
            this.bikeRotationHalf = 1;
        }
        if (this.transform.eulerAngles.z > 90f && this.transform.eulerAngles.z <= 180f) {
            this.bikeRotationQuadrant = 2;
            this.bikeRotationHalf = 2;
        }
        if (this.transform.eulerAngles.z > 180f && this.transform.eulerAngles.z < 270f) {
            this.bikeRotationQuadrant = 3;
            this.bikeRotationHalf = 2;
        }
        if (this.transform.eulerAngles.z >= 270f && this.transform.eulerAngles.z <= 360f) {
            this.bikeRotationQuadrant = 4;
            this.bikeRotationHalf = 1;
        }

        // The pending increment is applied every step. SpeedUp makes it positive and SlowDown
        // makes it twice as large but negative; for example, an increment of 2000 reaches the
        // 20000 cap in ten steps, and -4000 brings it back to 0 in five.
        MotorSpeed = Mathf.Clamp(MotorSpeed + nextMotorSpeedIncrement, MinMotorSpeed, MaxMotorSpeed);

        // The motor is switched off each step and turned back on only while throttling, on the
        // ground and below maxVelocity, so past top speed or in the air the back wheel rolls
        // freely.
        BackWheelJoint.useMotor = false;
        if (this.nextMotorSpeedIncrement > 0 && this.GroundTouchTrigger.IsTouching && Velocity < this.maxVelocity) {
            BackWheelJoint.useMotor = true;
            JointMotor2D motor = BackWheelJoint.motor;
            // The joint gets the negated speed; RewindSetState negates it again to recover
            // MotorSpeed.
            motor.motorSpeed = -MotorSpeed;
            motor.maxMotorTorque = MaxMotorTorque;
            BackWheelJoint.motor = motor;

            // hack, to drive up steep slopes
            if (this.bikeRotationHalf == 1 && this.nextMotorSpeedIncrement > 0 && SlopeInDegrees > 30 && SlopeInDegrees < 90 && Velocity < 4) {
                Vector3 worldForce = (this.transform.TransformDirection(new Vector3(1, 0, this.transform.position.z)).normalized) * 200;
                Vector2 worldForceDirection = new Vector2(worldForce.x, worldForce.y);

                Vector3 worldPoint = BackWheelForceLocation.transform.TransformPoint(new Vector3());
                Vector2 worldPointLocation = new Vector2(worldPoint.x, worldPoint.y);
                BikeBody.AddForceAtPosition(worldForceDirection, worldPointLocation);
                motor = BackWheelJoint.motor;
                motor.maxMotorTorque = this.MaxMotorTorqueOnSlopes;
                BackWheelJoint.motor = motor;
            }
        }

        // NextTorque is applied every step, whether the bike is on the ground or in the air, until
        // StopTilt sets it to 0.
        if (Mathf.Abs(NextTorque) > 0) {
            BikeBody.AddTorque(NextTorque);
        }

        // Vector2.Angle is unsigned (0..180), so BikeBack takes the angle between the direction to
        // the back wheel and -x as the wheel moves along its joint.
        var backWheelRotation = Vector2.Angle(BackWheel.transform.localPosition - BikeBack.transform.localPosition, new Vector3(-1, 0, 0));
        Vector3 eulerAngles = BikeBack.transform.localEulerAngles;
        eulerAngles.z = backWheelRotation;
        BikeBack.transform.localEulerAngles = eulerAngles;

        // handleWheelTouches must run before handleRotationHelp because it updates
        // lastGroundTouchTime. handleBraking zeroes nextMotorSpeedIncrement after the motor has
        // already used it this step, so the motor reacts on the next step, while handleParticles
        // already sees the zero.
        handleWheelTouches();
        handleRotationHelp();
        handleSpeedupCharge();
        handleBraking();
        handleBooster();
        detectStunts();
        handleParticles(this.nextMotorSpeedIncrement, this.bikeRotationHalf);
    }

    protected void detectStunts() {
        // deltaTime inside FixedUpdate is the fixed step. After a wheelie reward the timer is set
        // to -3, so a second reward needs 3.8 s more of unbroken wheelie, and any front-wheel
        // contact resets the timer to 0.
        if (this.BackWheelInnerGroundTouchTrigger.IsTouching && !this.FrontWheelInnerGroundTouchTrigger.IsTouching) {
            // if we have a long wheelie, add boost
            stuntWheelieTime += Time.deltaTime;
            if (stuntWheelieTime > 0.8f) {
                AddBoosterFuel(Config.STUNT_REWARD_WHEELY_BOOST);
                stuntWheelieTime = -3;
                onStunt(Stunt.Wheelie);
            }
        } else {
            stuntWheelieTime = 0;
        }
        // if we have a backflip, add boost
        if (!this.BackWheelInnerGroundTouchTrigger.IsTouching && !this.FrontWheelInnerGroundTouchTrigger.IsTouching) {
            if (stuntLastBikeRotationInAir != null) {
                // DeltaAngle takes the shortest signed step between samples, so rotation adds up
                // smoothly across wrap-around. A positive total (counter-clockwise) counts as a
                // backflip and a negative one as a frontflip.
                stuntBikeRotationInAir += Mathf.DeltaAngle((float)stuntLastBikeRotationInAir, BikeBody.rotation);

                // Totals above 600 degrees count as a double and above 200 as a single; for
                // example, 610 degrees gives a DoubleBackflip. The flip count blocks repeat
                // rewards, but a double can still follow a single in the same jump, and both give
                // the same fuel constants.
                if (Mathf.Abs(stuntBikeRotationInAir) / 600 > 1) {
                    if (stuntBikeFlipCount < 2) {
                        stuntBikeFlipCount = 2;
                        if (stuntBikeRotationInAir < 0) {
                            onStunt(Stunt.DoubleFrontflip);
                            AddBoosterFuel(Config.STUNT_REWARD_FRONTFLIP_BOOST);
                        }
                        if (stuntBikeRotationInAir > 0) {
                            onStunt(Stunt.DoubleBackflip);
                            AddBoosterFuel(Config.STUNT_REWARD_BACKFLIP_BOOST);
                        }
                    }
                } else if (Mathf.Abs(stuntBikeRotationInAir) / 200 > 1) {
                    if (stuntBikeFlipCount < 1) {
                        stuntBikeFlipCount = 1;
                        if (stuntBikeRotationInAir < 0) {
                            onStunt(Stunt.Frontflip);
                            AddBoosterFuel(Config.STUNT_REWARD_FRONTFLIP_BOOST);
                        }
                        if (stuntBikeRotationInAir > 0) {
                            onStunt(Stunt.Backflip);
                            AddBoosterFuel(Config.STUNT_REWARD_BACKFLIP_BOOST);
                        }
                    }
                }
            }
            stuntLastBikeRotationInAir = BikeBody.rotation;
        } else {
            // Any wheel contact ends the airborne sequence and clears the count, the total and the
            // previous sample.
            stuntBikeFlipCount = 0;
            stuntBikeRotationInAir = 0;
            stuntLastBikeRotationInAir = null;
        }
    }

    protected void handleWheelTouches() {
        float forceYAmount = 1200;
        if (this.FrontWheelInnerGroundTouchTrigger.IsTouching && !this.isFrontWheelPopped) {
            // A spike contact applies a 1200 upward impulse at the wheel and pops it. The popped
            // flag keeps this from repeating until Reset or a rewind unpops the wheel.
            if (this.FrontWheelInnerGroundTouchTrigger.Other != null && this.FrontWheelInnerGroundTouchTrigger.Other.gameObject.layer == LayerMask.NameToLayer("Spikes")) {
                var wheelTransform = FrontWheel.transform.TransformPoint(new Vector3());
                var others = new Vector2(wheelTransform.x, wheelTransform.y);
                BikeBody.AddForceAtPosition(new Vector2(0, forceYAmount), others, ForceMode2D.Impulse);
                this.frontWheelPopped(true);
            }
        }
        if (this.BackWheelInnerGroundTouchTrigger.IsTouching && !this.isBackWheelPopped) {
            if (this.BackWheelInnerGroundTouchTrigger.Other != null && this.BackWheelInnerGroundTouchTrigger.Other.gameObject.layer == LayerMask.NameToLayer("Spikes")) {
                var wheelTransform = BackWheelForceLocation.transform.TransformPoint(new Vector3());
                var others = new Vector2(wheelTransform.x, wheelTransform.y);
                BikeBody.AddForceAtPosition(new Vector2(0, forceYAmount), others, ForceMode2D.Impulse);
                this.backWheelPopped(true);
            }
        }

        // Only frames with both wheels down restart the timer and record the forward direction
        // used as the reference in handleRotationHelp.
        if (this.BackWheelInnerGroundTouchTrigger.IsTouching && this.FrontWheelInnerGroundTouchTrigger.IsTouching) {
            this.lastGroundTouchTime = 0;
            this.lastGroundTouchDirection = this.transform.TransformDirection(new Vector3(1, 0, 0));
        } else {
            this.lastGroundTouchTime += Time.deltaTime;
        }
    }

    protected void handleRotationHelp() {
        // Fires only at speeds above 17 or angular velocity above 100, on the ground within 1 s of
        // a two-wheel contact, and when the bike has turned 10 to 150 degrees from that contact's
        // direction. It then pushes 700 units along the bike's own downward axis at the front
        // wheel's rest point.
        if (this.RotationHelpFactor > 0.01f) {
            if (Velocity > 17f || this.BikeBody.angularVelocity > 100f) {
                if (this.GroundTouchTrigger.IsTouching && this.lastGroundTouchTime < 1f) {
                    Vector3 currentDirection = this.transform.TransformDirection(new Vector3(1, 0, 0));
                    float relativeAngle = Vector3.Angle(this.lastGroundTouchDirection, currentDirection);
                    if (relativeAngle > 10f && relativeAngle < 150f) {
                        Vector2 down = this.transform.TransformDirection(new Vector3(0, -1, 0));


                        Vector2 posXY = this.transform.TransformPoint(this.initialFrontWheelPos);

                        DebugSphereA.transform.position = posXY;
                        DebugSphereB.transform.position = posXY + down;
                        
                        BikeBody.AddForceAtPosition(down * this.RotationHelpFactor * this.RotationHelpForce, new Vector2(posXY.x, posXY.y));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Accepts fuel only while the tank is below 1 and clamps the result; for example, 0.9 + 0.3
    /// becomes 1. Callers in this class ignore the return value.
    /// </summary>
    public bool AddBoosterFuel(float fuel) {
        if (boosterFuel < 1) {
            boosterFuel = Mathf.Clamp(boosterFuel + fuel, 0, 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Drains only while fuel remains and clamps at 0; the return value tells handleBooster whether
    /// this step may apply thrust.
    /// </summary>
    public bool RemoveBoosterFuel(float fuel) {
        if (boosterFuel > 0) {
            boosterFuel = Mathf.Clamp(boosterFuel - fuel, 0, 1);
            return true;
        }
        return false;
    }

    protected void handleBooster() {
        if (isBoosting && boosterFuel > 0) {
            // With a 0.02 s step and 3 s duration, each step removes about 0.0067, so a full tank
            // lasts 150 steps.
            var boosterFuelSubstractAmount = Time.deltaTime / boosterDuration;
            if (RemoveBoosterFuel(boosterFuelSubstractAmount)) {
                Vector2 currentDirectionNormalized = BikeBody.velocity.normalized;
                Vector2 newDirectionNormalized = BikeBody.GetRelativeVector(new Vector2(boosterForce, boosterForce * 0.2f)).normalized;
                float angleBetweenCurrentAndNewDirection = Vector2.Angle(currentDirectionNormalized, newDirectionNormalized);

                // Thrust in bike space is (force, 0.2 * force), about 11 degrees above forward. It
                // is applied while below the boosted cap (35 * 1.1 = 38.5 by default) or when it
                // points more than 60 degrees away from the current motion, so a boost can still
                // redirect a fast bike.
                if (Velocity < maxVelocity * maxVelocityWithBoostMultiplier || angleBetweenCurrentAndNewDirection > 60) {
                    BikeBody.AddRelativeForce(new Vector2(boosterForce, boosterForce * 0.2f));
                }

                if (!BoosterParticleSystem.isPlaying) {
                    BoosterParticleSystem.Play();
                }
                if (ExhaustParticleSystem.isPlaying) {
                    ExhaustParticleSystem.Stop();
                }

                BoostCollider.SetActive(true);
            }
        } else {
            // Simulate(0.1) advances the exhaust before Play so it does not start from empty after
            // a boost.
            if (!ExhaustParticleSystem.isPlaying) {
                ExhaustParticleSystem.Simulate(0.1f);
                ExhaustParticleSystem.Play();
            }
            if (BoosterParticleSystem.isPlaying) {
                BoosterParticleSystem.Stop();
            }

            BoostCollider.SetActive(false);
        }
    }

    protected void handleSpeedupCharge() {
        // Runs only on the ground and upright; off the ground or tipped over, neither branch runs
        // and the timer keeps its value.
        if (this.GroundTouchTrigger.IsTouching) {
            if (this.bikeRotationHalf == 1) {
                if (this.isSpeedingUp && this.isBraking) {
                    speedupChargeTimer = Mathf.Clamp(this.speedupChargeTimer - Time.deltaTime, 0, this.speedupChargeMaxTime);
                    
                    // The visual wheel spin and the dirt become visible only after 0.1 s of
                    // charge.
                    if (this.speedupChargeMaxTime - this.speedupChargeTimer > 0.1) {

                        float chargeSpeedupPower = (this.speedupChargeMaxTime - this.speedupChargeTimer) / this.speedupChargeMaxTime;

                        float fps = 1f / Time.deltaTime;
                        float spin = Mathf.Lerp(this.speedupChargeMaxWheelSpinStart, this.speedupChargeMaxWheelSpin, fps);
                        this.BackWheelSprite.transform.Rotate(new Vector3(0, 0, -spin * chargeSpeedupPower));

                        this.DirtParticleSystemChargeSpeedup.startSpeed = 2 * chargeSpeedupPower;
                        if (!this.DirtParticleSystemChargeSpeedup.isPlaying) {
                            this.DirtParticleSystemChargeSpeedup.Play();
                        }
                    }
                } else {
                    // On release, the first pass re-arms the -1 sentinel to the full time. An
                    // impulse fires only if more than 0.3 s was charged, and the timer then
                    // returns to full.
                    if (this.speedupChargeTimer < 0) {
                        this.speedupChargeTimer = this.speedupChargeMaxTime;
                    }
                    if (this.speedupChargeMaxTime - this.speedupChargeTimer > 0.3) {
                        BikeBody.AddRelativeForce(new Vector2(speedupChargeMaxImpulse * (this.speedupChargeMaxTime - this.speedupChargeTimer) / this.speedupChargeMaxTime, 0), ForceMode2D.Impulse);
                    }
                    this.speedupChargeTimer = this.speedupChargeMaxTime;
                    if (this.DirtParticleSystemChargeSpeedup.isPlaying) {
                        this.DirtParticleSystemChargeSpeedup.Stop();
                        this.DirtParticleSystemChargeSpeedup.startSpeed = 1;
                    }
                }
            }
        }
    }

    protected void handleBraking() {
        this.brakeForceASR.On = this.isBraking;
        this.brakeForceASR.Update();

        // The joint motor speed is zeroed, but MotorSpeed itself is kept, so throttle resumes from
        // its last value.
        if (this.isBraking) {
            nextMotorSpeedIncrement = 0;
            JointMotor2D motor = BackWheelJoint.motor;
            motor.motorSpeed = 0;
            BackWheelJoint.motor = motor;

            // As brakeForceASR.Value rises, braking escalates. Up to 0.15, on the ground with
            // forward speed in bike space above 3, a counter-force of brakeForce is applied;
            // otherwise the back wheel is locked. Up to 0.3 the back wheel is locked, and above
            // that both wheels are locked.
            if (this.brakeForceASR.Value <= 0.15f) {

                if (this.GroundTouchTrigger.IsTouching) {
                    if (BikeBody.gameObject.transform.InverseTransformDirection(BikeBody.velocity.x, BikeBody.velocity.y, 0).x > 3) {
                        if (this.GroundTouchTrigger.IsTouching) {
                            BikeBody.AddRelativeForce(new Vector2(-brakeForce, 0));
                        }
                    } else {
                        BackWheelBody.freezeRotation = true;
                    }
                } else {
                    BackWheelBody.freezeRotation = true;
                }
            } else if (this.brakeForceASR.Value > 0.15f && this.brakeForceASR.Value <= 0.3f) {
                BackWheelBody.freezeRotation = true;
            } else {
                FrontWheelBody.freezeRotation = true;
                BackWheelBody.freezeRotation = true;
            }
        } else {
            // Releasing the brake unlocks both wheels at once, whatever stage was reached.
            FrontWheelBody.freezeRotation = false;
            BackWheelBody.freezeRotation = false;
        }
    }

    protected void frontWheelPopped(bool popped = true) {
        // The originals are captured on the first call, including the unpop calls made by Reset,
        // so later unpops restore the values from before any change.
        if (this.initialFrontWheelAngularDrag < 0) {
            this.initialFrontWheelAngularDrag = this.FrontWheelBody.angularDrag;
        }
        if (this.initialFrontWheelColliderRadius < 0) {
            this.initialFrontWheelColliderRadius = this.FrontWheel.GetComponent<CircleCollider2D>().radius;
        }
        this.isFrontWheelPopped = popped;
        // A popped wheel gets drag 99 and a fixed collider radius (1.8 front, 1.5 back) in place
        // of its spinning behaviour.
        if (popped) {
            this.BikeSprites.PoppedFront();
            this.FrontWheelBody.angularDrag = 99;
            this.FrontWheel.GetComponent<CircleCollider2D>().radius = 1.8f;
        } else {
            this.BikeSprites.Normal();
            this.FrontWheelBody.angularDrag = this.initialFrontWheelAngularDrag;
            this.FrontWheel.GetComponent<CircleCollider2D>().radius = this.initialFrontWheelColliderRadius;
        }
    }

    protected void backWheelPopped(bool popped = true) {
        if (this.initialBackWheelAngularDrag < 0) {
            this.initialBackWheelAngularDrag = this.BackWheelBody.angularDrag;
        }
        if (this.initialBackWheelColliderRadius < 0) {
            this.initialBackWheelColliderRadius = this.BackWheel.GetComponent<CircleCollider2D>().radius;
        }
        this.isBackWheelPopped = popped;
        if (popped) {
            this.BikeSprites.PoppedBack();
            this.BackWheelBody.angularDrag = 99;
            this.BackWheel.GetComponent<CircleCollider2D>().radius = 1.5f;
        } else {
            this.BikeSprites.Normal();
            this.BackWheelBody.angularDrag = this.initialBackWheelAngularDrag;
            this.BackWheel.GetComponent<CircleCollider2D>().radius = this.initialBackWheelColliderRadius;
        }
    }

    protected void handleParticles(float nextSpeedIncrement, int bikeRotationHalf) {
        // Exhaust alpha is 1 while throttling and 0.25 otherwise; this value comes in after
        // handleBraking, which zeroes it while braking.
        if (nextSpeedIncrement > 0) {
            Color startColor = this.ExhaustParticleSystem.startColor;
            startColor.a = 1;
            this.ExhaustParticleSystem.startColor = startColor;
        } else {
            Color startColor = this.ExhaustParticleSystem.startColor;
            startColor.a = 0.25f;
            this.ExhaustParticleSystem.startColor = startColor;
        }

        if (nextSpeedIncrement > 0) {
            if (this.GroundTouchTrigger.IsTouching) {
                // Drive dirt plays only while throttling on the ground upright, and only below
                // speed 30 or while moving toward negative x.
                if (bikeRotationHalf == 1 && (Velocity < 30 || BikeBody.velocity.x < 0)) {
                    startDriveParticles();
                } else {
                    stopDriveParticles();
                }
            } else {
                stopDriveParticles();
            }
        } else {
            stopDriveParticles();
        }

        if (this.GroundTouchTrigger.IsTouching && bikeRotationHalf == 1 && this.Velocity > 4) {
            if (!DirtParticleSystemFastForward.isPlaying) {
                DirtParticleSystemFastForward.Play();
            }
        } else {
            if (DirtParticleSystemFastForward.isPlaying) {
                DirtParticleSystemFastForward.Stop();
            }
        }

        // The queue stays at five entries, so yDiff compares the current vertical speed with that
        // of five steps ago. For example, -8 then -1 gives 7, which passes the > 5 landing check;
        // until five samples exist, the comparison is against zero.
        Vector2 lastVelocitiesCopy = new Vector2(0, 0);
        if (this.velocities.Count >= 5) {
            lastVelocitiesCopy = this.velocities.Dequeue();
        }
        this.velocities.Enqueue(BikeBody.velocity);
        float yDiff = Mathf.Abs(lastVelocitiesCopy.y - BikeBody.velocity.y);

        // An impact burst needs the back wheel trigger to have just changed, both wheels to be
        // touching, a vertical change above 5 and at least 0.8 s since the last burst.
        if (this.BackWheelInnerGroundTouchTrigger.HasChanged && this.BackWheelInnerGroundTouchTrigger.IsTouching && this.FrontWheelInnerGroundTouchTrigger.IsTouching && yDiff > 5 && Time.time - lastImpactParticlesSpawnTime > 0.80f) {
            lastImpactParticlesSpawnTime = Time.time;

            ImpactParticlesFront.transform.position = FrontParticleSpawnPoint.transform.TransformPoint(new Vector3(0, 0, 0));
            ImpactParticlesFront.transform.localRotation = this.transform.localRotation;
            // Both emitters copy the bike's rotation, then yaw 90 and 270 degrees so the two
            // bursts face opposite ways.
            ImpactParticlesFront.transform.Rotate(new Vector3(0, 90, 0));

            ImpactParticlesBack.transform.position = BackParticleSpawnPoint.transform.TransformPoint(new Vector3(0, 0, 0));
            ImpactParticlesBack.transform.localRotation = this.transform.localRotation;
            ImpactParticlesBack.transform.Rotate(new Vector3(0, 270, 0));

            // Stop and Clear remove the previous burst, and Simulate(0.5) starts the new one half
            // a second in.
            ImpactParticlesFront.Stop();
            ImpactParticlesFront.Clear();
            ImpactParticlesFront.Simulate(0.5f);
            ImpactParticlesFront.Play();

            ImpactParticlesBack.Stop();
            ImpactParticlesBack.Clear();
            ImpactParticlesBack.Simulate(0.5f);
            ImpactParticlesBack.Play();
        }

        FrontBike6Particles.gameObject.SetActive(this._bikeNr == 6 && this.Velocity > 0.5f);
        BackBike6Particles.gameObject.SetActive(this._bikeNr == 6 && this.Velocity > 0.5f);
        // Brake particles need some brake input and speed above 1.3. The sign of the bike-space x
        // velocity picks the forward or backward set, and a wheel leaving the ground stops and
        // clears its own emitter.
        if (this.brakeForceASR.Value > 0.01f && this.Velocity > 1.3) {
            if (transform.InverseTransformDirection(new Vector3(this.BikeBody.velocity.x, this.BikeBody.velocity.y, 0)).x > 0) {
                if (this.FrontWheelInnerGroundTouchTrigger.IsTouching && !this.FrontBrakeParticlesForward.isPlaying) {
                    this.FrontBrakeParticlesForward.Play();
                } else if (!this.FrontWheelInnerGroundTouchTrigger.IsTouching) {
                    this.FrontBrakeParticlesForward.Stop();
                    this.FrontBrakeParticlesForward.Clear();
                }
                if (this.BackWheelInnerGroundTouchTrigger.IsTouching && !this.BackBrakeParticlesForward.isPlaying) {
                    this.BackBrakeParticlesForward.Play();
                } else if (!this.BackWheelInnerGroundTouchTrigger.IsTouching) {
                    this.BackBrakeParticlesForward.Stop();
                    this.BackBrakeParticlesForward.Clear();
                }
            } else {
                if (this.FrontWheelInnerGroundTouchTrigger.IsTouching && !this.FrontBrakeParticlesBackward.isPlaying) {
                    this.FrontBrakeParticlesBackward.Play();
                } else if (!this.FrontWheelInnerGroundTouchTrigger.IsTouching) {
                    this.FrontBrakeParticlesBackward.Stop();
                    this.FrontBrakeParticlesBackward.Clear();
                }
                if (this.BackWheelInnerGroundTouchTrigger.IsTouching && !this.BackBrakeParticlesBackward.isPlaying) {
                    this.BackBrakeParticlesBackward.Play();
                } else if (!this.BackWheelInnerGroundTouchTrigger.IsTouching) {
                    this.BackBrakeParticlesBackward.Stop();
                    this.BackBrakeParticlesBackward.Clear();
                }
            }
        } else {
            // Stopping without Clear lets the existing brake particles fade out.
            if (this.FrontBrakeParticlesForward.isPlaying) {
                this.FrontBrakeParticlesForward.Stop();
            }
            if (this.BackBrakeParticlesForward.isPlaying) {
                this.BackBrakeParticlesForward.Stop();
            }
            if (this.FrontBrakeParticlesBackward.isPlaying) {
                this.FrontBrakeParticlesBackward.Stop();
            }
            if (this.BackBrakeParticlesBackward.isPlaying) {
                this.BackBrakeParticlesBackward.Stop();
            }
        }
    }

    protected void startDriveParticles() {
        if (this.bikeRotationHalf == 1) {
            // The sign of world-space x velocity picks the direction of the dirt.
            if (BikeBody.velocity.x >= 0) {
                if (!this.DirtParticleSystemForward.isPlaying) {
                    this.DirtParticleSystemForward.Play();
                }
            } else {
                if (!this.DirtParticleSystemBackward.isPlaying) {
                    this.DirtParticleSystemBackward.Play();
                }
            }
        }
    }

    protected void stopDriveParticles() {
        if (this.DirtParticleSystemForward.isPlaying) {
            this.DirtParticleSystemForward.Stop();
        }
        if (this.DirtParticleSystemBackward.isPlaying) {
            this.DirtParticleSystemBackward.Stop();
        }
    }

    /// <summary>
    /// The throttle increment is taken only on the ground; in the air the previous increment is
    /// kept. isSpeedingUp is set either way and feeds the speedup charge.
    /// </summary>
    public void SpeedUp() {
        if (this.GroundTouchTrigger.IsTouching) {
            this.nextMotorSpeedIncrement = this.MotorSpeedIncrement;
        }
        this.isSpeedingUp = true;
    }

    public void SlowDown() {
        // Decreases at twice the rate of acceleration until the clamp in FixedUpdate stops
        // MotorSpeed at MinMotorSpeed.
        this.nextMotorSpeedIncrement = this.MotorSpeedIncrement * -2;
        this.isSpeedingUp = false;
    }

    public void Brake() {
        this.isBraking = true;
    }

    public void DontBrake() {
        this.isBraking = false;
    }

    public void Boost() {
        this.isBoosting = true;
    }

    public void DontBoost() {
        this.isBoosting = false;
    }

    /// <summary>
    /// Positive torque turns counter-clockwise in Unity 2D; factor scales the torque, for example
    /// for partial input.
    /// </summary>
    public void TiltLeft(float factor = 1) {
        NextTorque = TorqueForce * factor;
        this.Character.TiltLeft();
    }

    public void TiltRight(float factor = 1) {
        NextTorque = -TorqueForce * factor;
        this.Character.TiltRight();
    }

    public void StopTilt() {
        NextTorque = 0;
        this.Character.StopTilt();
    }

    /// <summary>
    /// Stops simulating the body, both wheel bodies and both joints; the Character switches its own
    /// physics.
    /// </summary>
    public void DisablePhysics() {
        BikeBody.simulated = false;
        FrontWheelJoint.enabled = false;
        FrontWheel.GetComponent<Rigidbody2D>().simulated = false;
        BackWheelJoint.enabled = false;
        BackWheel.GetComponent<Rigidbody2D>().simulated = false;
        Character.DisablePhysics();
    }

    public void EnablePhysics() {
        BikeBody.simulated = true;
        FrontWheelJoint.enabled = true;
        FrontWheel.GetComponent<Rigidbody2D>().simulated = true;
        BackWheelJoint.enabled = true;
        BackWheel.GetComponent<Rigidbody2D>().simulated = true;
        Character.EnablePhysics(null);
    }

    /// <summary>
    /// Clears the input flags first. SlowDown leaves a negative increment, which is then zeroed
    /// below, so the motor starts from rest. Unpopping restores the captured drag and radius before
    /// the wheels are moved back to their rest positions.
    /// </summary>
    public void Reset() {
        DontBoost();
        StopTilt();
        DontBrake();
        SlowDown();
        this.BikeSprites.Normal();
        this.frontWheelPopped(false);
        this.backWheelPopped(false);
        BackWheelJoint.useMotor = true;

        this.BackWheel.transform.localPosition = this.initialBackWheelPos;
        this.FrontWheel.transform.localPosition = this.initialFrontWheelPos;
        nextMotorSpeedIncrement = 0;
        MotorSpeed = 0;
        JointMotor2D motor = BackWheelJoint.motor;
        motor.motorSpeed = 0;
        BackWheelJoint.motor = motor;
        NextTorque = 0;

        // All three bodies have their linear and angular velocity cleared, so no momentum carries
        // over.
        BikeBody.velocity = Vector2.zero;
        BikeBody.angularVelocity = 0;
        BackWheelBody.velocity = Vector2.zero;
        BackWheelBody.angularVelocity = 0;
        FrontWheelBody.velocity = Vector2.zero;
        FrontWheelBody.angularVelocity = 0;

        this.Character.Reset(this.gameObject.transform.localPosition, this);

        // The stunt timers are cleared and the charge timer is re-armed with its -1 sentinel; the
        // flip count and the last airborne rotation are cleared on the next ground contact.
        this.stuntWheelieTime = 0;
        this.stuntBikeRotationInAir = 0;
        this.speedupChargeTimer = -1;
    }

    public void DisconnectCharacterFromBike(bool enableCharCollisionsWithWorld = false) {
        this.Character.DisconnectFromBike(enableCharCollisionsWithWorld);
    }

    /// <summary>
    /// The impulse is applied at the centre-of-mass marker, which Awake set as the body's centre of
    /// mass, so it pushes the bike along without adding spin.
    /// </summary>
    public void ExplosionAt(Vector3 pos, Vector3 direction, float force) {
        if (this.HandleTriggers) {
            BikeBody.AddForceAtPosition(new Vector2(direction.x, direction.y) * force, new Vector2(GetCenterForExplosion().x, GetCenterForExplosion().y), ForceMode2D.Impulse);
        }
    }
    public Vector3 GetCenterForExplosion() {
        return CenterOfMass.transform.TransformPoint(0, 0, 0);
    }

    /// <summary>
    /// Boost pickups add the trigger's FloatValue and report "boost" even when the tank is already
    /// full; plain Trigger keys are accepted and ignored.
    /// </summary>
    public void TriggerExecuted(TriggerInLevel triggerInLevel) {
        if (this.HandleTriggers) {
            switch (triggerInLevel.Key) {
                case TriggerInLevel.TriggerKey.Boost:
                    AddBoosterFuel(triggerInLevel.FloatValue);
                    onItemCollected("boost");
                    break;
                case TriggerInLevel.TriggerKey.Checkpoint:
                    onCheckpointReached(triggerInLevel);
                    break;
                case TriggerInLevel.TriggerKey.CameraOffset:
                    onCameraOffsetChanged(triggerInLevel);
                    break;
                case TriggerInLevel.TriggerKey.CameraZoomOffset:
                    onCameraZoomOffsetChanged(triggerInLevel);
                    break;
                case TriggerInLevel.TriggerKey.Trigger:
                    break;
            }
        }
    }

    /// <summary>
    /// Slow-motion areas pass their FloatValue on as the time scale when entered and signal the end
    /// when left.
    /// </summary>
    public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel) {
        if (this.HandleTriggers) {
            switch (triggerAreaInLevel.Key) {
                case TriggerAreaInLevel.TriggerKey.Trigger:
                    break;
                case TriggerAreaInLevel.TriggerKey.SlowMotion:
                    onStartSlowMotion(triggerAreaInLevel.FloatValue);
                    break;
            }
        }
    }

    public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel) {
        if (this.HandleTriggers) {
            switch (triggerAreaInLevel.Key) {
                case TriggerAreaInLevel.TriggerKey.Trigger:
                    break;
                case TriggerAreaInLevel.TriggerKey.SlowMotion:
                    onEndSlowMotion();
                    break;
            }
        }
    }

    /// <summary>
    /// The state is cast with as, so it must be a RewindableBikeRecord; a null cast result fails on
    /// the first field access. isBoosting and the whole-bike ground trigger are not in the record
    /// and keep their current values.
    /// </summary>
    public void RewindSetState(object state) {
        var rewindableBikeRecord = state as RewindableBikeRecord;

        boosterFuel = rewindableBikeRecord.BoosterFuel;
        this.frontWheelPopped(rewindableBikeRecord.IsFrontWheelPopped);
        this.backWheelPopped(rewindableBikeRecord.IsBackWheelPopped);

        BackWheelJoint.useMotor = rewindableBikeRecord.BackWheelJointUseMotor;
        nextMotorSpeedIncrement = rewindableBikeRecord.NextMotorSpeedIncrement;
        // The record holds the joint's motor speed, which is the negated MotorSpeed, so it is
        // negated back here and then written to the joint again.
        MotorSpeed = -rewindableBikeRecord.BackWheelJointMotorSpeed;
        JointMotor2D motor = BackWheelJoint.motor;
        motor.motorSpeed = -MotorSpeed;
        BackWheelJoint.motor = motor;
        NextTorque = rewindableBikeRecord.NextTorque;

        stuntWheelieTime = rewindableBikeRecord.StuntWheelieTime;
        stuntBikeRotationInAir = rewindableBikeRecord.StuntBikeRotationInAir;
        stuntLastBikeRotationInAir = rewindableBikeRecord.StuntLastBikeRotationInAir;
        stuntBikeFlipCount = rewindableBikeRecord.StuntBikeFlipCount;
        lastGroundTouchTime = rewindableBikeRecord.LastGroundTouchTime;
        lastGroundTouchDirection = rewindableBikeRecord.LastGroundTouchDirection;
        speedupChargeTimer = rewindableBikeRecord.SpeedupChargeTimer;

        // Clearing the velocity history and the impact time restarts landing detection, so no
        // stale sample from before the rewind triggers a burst.
        velocities.Clear();
        lastImpactParticlesSpawnTime = 0;

        isSpeedingUp = rewindableBikeRecord.IsSpeedingUp;
        isBraking = rewindableBikeRecord.IsBraking;

        HandleTriggers = rewindableBikeRecord.HandleTriggers;

        // The recorded contacts are written back into the wheel triggers, so wheel-touch, stunt
        // and braking logic resume from them.
        FrontWheelInnerGroundTouchTrigger.IsTouching = rewindableBikeRecord.FrontWheelInnerGroundTouchTriggerIsTouching;
        FrontWheelInnerGroundTouchTrigger.Other = rewindableBikeRecord.FrontWheelInnerGroundTouchTriggerOther;
        BackWheelInnerGroundTouchTrigger.IsTouching = rewindableBikeRecord.BackWheelInnerGroundTouchTriggerIsTouching;
        BackWheelInnerGroundTouchTrigger.Other = rewindableBikeRecord.BackWheelInnerGroundTouchTriggerOther;
    }

    /// <summary>
    /// Arguments are positional and must follow the constructor's order exactly; speedupChargeTimer
    /// comes before stuntLastBikeRotationInAir there.
    /// </summary>
    public object RewindGetState() {
        return new RewindableBikeRecord(
            boosterFuel,
            isFrontWheelPopped,
            isBackWheelPopped,
            BackWheelJoint.useMotor,
            nextMotorSpeedIncrement,
            BackWheelJoint.motor.motorSpeed,
            NextTorque,
            stuntWheelieTime,
            stuntBikeRotationInAir,
            speedupChargeTimer,
            stuntLastBikeRotationInAir,
            stuntBikeFlipCount,
            lastGroundTouchTime,
            lastGroundTouchDirection,
            isSpeedingUp,
            isBraking,
            HandleTriggers,
            FrontWheelInnerGroundTouchTrigger.IsTouching,
            FrontWheelInnerGroundTouchTrigger.Other,
            BackWheelInnerGroundTouchTrigger.IsTouching,
            BackWheelInnerGroundTouchTrigger.Other
        );
    }
    /// <summary>
    /// Plain data snapshot for rewinding. The collider fields hold references to the touched
    /// colliders, not copies of them.
    /// </summary>
    public class RewindableBikeRecord {
        public float BoosterFuel;
        public bool IsFrontWheelPopped;
        public bool IsBackWheelPopped;

        public bool BackWheelJointUseMotor;
        public float NextMotorSpeedIncrement;
        public float BackWheelJointMotorSpeed;
        public float NextTorque;

        public float StuntWheelieTime;
        public float StuntBikeRotationInAir;
        public float? StuntLastBikeRotationInAir;
        public int StuntBikeFlipCount;
        public float LastGroundTouchTime;
        public Vector3 LastGroundTouchDirection;
        public float SpeedupChargeTimer;

        public bool IsSpeedingUp;
        public bool IsBraking;
        public bool HandleTriggers;

        public bool FrontWheelInnerGroundTouchTriggerIsTouching;
        public Collider2D FrontWheelInnerGroundTouchTriggerOther;
        public bool BackWheelInnerGroundTouchTriggerIsTouching;
        public Collider2D BackWheelInnerGroundTouchTriggerOther;
        public RewindableBikeRecord(float boosterFuel, bool isFrontWheelPopped, bool isBackWheelPopped, bool backWheelJointUseMotor, float nextMotorSpeedIncrement, float backWheelJointMotorSpeed, float nextTorque, float stuntWheelieTime, float stuntBikeRotationInAir, float speedupChargeTimer, float? stuntLastBikeRotationInAir, int stuntBikeFlipCount, float lastGroundTouchTime, Vector3 lastGroundTouchDirection, bool isSpeedingUp, bool isBraking, bool handleTriggers, bool frontWheelInnerGroundTouchTriggerIsTouching, Collider2D frontWheelInnerGroundTouchTriggerOther, bool backWheelInnerGroundTouchTriggerIsTouching, Collider2D backWheelInnerGroundTouchTriggerOther) {
            this.BoosterFuel = boosterFuel;
            this.IsFrontWheelPopped = isFrontWheelPopped;
            this.IsBackWheelPopped = isBackWheelPopped;
            this.BackWheelJointUseMotor = backWheelJointUseMotor;
            this.NextMotorSpeedIncrement = nextMotorSpeedIncrement;
            this.BackWheelJointMotorSpeed = backWheelJointMotorSpeed;
            this.NextTorque = nextTorque;
            this.StuntWheelieTime = stuntWheelieTime;
            this.StuntBikeRotationInAir = stuntBikeRotationInAir;
            this.SpeedupChargeTimer = speedupChargeTimer;
            this.StuntLastBikeRotationInAir = stuntLastBikeRotationInAir;
            this.StuntBikeFlipCount = stuntBikeFlipCount;
            this.LastGroundTouchTime = lastGroundTouchTime;
            this.LastGroundTouchDirection = lastGroundTouchDirection;
            this.IsSpeedingUp = isSpeedingUp;
            this.IsBraking = isBraking;
            this.HandleTriggers = handleTriggers;
            this.FrontWheelInnerGroundTouchTriggerIsTouching = frontWheelInnerGroundTouchTriggerIsTouching;
            this.FrontWheelInnerGroundTouchTriggerOther = frontWheelInnerGroundTouchTriggerOther;
            this.BackWheelInnerGroundTouchTriggerIsTouching = backWheelInnerGroundTouchTriggerIsTouching;
            this.BackWheelInnerGroundTouchTriggerOther = backWheelInnerGroundTouchTriggerOther;
        }

        /// <summary>
        /// Builds a multi-line text listing of every field except NextTorque, for logging.
        /// </summary>
        public override string ToString() {
            return " * RewindableBikeRecord\n" +
                "    - BoosterFuel: " + BoosterFuel + "\n" +
                "    - IsFrontWheelPopped: " + (IsFrontWheelPopped ? "true" : "false") + "\n" +
                "    - IsBackWheelPopped: " + (IsBackWheelPopped ? "true" : "false") + "\n" +
                "    - BackWheelJointUseMotor: " + (BackWheelJointUseMotor ? "true" : "false") + "\n" +
                "    - NextMotorSpeedIncrement: " + NextMotorSpeedIncrement + "\n" +
                "    - BackWheelJointMotorSpeed: " + BackWheelJointMotorSpeed + "\n" +
                "    - StuntWheelieTime: " + StuntWheelieTime + "\n" +
                "    - StuntBikeRotationInAir: " + StuntBikeRotationInAir + "\n" +
                "    - SpeedupChargeTimer: " + SpeedupChargeTimer + "\n" +
                "    - StuntLastBikeRotationInAir: " + StuntLastBikeRotationInAir + "\n" +
                "    - StuntBikeFlipCount: " + StuntBikeFlipCount + "\n" +
                "    - LastGroundTouchTime: " + LastGroundTouchTime + "\n" +
                "    - LastGroundTouchDirection: " + LastGroundTouchDirection + "\n" +
                "    - IsSpeedingUp: " + (IsSpeedingUp ? "true" : "false") + "\n" +
                "    - IsBraking: " + IsBraking + "\n" +
                "    - HandleTriggers: " + (HandleTriggers ? "true" : "false") + "\n" +
                "    - FrontWheelInnerGroundTouchTriggerIsTouching: " + FrontWheelInnerGroundTouchTriggerIsTouching + "\n" +
                "    - FrontWheelInnerGroundTouchTriggerOther: " + FrontWheelInnerGroundTouchTriggerOther + "\n" +
                "    - BackWheelInnerGroundTouchTriggerIsTouching: " + BackWheelInnerGroundTouchTriggerIsTouching + "\n" +
                "    - BackWheelInnerGroundTouchTriggerOther: " + BackWheelInnerGroundTouchTriggerOther + "\n";
        }
    }
}
