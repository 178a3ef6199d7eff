/*
 * Drives a jointed ragdoll rider, made of six limb bodies, that sits on a bike body. Awake records
 * the starting limb poses and masses, then leaves the ragdoll unsimulated and unattached.
 * EnablePhysics turns the limb joints and bodies on and attaches five connection joints to a bike.
 * Reset puts the rider back in its recorded pose and reattaches it, while DisconnectFromBike can
 * drop the rider off with heavier masses and colliders switched on. The tilt methods lean the
 * torso by moving the chest spring's anchor on the bike. FixedUpdate raises a one-shot game-over
 * event, and the connection, tilt and game-over flags can be captured and restored for rewind.
 */
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour, ICameraman2DObject, IRewindable 
{
    public GameObject Head;
    public GameObject Torso;
    public GameObject UpperArm;
    public GameObject LowerArm;
    public GameObject UpperLeg;
    public GameObject LowerLeg;

    public HingeJoint2D HeadJoint;
    public HingeJoint2D UpperArmJoint;
    public HingeJoint2D LowerArmJoint;
    public HingeJoint2D UpperLegJoint;
    public HingeJoint2D LowerLegJoint;

    public Rigidbody2D HeadBody;
    public Rigidbody2D TorsoBody;
    public Rigidbody2D UpperArmBody;
    public Rigidbody2D LowerArmBody;
    public Rigidbody2D UpperLegBody;
    public Rigidbody2D LowerLegBody;

    /// <summary>
    /// These joints link the lower arm, lower leg and torso to the bike body. Awake reassigns the
    /// hinge and distance ones by component order, so inspector values for them are replaced.
    /// </summary>
    public HingeJoint2D ArmConnectionJoint;
    public HingeJoint2D LegConnectionJoint;
    public DistanceJoint2D TorsoConnectionJointHip;
    public DistanceJoint2D TorsoConnectionJointChest;
    public SpringJoint2D SpringConnectionJointChest;

    public Sprite[] HeadSprites;

    /// <summary>
    /// Starting local poses of each limb, captured once in Awake and written back by Reset.
    /// </summary>
    protected TransformMemory HeadMemory;
    protected TransformMemory TorsoMemory;
    protected TransformMemory UpperArmMemory;
    protected TransformMemory LowerArmMemory;
    protected TransformMemory UpperLegMemory;
    protected TransformMemory LowerLegMemory;

    /// <summary>
    /// Original body values saved in Awake so disableCollision can restore them after
    /// enableCollision overwrites them; -1 means they have not been saved yet.
    /// </summary>
    protected float HeadBodyMass = -1;
    protected float TorsoBodyMass = -1;
    protected float UpperArmBodyMass = -1;
    protected float LowerArmBodyMass = -1;
    protected float UpperLegBodyMass = -1;
    protected float LowerLegBodyMass = -1;
    protected float TorsoLinearDrag = -1;
    protected float TorsoAngularDrag = -1;

    public GameOverTrigger GameOverTrigger;
    public OnGameOverDetected OnGameOverDetected;

    /// <summary>
    /// Set by FixedUpdate the first time the trigger touches, so the event fires once until Reset
    /// or a rewind clears it.
    /// </summary>
    [HideInInspector]
    public bool GameOverTriggered = false;

    [HideInInspector]
    public float Velocity
    {
        get
        {
            return TorsoBody.velocity.magnitude;
        }
    }

    [HideInInspector]
    public Vector2 VelocityVector
    {
        get
        {
            return TorsoBody.velocity;
        }
    }

    [HideInInspector]
    public float DistanceToGround
    {
        get
        {
            // Casts a ray straight down from the torso's origin, at most 200 units, hitting only
            // the Ground and GroundColliding layers (one OR'd bit per layer). A miss leaves the
            // hit distance at 0, and an inactive object also returns 0.
            float dis = 0;
            if (gameObject.activeInHierarchy)
                dis = Physics2D.Raycast((Vector2)Torso.transform.TransformPoint(0, 0, 0), -Vector2.up, 200f, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("GroundColliding")).distance;
            return dis;
        }
    }

    /// <summary>
    /// Tracks whether the connection joints are on; RewindGetState records it.
    /// </summary>
    protected bool isConnectedToBike = false;

    public enum Tilt { None, Left, Right }
    protected Tilt currentTilt = Tilt.None;

    public void Awake()
    {
        Memorize();

        // Index 1 takes the second HingeJoint2D on the lower arm object, so that object needs at
        // least two hinge joints in this order. The same holds for the leg, and the torso needs
        // two distance joints, hip first and then chest.
        ArmConnectionJoint = LowerArmBody.gameObject.GetComponents<HingeJoint2D>()[1];
        LegConnectionJoint = LowerLegBody.gameObject.GetComponents<HingeJoint2D>()[1];
        TorsoConnectionJointHip = TorsoBody.gameObject.GetComponents<DistanceJoint2D>()[0];
        TorsoConnectionJointChest = TorsoBody.gameObject.GetComponents<DistanceJoint2D>()[1];

        // Saved before anything alters them, because ConnectToBike, through disableCollision,
        // writes these values back.
        HeadBodyMass = HeadBody.mass;
        TorsoBodyMass = TorsoBody.mass;
        UpperArmBodyMass = UpperArmBody.mass;
        LowerArmBodyMass = LowerArmBody.mass;
        UpperLegBodyMass = UpperLegBody.mass;
        LowerLegBodyMass = LowerLegBody.mass;
        TorsoLinearDrag = TorsoBody.drag;
        TorsoAngularDrag = TorsoBody.angularDrag;

        // The rider starts inert and unattached until EnablePhysics is called.
        DisablePhysics();
        DisconnectFromBike(false);
    }

    public void FixedUpdate()
    {
        // Fires only on the first fixed step that the trigger reports touching; later steps are
        // ignored while GameOverTriggered stays true.
        if (GameOverTrigger.IsTouching && !GameOverTriggered)
        {
            GameOverTriggered = true;
            if (OnGameOverDetected != null)
                OnGameOverDetected(GameOverTrigger.Other);
        }
    }

    public GameObject GetTorso()
    {
        return Torso;
    }

    public void SetCharNr(int charNr)
    {
        // charNr is 1-based: charNr 1 picks HeadSprites[0], and 3 picks HeadSprites[2].
        Head.GetComponent<SpriteRenderer>().sprite = HeadSprites[charNr - 1];
    }

    #region Memory Methods
    protected void Memorize()
    {
        HeadMemory = new TransformMemory(HeadBody.gameObject);
        TorsoMemory = new TransformMemory(TorsoBody.gameObject);
        UpperArmMemory = new TransformMemory(UpperArmBody.gameObject);
        LowerArmMemory = new TransformMemory(LowerArmBody.gameObject);
        UpperLegMemory = new TransformMemory(UpperLegBody.gameObject);
        LowerLegMemory = new TransformMemory(LowerLegBody.gameObject);
    }

    protected void RecallMemory()
    {
        HeadMemory.ApplyTo(HeadBody.gameObject);
        TorsoMemory.ApplyTo(TorsoBody.gameObject);
        UpperArmMemory.ApplyTo(UpperArmBody.gameObject);
        LowerArmMemory.ApplyTo(LowerArmBody.gameObject);
        UpperLegMemory.ApplyTo(UpperLegBody.gameObject);
        LowerLegMemory.ApplyTo(LowerLegBody.gameObject);
    }
  #endregion

    #region Enable-/Disable-/Reset-Methods
    /// <summary>
    /// Joints and bodies are switched on before ConnectToBike, so the rider starts simulating
    /// already attached. A null bike keeps whatever body the connection joints already point at.
    /// </summary>
    public void EnablePhysics(Bike bike = null)
    {

        HeadJoint.enabled = true;
        UpperArmJoint.enabled = true;
        LowerArmJoint.enabled = true;
        UpperLegJoint.enabled = true;
        LowerLegJoint.enabled = true;

        HeadBody.simulated = true;
        TorsoBody.simulated = true;
        UpperArmBody.simulated = true;
        LowerArmBody.simulated = true;
        UpperLegBody.simulated = true;
        LowerLegBody.simulated = true;

        ConnectToBike(bike);
    }

    /// <summary>
    /// Moves the rider root and snaps each limb back to its recorded local pose. It then clears the
    /// game-over state and reattaches to the bike. Simulated flags and body velocities are left as
    /// they are.
    /// </summary>
    public void Reset(Vector3 position, Bike bike = null)
    {
        transform.localPosition = position;

        RecallMemory();
        GameOverTriggered = false;
	    GameOverTrigger.Reset ();
        ConnectToBike(bike);
    }

    /// <summary>
    /// Reverses EnablePhysics. Detaching here never enables collisions, so masses and colliders
    /// stay as they are.
    /// </summary>
    public void DisablePhysics()
    {
        HeadBody.simulated = false;
        TorsoBody.simulated = false;
        UpperArmBody.simulated = false;
        LowerArmBody.simulated = false;
        UpperLegBody.simulated = false;
        LowerLegBody.simulated = false;

        HeadJoint.enabled = false;
        UpperArmJoint.enabled = false;
        LowerArmJoint.enabled = false;
        UpperLegJoint.enabled = false;
        LowerLegJoint.enabled = false;

        DisconnectFromBike(false);
    }

    /// <summary>
    /// Turning off all five connection joints frees the rider from the bike. With enableCollisions
    /// true, the limbs also get fixed masses and colliders so the loose ragdoll hits the world.
    /// </summary>
    public void DisconnectFromBike(bool enableCollisions = false)
    {
        ArmConnectionJoint.enabled = false;
        LegConnectionJoint.enabled = false;
        TorsoConnectionJointHip.enabled = false;
        TorsoConnectionJointChest.enabled = false;
        SpringConnectionJointChest.enabled = false;
        if (enableCollisions)
            enableCollision();
        isConnectedToBike = false;
    }
    protected void enableCollision()
    {
        // Fixed values: head 4, torso 50, each other limb 5. Torso drag is then lowered to 0.1
        // linear and 0.3 angular. Colliders are switched on for the head, torso, lower arm and
        // both leg parts.
        HeadBody.mass = 4;
        TorsoBody.mass = 50;
        UpperArmBody.mass = 5;
        LowerArmBody.mass = 5;
        UpperLegBody.mass = 5;
        LowerLegBody.mass = 5;

        Head.GetComponent<CircleCollider2D>().enabled = true;
        TorsoBody.GetComponent<BoxCollider2D>().enabled = true;
        LowerArm.GetComponent<BoxCollider2D>().enabled = true;
        UpperLeg.GetComponent<BoxCollider2D>().enabled = true;
        LowerLeg.GetComponent<BoxCollider2D>().enabled = true;

        TorsoBody.drag = 0.1f;
        TorsoBody.angularDrag = 0.3f;
    }
    /// <summary>
    /// Restores the masses and drag saved in Awake and switches the same colliders off again.
    /// </summary>
    protected void disableCollision()
    {
        HeadBody.mass = HeadBodyMass;
        TorsoBody.mass = TorsoBodyMass;
        UpperArmBody.mass = UpperArmBodyMass;
        LowerArmBody.mass = LowerArmBodyMass;
        UpperLegBody.mass = UpperLegBodyMass;
        LowerLegBody.mass = LowerLegBodyMass;
        TorsoBody.drag = TorsoLinearDrag;
        TorsoBody.angularDrag = TorsoAngularDrag;

        Head.GetComponent<CircleCollider2D>().enabled = false;
        TorsoBody.GetComponent<BoxCollider2D>().enabled = false;
        LowerArm.GetComponent<BoxCollider2D>().enabled = false;
        UpperLeg.GetComponent<BoxCollider2D>().enabled = false;
        LowerLeg.GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// With a null bike only the enabled flags change, so a later reattach, such as after a rewind,
    /// reuses the body set by an earlier call. disableCollision runs so an attached rider has its
    /// original masses and no limb colliders.
    /// </summary>
    public void ConnectToBike(Bike bike = null)
    {
        if (bike != null)
        {
            ArmConnectionJoint.connectedBody = bike.BikeBody;
            LegConnectionJoint.connectedBody = bike.BikeBody;
            TorsoConnectionJointHip.connectedBody = bike.BikeBody;
            TorsoConnectionJointChest.connectedBody = bike.BikeBody;
            SpringConnectionJointChest.connectedBody = bike.BikeBody;
        }

        ArmConnectionJoint.enabled = true;
        LegConnectionJoint.enabled = true;
        TorsoConnectionJointHip.enabled = true;
        TorsoConnectionJointChest.enabled = true;
        SpringConnectionJointChest.enabled = true;

        disableCollision();
        isConnectedToBike = true;
    }
    #endregion

    #region Tilt-Methods
    /// <summary>
    /// The spring pulls the chest toward connectedAnchor, a point in the bike body's local space.
    /// Moving it to (-3, 9) leans the rider left, TiltRight uses (3.5, 9), and StopTilt returns it
    /// to the neutral (0.66, 8.5).
    /// </summary>
    public void TiltLeft()
    {
        Vector2 con = SpringConnectionJointChest.connectedAnchor;
     
		    con.x = -3f;
		    con.y = 9f;
	    SpringConnectionJointChest.connectedAnchor = con;
        currentTilt = Tilt.Left;
    }

    public void TiltRight()
    {
        Vector2 con = SpringConnectionJointChest.connectedAnchor;
     
		    con.x = 3.5f;
		    con.y = 9f;
	    SpringConnectionJointChest.connectedAnchor = con;
        currentTilt = Tilt.Right;
    }

    public void StopTilt()
    {
        Vector2 con = SpringConnectionJointChest.connectedAnchor;

            con.x = 0.66f;
            con.y = 8.5f;

        SpringConnectionJointChest.connectedAnchor = con;
        currentTilt = Tilt.None;
    }
    #endregion

    #region Rewind-Methods

    /// <summary>
    /// Reapplies the recorded flags through the normal methods, so joints, masses and spring anchor
    /// all match. Detaching here never enables collisions. The restored touching flag, together
    /// with GameOverTriggered, decides whether FixedUpdate raises the event on the next step.
    /// </summary>
    public void RewindSetState(object state)
    {
        RewindableCharacterRecord record = state as RewindableCharacterRecord;

        if (record.ConnectedToBike)
            ConnectToBike();
        else
            DisconnectFromBike();

        switch (record.Tilt)
        {
            case Tilt.None:
                StopTilt();
                break;
            case Tilt.Left:
                TiltLeft();
                break;
            case Tilt.Right:
                TiltRight();
                break;
        }

        GameOverTriggered = record.GameOverTriggered;
        GameOverTrigger.IsTouching = record.GameOverTriggerIsTouching;
    }

    /// <summary>
    /// Captures only the connection, tilt and game-over flags; limb poses are not part of this
    /// record.
    /// </summary>
    public object RewindGetState()
    {
        return new RewindableCharacterRecord(isConnectedToBike, currentTilt, GameOverTriggered, GameOverTrigger.IsTouching);
    }

    public class RewindableCharacterRecord
    {
        public bool ConnectedToBike;
        public Tilt Tilt;
        public bool GameOverTriggered;
        public bool GameOverTriggerIsTouching;

        public RewindableCharacterRecord(bool connectedToBike, Tilt tilt, bool gameOverTriggered, bool gameOverTriggerIsTouching)
        {
            ConnectedToBike = connectedToBike;
            Tilt = tilt;
            GameOverTriggered = gameOverTriggered;
            GameOverTriggerIsTouching = gameOverTriggerIsTouching;
        }
    }
    #endregion

    #region Cameraman-Methods

    /// <summary>
    /// These explicit interface members return the MonoBehaviour's own transform and gameObject.
    /// </summary>
    Transform ICameraman2DObject.transform
    {
        get
        {
            return transform;
        }
    }

    GameObject ICameraman2DObject.gameObject
    {
        get
        {
            return gameObject;
        }
    }
    #endregion
}

/// <summary>
/// Holds one local position, rotation and scale. ApplyTo writes them back to the same object or to
/// any other one.
/// </summary>
public class TransformMemory
{
    protected Vector3 localPosition;
    protected Quaternion localRotation;
    protected Vector3 localScale;

    public TransformMemory(GameObject gameObject)
    {
        this.localPosition = gameObject.transform.localPosition;
        this.localRotation = gameObject.transform.localRotation;
        this.localScale = gameObject.transform.localScale;
    }

    public void ApplyTo(GameObject gameObject)
    {
        gameObject.transform.localPosition = localPosition;
        gameObject.transform.localRotation = localRotation;
        gameObject.transform.localScale = localScale;
    }
}
