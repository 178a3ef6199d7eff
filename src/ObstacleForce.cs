/*
 * Holds a 2D rigid body out of the simulation until a level trigger or trigger area fires, then
 * releases it after Delay. On release it gets one start force and a random spin, then a continuous
 * force each frame, while a follower copies the body's local position. With AutoDeactivation on,
 * the body turns kinematic AutoDeactivationTime after release and can be hidden. TriggerExecuted
 * arms the countdowns that Update consumes, and the rewind methods save and restore the timers and
 * flags.
 */
using UnityEngine;

public class ObstacleForce : MonoBehaviour, ITriggerInLevelReceiver, ITriggerAreaInLevelReceiver, IRewindable
{
	public Vector2 StartForce = Vector2.zero;
	public ForceMode2D StartForceMode = ForceMode2D.Impulse;
	public Vector2 StartForcePosition = Vector2.zero;
	public float AngularVelocityMin;
	public float AngularVelocityMax;
	public Vector2 ContinuousForce = Vector2.zero;
	public ForceMode2D ContinuousForceMode = ForceMode2D.Force;
	public Vector2 ContinuousForcePosition = Vector2.zero;
	
	public Rigidbody2D RigidBody;
	
	public GameObject PhysicsFollowerCtn;
	
	public float Delay;
	protected float delayTimer;
	protected bool isActive;		// This is true as soon as the trigger is executed and the countdown starts
	protected bool hasBeenActivated;		// This becomes true as soon as the last countdown is completed
	
	public bool AutoDeactivation = true;
	public bool AutoStart;		// If this is true then the movement start immediately, or after a specified delay, aver the level is started
	public float AutoDeactivationTime = 6;
	public bool VanishAfterAutoDeactivation;
	protected bool autoDeactivationTimerIsRunnig;
	protected float autoDeactivationTimer;
	
	protected bool isMoving;
	
	
	// Use this for initialization
	void Start () 
	{
		if(AutoStart)
		{
			// AutoStart arms the same countdown a trigger would; the trigger argument is not read.
			TriggerExecuted(null);
		}
		else
		{
			RigidBody.simulated = false;
		}
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isActive)
		{
			// Time.deltaTime is scaled by Time.timeScale, so dividing gives real elapsed time and
			// slow motion does not stretch Delay. At timeScale 0 the result is 0/0, which is NaN,
			// and the step is skipped.
			if(!float.IsNaN(Time.deltaTime/Time.timeScale))
				delayTimer-=Time.deltaTime/Time.timeScale;
			
			// The delay counts as done once under 0.01 s remain, so Delay 0 releases on the first
			// active frame.
			if(delayTimer < 0+0.01f)
			{
				delayTimer = 0;
										
				// hasBeenActivated limits the start force and spin to a single application, even
				// if the trigger fires again.
				if(!hasBeenActivated)
				{
					hasBeenActivated = true;
					
					isMoving = true;
					
					RigidBody.simulated = true;
					
					if(StartForce.magnitude > 0.001f)
						RigidBody.AddForceAtPosition(StartForce,StartForcePosition,StartForceMode);
						
					RigidBody.angularVelocity = Random.Range(AngularVelocityMin, AngularVelocityMax);
				}
					
				if(isMoving)
				{
					// Applied once per rendered frame while moving, at ContinuousForcePosition,
					// which Unity reads in world coordinates.
					if(ContinuousForce.magnitude > 0.001f)
						RigidBody.AddForceAtPosition(ContinuousForce,ContinuousForcePosition,ContinuousForceMode);
				
					if(PhysicsFollowerCtn!=null)
					{
						PhysicsFollowerCtn.transform.localPosition = RigidBody.gameObject.transform.localPosition;
					}
				}
				
				
				if(AutoDeactivation)
				{
					if(autoDeactivationTimerIsRunnig)
					{
						// This timer uses scaled time and only ticks after release. So Delay 2 and
						// AutoDeactivationTime 6 stop the body about 2 real seconds plus 6 game
						// seconds after the trigger.
						autoDeactivationTimer-=Time.deltaTime;
						
						if(autoDeactivationTimer<0)
						{
							autoDeactivationTimerIsRunnig = false;
							isActive = false;
							
							isMoving = false;
							
							// A kinematic body is no longer driven by forces or gravity. isMoving
							// false ends the continuous force and follower updates.
							RigidBody.isKinematic = true;
							
							if(VanishAfterAutoDeactivation)
							{
								GetComponentInChildren<BoxCollider2D>().enabled = false;
								
								gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}
	}
	
	#region implemented interfaces
	
	public void TriggerExecuted(TriggerInLevel triggerInLevel)
	{
		// A repeat call restarts both countdowns but applies no second start force, since
		// hasBeenActivated is already true. After auto-deactivation isMoving stays false, so
		// movement does not resume.
		isActive = true;
		
		delayTimer = Delay;
		
		if(AutoDeactivation)
		{
			autoDeactivationTimerIsRunnig = true;
			autoDeactivationTimer = AutoDeactivationTime;
		}
	}

	public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel)
	{
		TriggerExecuted(null);
	}

	public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel)
	{
		
	}
	
	#endregion

	
	
#region rewind
	public virtual void RewindSetState (object state)
	{
		RewindableObstacleForceRecord record = state as RewindableObstacleForceRecord;
		
		// A null position means the record was taken without a follower.
		if(PhysicsFollowerCtn!=null && record.PhysicsFollowerCtnLocalPosition != null)
		{
			PhysicsFollowerCtn.transform.localPosition = record.PhysicsFollowerCtnLocalPosition.Value;
		}
		
		delayTimer =  record.DelayTimer;
		isActive = record.IsActive;
		hasBeenActivated = record.HasBeenActivated;
		autoDeactivationTimerIsRunnig = record.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = record.AutoDeactivationTimer;
		
		isMoving  = record.IsMoving;
	}
	
	public virtual object RewindGetState ()
	{
		Vector3? physicsObjectPosition = null;
		
		if(PhysicsFollowerCtn!=null)
		{
			physicsObjectPosition = PhysicsFollowerCtn.transform.localPosition;
		}
		
		return new RewindableObstacleForceRecord(physicsObjectPosition,
		                                         delayTimer,
		                                         isActive,
		                                         hasBeenActivated,
		                                         autoDeactivationTimerIsRunnig,
		                                         autoDeactivationTimer,isMoving);
	}
	
	/// <summary>
	/// Snapshot of the countdowns and flags plus the follower position; the rigid body's own state
	/// is not part of it.
	/// </summary>
	public class RewindableObstacleForceRecord
	{
		public Vector3? PhysicsFollowerCtnLocalPosition;
		
		public float DelayTimer;
		public bool IsActive;
		public bool HasBeenActivated;
		public bool AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		
		public bool IsMoving;
		
		public RewindableObstacleForceRecord(Vector3? physicsFollowerCtnLocalPosition,																							
		                                 float	delayTimer,
		                                 bool	isActive,
		                                 bool	hasBeenActivated,				                                
		                                 bool	autoDeactivationTimerIsRunnig,
		                                 float	autoDeactivationTimer, bool isMoving)
		{
			PhysicsFollowerCtnLocalPosition = physicsFollowerCtnLocalPosition;
			
			DelayTimer = delayTimer;
			IsActive = isActive;
			HasBeenActivated = hasBeenActivated;
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			
			IsMoving = isMoving;
		}
		
		/// <summary>
		/// Multi-line text of every field, for inspection.
		/// </summary>
		public override string ToString()
		{
			string returnString = 	" * RewindableObstacleForceRecord\n" +
									"    - PhysicsFollowerCtnLocalPosition: " + PhysicsFollowerCtnLocalPosition + "\n" +
									"    - DelayTimer: " + DelayTimer + "\n" +
									"    - IsActive: " + IsActive + "\n" +
									"    - HasBeenActivated: " + HasBeenActivated + "\n" +
									"    - AutoDeactivationTimerIsRunnig: " + AutoDeactivationTimerIsRunnig + "\n" +
									"    - AutoDeactivationTimer: " + AutoDeactivationTimer + "\n" +
									"    - IsMoving: " + IsMoving + "\n";
									
			return returnString;						
		}
	}
	
#endregion

}
