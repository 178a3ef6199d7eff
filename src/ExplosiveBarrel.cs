/*
 * Runs a barrel that explodes once and pushes nearby receivers away, with a force that falls off
 * with distance. Three child triggers report to it through OnCustomTriggerEnter2D. The
 * registration trigger collects receivers and starts the countdown, the explosion trigger marks
 * close range, and the remote trigger marks a remote hit. FixedUpdate checks those flags against
 * TriggerType on each physics step and calls Explode, which pushes the registered receivers,
 * disables the triggers and swaps the sprite. RewindGetState and RewindSetState save and restore
 * the flags, timer, sprite state and receiver list, so a rewind can undo a detonation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ExplosiveBarrel : MonoBehaviour, ITrigger2DReceiver, IRewindable
{
    /// <summary>
    /// Chooses which flags FixedUpdate needs before it calls Explode. The timer counts down only
    /// after the registration trigger has been entered.
    /// </summary>
    public enum TriggeredBy
    {
        Distance,
        Timer,
        DistanceOrTimer,
        DistanceAndTimer,
        Remote
    }

    /// <summary>
    /// Because this field is not serialized, every instance starts at true whatever the scene
    /// holds. When it is false, the pressurized sprite is not shown during the countdown.
    /// </summary>
    [NonSerialized]
    public bool ShowBarrelAnticiaptionGfx = true;
    public Trigger2D RemoteTrigger = null;
    public Trigger2D RegistrationTrigger = null;
    public Trigger2D ExplosionTrigger = null;
    public Sprite NormalSprite = null;
    public Sprite PressurizedSprite = null;
    public Sprite ExplodedSprite = null;

    public ParticleSystem ExplosionParticles = null;
    /// <summary>
    /// The full force reaches receivers at or inside the explosion trigger's radius, and Explode
    /// scales it down to zero at the registration radius.
    /// </summary>
    public float ExplosionForce = 500.0f;
    public bool ShowBarrelAfterExplosion = false;

    /// <summary>
    /// Layer bit mask that decides which colliders may set the trigger flags.
    /// OnCustomTriggerEnter2D ignores colliders on any other layer.
    /// </summary>
    public LayerMask triggerLayers;
    public ExplosiveBarrel.TriggeredBy TriggerType;
    /// <summary>
    /// Seconds left in the countdown. FixedUpdate lowers it while timerDistanceTriggered is set, it
    /// can go below zero, and rewind saves its current value.
    /// </summary>
    public float ExplosionTimer = 0.5f;
    /// <summary>
    /// Objects already inside the registration area at load. Awake copies the ones carrying
    /// IExplosionReceiver scripts into registeredExplosionReceivers.
    /// </summary>
    public GameObject[] receiversInLevel;
    /// <summary>
    /// Game objects that Explode will push. Awake and registration enters add to it, registration
    /// exits remove from it, and Explode sets it to null.
    /// </summary>
    protected List<GameObject> registeredExplosionReceivers;
    protected bool exploded = false;
    protected bool remoteTriggered = false;
    protected bool timerDistanceTriggered = false;
    protected bool explosionDistanceTriggered = false;


    /// <summary>
    /// Snapshot of one barrel's state for rewinding. The constructor copies the receiver list, or
    /// leaves it null when the barrel has none, as after an explosion.
    /// </summary>
    public class RewindableExplosiveBarrelRecord
    {
        public bool Exploded;
        public bool RemoteTriggered;
        public bool TimerDistanceTriggered;
        public bool ExplosionDistanceTriggered;
        public float ExplosionTimer;
        public Sprite BarrelSprite;
        public bool IsBarrelSpriteEnabled;
        public List<GameObject> RegisteredExplosionReceivers;

        public RewindableExplosiveBarrelRecord(
            bool exploded, bool remoteTriggered, bool timerDistanceTriggered,
            bool explosionDistanceTriggered, float explosionTimer, Sprite barrelSprite,
            bool isBarrelSpriteEnabled, List<GameObject> registeredExplosionReceivers)
        {
            this.Exploded = exploded;
            this.RemoteTriggered = remoteTriggered;
            this.TimerDistanceTriggered = timerDistanceTriggered;
            this.ExplosionDistanceTriggered = explosionDistanceTriggered;
            this.ExplosionTimer = explosionTimer;
            this.BarrelSprite = barrelSprite;
            this.IsBarrelSpriteEnabled = isBarrelSpriteEnabled;

            if (registeredExplosionReceivers != null)
            {
                this.RegisteredExplosionReceivers =
                    new List<GameObject>(registeredExplosionReceivers);
            }
        }

        public override string ToString()
        {
            string result = " * RewindableExplosiveBarrelRecord\n"
                + "    - Exploded: " + Exploded + "\n"
                + "    - RemoteTriggered: " + RemoteTriggered + "\n"
                + "    - TimerDistanceTriggered: " + TimerDistanceTriggered + "\n"
                + "    - ExplosionDistanceTriggered: " + ExplosionDistanceTriggered + "\n"
                + "    - ExplosionTimer: " + ExplosionTimer + "\n"
                + "    - BarrelSprite: " + BarrelSprite + "\n"
                + "    - IsBarrelSpriteShown: " + IsBarrelSpriteEnabled + "\n"
                + "    - RegisteredExplosionReceivers: " + RegisteredExplosionReceivers + "\n";

            return result;
        }
    }
    /// <summary>
    /// Seeds the receiver list with level objects that carry IExplosionReceiver scripts. An object
    /// gets one entry however many matching scripts it carries, and null array entries are skipped.
    /// </summary>
    public void Awake()
	{
        this.registeredExplosionReceivers = new List<GameObject>();

        // Get all receivers which currently are inside the level:
        foreach (GameObject receiver in receiversInLevel)
        {
            if (receiver != null)
            {
                List<IExplosionReceiver> scriptsWithInterface;
                Utils.GetScriptsWithInterface(out scriptsWithInterface, receiver);
                foreach (IExplosionReceiver script in scriptsWithInterface)
                {
                    if (false == registeredExplosionReceivers.Contains(((MonoBehaviour)script).gameObject))
                    {
                        registeredExplosionReceivers.Add(((MonoBehaviour)script).gameObject);
                    }
                }
            }
        }

        // Puts the normal sprite on the renderer so the barrel starts unpressurized.
        gameObject.GetComponent<SpriteRenderer>().sprite = this.NormalSprite;
    }
    

    /// <summary>
    /// On each physics step, advances the countdown and checks the flags against TriggerType. Each
    /// branch calls Explode, and Explode's own guard makes any later call do nothing.
    /// </summary>
    public void FixedUpdate()
    {

        if (exploded == false)
        {
            if (timerDistanceTriggered == true)
            {
                // Inside FixedUpdate, Unity returns the fixed step as Time.deltaTime. With the
                // default 0.5 s timer and a 0.02 s step, the countdown reaches zero after 25
                // steps.
                this.ExplosionTimer -= Time.deltaTime;

                if (ShowBarrelAnticiaptionGfx)
                {
                    gameObject.GetComponent<SpriteRenderer>().sprite = this.PressurizedSprite;
                }
            }
            
            if (TriggerType == TriggeredBy.Distance
                && explosionDistanceTriggered == true)
            {
                Explode();
            }
            
            if (TriggerType == TriggeredBy.Timer
                && ExplosionTimer <= 0.0f)
            {
                Explode();
            }

            // Example: a receiver enters the registration area and starts the countdown. The
            // barrel then explodes when something reaches the explosion trigger or 0.5 s later,
            // whichever comes first.
            if (TriggerType == TriggeredBy.DistanceOrTimer)
            {
                if (explosionDistanceTriggered == true || ExplosionTimer <= 0.0f)
                {
                    Explode();
                }
            }

            // Both conditions are needed: the countdown must have run out, and the explosion
            // trigger must have been entered at some point, since an exit never clears that flag.
            if (TriggerType == TriggeredBy.DistanceAndTimer
                && explosionDistanceTriggered == true && ExplosionTimer <= 0.0f)
            {
                Explode();
            }
            
            
            if (TriggerType == TriggeredBy.Remote
                && remoteTriggered == true)
            {
                Explode();
            }
        }
    }


    /// <summary>
    /// Detonates at most once, because the exploded flag is set before anything else and repeated
    /// calls skip the whole body.
    /// </summary>
    public void Explode()
    {
        if (exploded == false)
        {
            exploded = true;
            // Disabling the triggers stops further enter and exit callbacks for this barrel.
            RemoteTrigger.gameObject.SetActive(false);
            RegistrationTrigger.gameObject.SetActive(false);
            ExplosionTrigger.gameObject.SetActive(false);

			// Each radius is the collider radius times the larger axis scale of the barrel and of
			// the trigger object. For example, collider radius 0.5, barrel scale (2, 1) and
			// trigger scale (3, 3) give 0.5 * 2 * 3 = 3.
			float explosionScale = Mathf.Max(transform.localScale.x, transform.localScale.y);
			float registrationScale = Mathf.Max(RegistrationTrigger.transform.localScale.x, RegistrationTrigger.transform.localScale.y);
            float triggerScale = Mathf.Max(ExplosionTrigger.transform.localScale.x, ExplosionTrigger.transform.localScale.y);
			float registrationRadius = RegistrationTrigger.GetComponent<CircleCollider2D>().radius * explosionScale * registrationScale;
            float triggerRadius = ExplosionTrigger.GetComponent<CircleCollider2D>().radius * explosionScale * triggerScale;

            foreach (GameObject receiver in registeredExplosionReceivers)
            {
                List<IExplosionReceiver> scriptsWithInterface;
                Utils.GetScriptsWithInterface(out scriptsWithInterface, receiver);
                foreach (IExplosionReceiver script in scriptsWithInterface)
                {
                    // The direction runs from the barrel's world origin to the point each receiver
                    // script reports, so pushes go outward. An object with several receiver
                    // scripts gets one push per script.
                    Vector3 direction = (script.GetCenterForExplosion() - gameObject.transform.TransformPoint(0.0f, 0.0f, 0.0f));
                    // Linear falloff between the two radii. With triggerRadius 1 and
                    // registrationRadius 3, a receiver 2 units away gets 1 - (2 - 1) / (3 - 1) =
                    // 0.5, so 250 of 500 force. At 1 unit or closer it gets full force, and at 3
                    // or more it gets none.
                    float distScale = Mathf.Clamp(1 - (direction.magnitude - triggerRadius) / (registrationRadius - triggerRadius), 0, 1);
                    script.ExplosionAt(gameObject.transform.TransformPoint(0.0f, 0.0f, 0.0f), direction.normalized, this.ExplosionForce * distScale);
                }
            }
            registeredExplosionReceivers.Clear();
            // With the list null, later enter and exit callbacks must not touch it. Both check
            // exploded first, and that flag is already true here.
            registeredExplosionReceivers = null;
            gameObject.GetComponent<SpriteRenderer>().sprite = this.ExplodedSprite;
            gameObject.GetComponent<SpriteRenderer>().enabled = ShowBarrelAfterExplosion;
            // Simulate advances the particle system by 0.1 seconds before Play, so the burst
            // starts already under way.
            ExplosionParticles.Simulate(0.1f);
			ExplosionParticles.Play();
        }
    }


    /// <summary>
    /// Called by the child Trigger2D components. A collider counts only if its layer bit is set in
    /// triggerLayers; layer 8, for example, needs bit value 256. Each callback sets only the flag
    /// of the trigger that reported it.
    /// </summary>
    public void OnCustomTriggerEnter2D(Trigger2D trigger, Collider2D other)
    {
        if (exploded == false && other.gameObject != null
            && ((triggerLayers.value & (1 << other.gameObject.layer)) != 0))
        {
            if (trigger == RegistrationTrigger)
            {
                // The entering object is stored without checking for receiver scripts, because
                // Explode looks those up when it fires. The duplicate check keeps an object from
                // being listed twice.
                if (false == registeredExplosionReceivers.Contains(other.gameObject))
                {
                    registeredExplosionReceivers.Add(other.gameObject);
                }
                timerDistanceTriggered = true;
            }
            
            if (trigger == ExplosionTrigger)
            {
                explosionDistanceTriggered = true;
            }
            
            if (trigger == RemoteTrigger)
            {
                remoteTriggered = true;
            }
        }
    }


    public void OnCustomTriggerStay2D(Trigger2D trigger, Collider2D other)
    {
        
    }


    /// <summary>
    /// An object that leaves the registration area before the explosion is not pushed, but the
    /// countdown it started keeps running.
    /// </summary>
    public void OnCustomTriggerExit2D(Trigger2D trigger, Collider2D other)
    {
        if (exploded == false && other.gameObject != null
            && trigger == RegistrationTrigger)
        {
            registeredExplosionReceivers.Remove(other.gameObject);
        }
    }
    

    /// <summary>
    /// State must be a RewindableExplosiveBarrelRecord; otherwise `as` yields null and the first
    /// field access throws. The remote and explosion triggers stay disabled once their flag is set,
    /// so they cannot fire again; the registration trigger stays active until the explosion, as in
    /// play. The receiver list is copied, so the record keeps its own.
    /// </summary>
    public void RewindSetState(object state)
    {
        RewindableExplosiveBarrelRecord record = state as RewindableExplosiveBarrelRecord;

        this.exploded = record.Exploded;
        this.remoteTriggered = record.RemoteTriggered;
        this.timerDistanceTriggered = record.TimerDistanceTriggered;
        this.explosionDistanceTriggered = record.ExplosionDistanceTriggered;
        this.ExplosionTimer = record.ExplosionTimer;

        this.RemoteTrigger.gameObject.SetActive(!remoteTriggered); // Hide trigger when already activated
        this.RegistrationTrigger.gameObject.SetActive(!exploded); // Keeps registering until the explosion, as in play
        this.ExplosionTrigger.gameObject.SetActive(!explosionDistanceTriggered); // Hide trigger when already activated

        this.gameObject.GetComponent<SpriteRenderer>().sprite = record.BarrelSprite;
        this.gameObject.GetComponent<SpriteRenderer>().enabled = record.IsBarrelSpriteEnabled;
        // A null list stays null. After an explosion the record holds no list, and restoring it
        // keeps the barrel exploded.
        this.registeredExplosionReceivers = record.RegisteredExplosionReceivers == null ? null : new List<GameObject>(record.RegisteredExplosionReceivers);
    }


    /// <summary>
    /// Saves the barrel's state. The record constructor copies the receiver list, so later
    /// registrations do not change the saved state.
    /// </summary>
    public object RewindGetState()
    {
        return new RewindableExplosiveBarrelRecord(
            this.exploded, this.remoteTriggered, this.timerDistanceTriggered,
            this.explosionDistanceTriggered, this.ExplosionTimer, 
            gameObject.GetComponent<SpriteRenderer>().sprite,
            gameObject.GetComponent<SpriteRenderer>().enabled,
            this.registeredExplosionReceivers
        );
    }
}
