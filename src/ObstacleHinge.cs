/*
 * Keeps a hinged 2D body kinematic with its HingeJoint2D off until a level trigger or trigger area
 * fires. After Delay it makes the body dynamic and enables the joint so it swings about the hinge.
 * With AutoDeactivation on, the body is frozen again AutoDeactivationTime later and can be hidden.
 * TriggerExecuted arms the countdowns that Update consumes; the rewind methods save and restore
 * the timers, flags, joint and collider state.
 */
using UnityEngine;

public class ObstacleHinge : MonoBehaviour, ITriggerInLevelReceiver, ITriggerAreaInLevelReceiver, IRewindable
{
	public Rigidbody2D RigidBody;
	public HingeJoint2D HingeJoint;
	
	public float Delay;
	protected float delayTimer;
	protected bool isActive;		// This is true as soon as the trigger is executed and the countdown starts
	protected bool hasBeenActivated;		// This becomes true as soon as the last countdown is completed
			
	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 6;
	public bool VanishAfterAutoDeactivation;
	protected bool autoDeactivationTimerIsRunnig;
	protected float autoDeactivationTimer;
	
	// Use this for initialization
	void Start () 
	{
		// Start forces the waiting state whatever the inspector settings are.
		RigidBody.isKinematic = true;
		HingeJoint.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isActive)
		{
			// deltaTime/timeScale undoes time scaling, so Delay runs in real time; the NaN from
			// 0/0 at timeScale 0 is skipped.
			if(!float.IsNaN(Time.deltaTime/Time.timeScale))
				delayTimer-=Time.deltaTime/Time.timeScale;
			
			// The delay counts as done once below 0.01 s, and hasBeenActivated makes the release
			// below happen only once.
			if(delayTimer < 0+0.01f)
			{
				delayTimer = 0;
										
				if(!hasBeenActivated)
				{
					hasBeenActivated = true;
					RigidBody.isKinematic = false;
					
					HingeJoint.enabled = true;
				}
				
				if(AutoDeactivation)
				{
					if(autoDeactivationTimerIsRunnig)
					{
						// Uses scaled time, counted only after release, so the hinge moves for
						// AutoDeactivationTime game seconds.
						autoDeactivationTimer-=Time.deltaTime;
						
						if(autoDeactivationTimer<0)
						{
							// isActive stays true here, so Update keeps entering this block, but
							// the stopped timer prevents any further change.
							autoDeactivationTimerIsRunnig = false;
							
							RigidBody.isKinematic = true;
							
							HingeJoint.enabled = false;
							
							if(VanishAfterAutoDeactivation)
							{
								// Vanishing also removes the body from the simulation before the
								// collider and object are turned off.
								RigidBody.simulated = false;
								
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
		// A repeat call restarts the countdowns. The joint is not re-enabled after
		// auto-deactivation because hasBeenActivated stays true.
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
		RewindableObstacleHingeRecord record = state as RewindableObstacleHingeRecord;
		
		
		delayTimer =  record.DelayTimer;
		isActive = record.IsActive;
		hasBeenActivated = record.HasBeenActivated;
		autoDeactivationTimerIsRunnig = record.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = record.AutoDeactivationTimer;
		
		// The joint state comes from the record, so a rewind to before release turns the joint
		// back off.
		HingeJoint.enabled = record.HingeJointEnabled;
		
		// The true argument lets the lookup reach the collider on deactivated child objects;
		// RewindGetState reads the same collider.
		GetComponentInChildren<BoxCollider2D>(true).enabled = record.BoxColliderEnabled;
	}
	
	public virtual object RewindGetState ()
	{
		return new RewindableObstacleHingeRecord(delayTimer,
		                                         isActive,
		                                         hasBeenActivated,
		                                         autoDeactivationTimerIsRunnig,
		                                         autoDeactivationTimer,
		                                         HingeJoint.enabled,
		                                         GetComponentInChildren<BoxCollider2D>(true).enabled);
	}
	
	/// <summary>
	/// Snapshot of the countdowns, flags and the joint and collider enabled states.
	/// </summary>
	public class RewindableObstacleHingeRecord
	{		
		public float DelayTimer;
		public bool IsActive;
		public bool HasBeenActivated;
		public bool AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		
		public bool HingeJointEnabled;
		public bool BoxColliderEnabled;
				
		public RewindableObstacleHingeRecord(float	delayTimer,
		                                 bool	isActive,
		                                 bool	hasBeenActivated,				                                
		                                 bool	autoDeactivationTimerIsRunnig,
		                                 float	autoDeactivationTimer,
		                                 bool	hingeJointEnabled,
		                                 bool	boxColliderEnabled)
		{
			DelayTimer = delayTimer;
			IsActive = isActive;
			HasBeenActivated = hasBeenActivated;
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			
			HingeJointEnabled = hingeJointEnabled;
			BoxColliderEnabled = boxColliderEnabled;
		}
		
		/// <summary>
		/// Multi-line text of every field, for inspection.
		/// </summary>
		public override string ToString()
		{
			string returnString = 	" * RewindableObstacleHingeRecord\n" +
									"    - DelayTimer: " + DelayTimer + "\n" +
									"    - IsActive: " + IsActive + "\n" +
									"    - HasBeenActivated: " + HasBeenActivated + "\n" +
									"    - AutoDeactivationTimerIsRunnig: " + AutoDeactivationTimerIsRunnig + "\n" +
									"    - AutoDeactivationTimer: " + AutoDeactivationTimer + "\n" +
									"    - HingeJointEnabled: " + HingeJointEnabled + "\n" +
									"    - BoxColliderEnabled: " + BoxColliderEnabled + "\n";
									
			return returnString;						
		}
	}
	
	#endregion
}
