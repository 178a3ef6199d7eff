/*
 * Moves a platform from its starting local position to EndPosition once a level trigger or trigger
 * area fires and Delay has passed. Without PhysicsBasedMovement, Update steps targetPosition
 * toward EndPosition at Speed and FixedUpdate writes it to the transform. With
 * PhysicsBasedMovement, the transform stays at targetPosition while RigidBody is driven by
 * velocity and a follower copies its position. Movement stops on arrival or when the
 * auto-deactivation countdown ends; the rewind methods save and restore timers, flags and
 * targetPosition.
 */
using UnityEngine;

public class ObstaclePlatform : MonoBehaviour, ITriggerInLevelReceiver, ITriggerAreaInLevelReceiver, IRewindable
{
	public Vector3 EndPosition;
	public float Speed = 6;
	public bool PhysicsBasedMovement;
	public Rigidbody2D RigidBody;
	public GameObject PhysicsFollowerCtn;
	
	public float Delay;
	protected float delayTimer;
	protected bool isActive;		// This is true as soon as the trigger is executed and the countdown starts
	protected bool hasBeenActivated;		// This becomes true as soon as the last countdown is completed
		
	public bool VanishAfterAutoDeactivation;
	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 6;
	protected bool autoDeactivationTimerIsRunnig;
	protected float autoDeactivationTimer;
	
	protected bool isMoving;
	
	/// <summary>
	/// The position the transform is held at while moving. It starts as the initial local position
	/// and only changes in position-driven mode.
	/// </summary>
	protected Vector3 targetPosition;
	
	/// <summary>
	/// Sign of the travel on each axis, used by the arrival tests: -1 when the start lies beyond
	/// EndPosition on that axis.
	/// </summary>
	protected float movementDirectionX = 1;
	protected float movementDirectionY = 1;
	
	// Use this for initialization
	void Start () 
	{
		targetPosition = transform.localPosition;
		
		if(targetPosition.x > EndPosition.x) movementDirectionX = -1;
		if(targetPosition.y > EndPosition.y) movementDirectionY = -1;
		
		// Keeping z equal stops MoveTowards from drifting in depth.
		EndPosition.z = targetPosition.z;
		
		if(!PhysicsBasedMovement && RigidBody!=null)
		{
			// Position-driven platforms drop the rigid body and its RewinderForRigidBody2D
			// component.
			Destroy(RigidBody.gameObject.GetComponent<RewinderForRigidBody2D>());
			
			Destroy(RigidBody);
		}
	}
	
	void FixedUpdate()
	{
		if(isMoving)
		{
			// In physics mode Update never changes targetPosition, so this holds the platform's
			// own transform still while the body moves.
			transform.localPosition = targetPosition;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isActive)
		{
			if(!float.IsNaN(Time.deltaTime/Time.timeScale))
				delayTimer-=Time.deltaTime/Time.timeScale;
			
			if(delayTimer < 0+0.01f)
			{
				delayTimer = 0;
										
				if(!hasBeenActivated)
				{
					hasBeenActivated = true;
					
					isMoving = true;
				}
					
				if(isMoving)
				{
					if(!PhysicsBasedMovement)
					{
						// At Speed 6, a 12-unit trip takes about 2 s.
						targetPosition = Vector3.MoveTowards(targetPosition,EndPosition,Speed*Time.deltaTime);
						
						// An axis counts as arrived when within 0.1 of EndPosition or past it in
						// the travel direction. Moving right to x 10, this passes once x exceeds
						// 9.9; an axis with no travel passes at once.
						if( (movementDirectionX >= 0 && EndPosition.x - targetPosition.x < 0.1f) || 
							(movementDirectionX < 0 && EndPosition.x - targetPosition.x > -0.1f))
						{
							if( (movementDirectionY >= 0 && EndPosition.y - targetPosition.y < 0.1f) || 
								(movementDirectionY < 0 && EndPosition.y - targetPosition.y > -0.1f))
							{
								isMoving = false;
								transform.localPosition = EndPosition;
							}
						}
					}
					else
					{
						// targetPosition stays at the start in physics mode, so the velocity keeps
						// the start-to-end direction at Speed.
						RigidBody.velocity = (EndPosition - targetPosition).normalized * Speed;
						
						PhysicsFollowerCtn.transform.localPosition = RigidBody.gameObject.transform.localPosition;
						
						// Subtracting (0,-1.5,0) adds 1.5 to y, so the arrival test compares
						// EndPosition with a point 1.5 above the sum of both local positions.
						Vector3 followerRigidPos = transform.localPosition + RigidBody.gameObject.transform.localPosition - new Vector3(0,-1.5f,0);
						
						if( (movementDirectionX >= 0 && EndPosition.x - followerRigidPos.x < 0.1f) || 
							(movementDirectionX < 0 && EndPosition.x - followerRigidPos.x > -0.1f))
						{
							if( (movementDirectionY >= 0 && EndPosition.y - followerRigidPos.y < 0.1f) || 
								(movementDirectionY < 0 && EndPosition.y - followerRigidPos.y > -0.1f))
							{
								isMoving = false;
								
								RigidBody.velocity = Vector2.zero;
								
								// Snapping to EndPosition minus the transform position plus
								// (0,-1.5,0) makes that tested point equal EndPosition exactly.
								RigidBody.gameObject.transform.localPosition = EndPosition - transform.localPosition + new Vector3(0,-1.5f,0);
								
								PhysicsFollowerCtn.transform.localPosition = RigidBody.gameObject.transform.localPosition;
							}
						}
					}
				}
									
				if(AutoDeactivation)
				{
					if(autoDeactivationTimerIsRunnig)
					{
						// Uses scaled time, counted only after the delay; on expiry the movement
						// just stops where the platform is.
						autoDeactivationTimer-=Time.deltaTime;
						
						if(autoDeactivationTimer<0)
						{
							autoDeactivationTimerIsRunnig = false;
							isActive = false;
							
							isMoving = false;
														
							// we disable the collider so that we can "turn back" without events generated
							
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
	public void RewindSetState (object state)
	{
		RewindableObstaclePlatformRecord record = state as RewindableObstaclePlatformRecord;
				
		
		autoDeactivationTimerIsRunnig = record.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = record.AutoDeactivationTimer;
		
		// A NaN delay in the record or in the current state falls back to the full Delay.
		if(float.IsNaN(record.DelayTimer) || float.IsNaN(delayTimer))
		{
			delayTimer = Delay;
		}
		else
		{
			delayTimer =  record.DelayTimer;
		}
		
		isActive = record.IsActive;
		hasBeenActivated = record.HasBeenActivated;
		
		isMoving  = record.IsMoving;
		// Restoring targetPosition puts a position-driven platform back where it was, also when
		// it is not moving and FixedUpdate does not apply it.
		targetPosition = record.TargetPosition;
		transform.localPosition = targetPosition;
	}
	
	public object RewindGetState ()
	{
		// The arguments follow this record's own constructor order, which begins with the
		// auto-deactivation fields.
		return new RewindableObstaclePlatformRecord(autoDeactivationTimerIsRunnig,
		                                         autoDeactivationTimer,
		                                         delayTimer,
		                                         isActive,
		                                         hasBeenActivated,
		                                         isMoving,
		                                         targetPosition);
	}
	
	
	
	public class RewindableObstaclePlatformRecord
	{		
		public bool	AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		
		public float DelayTimer;
		public bool IsActive;
		public bool HasBeenActivated;
		
		public bool IsMoving;
		public Vector3 TargetPosition;
		
		
		public RewindableObstaclePlatformRecord(bool	autoDeactivationTimerIsRunnig,
		                                    float		autoDeactivationTimer,
		                                                                        
		                                    float	delayTimer,
		                                    bool	isActive,
		                                    bool	hasBeenActivated, bool isMoving, Vector3 targetPosition)
		{
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			
			DelayTimer = delayTimer;
			IsActive = isActive;
			HasBeenActivated = hasBeenActivated;
			IsMoving = isMoving;
			TargetPosition = targetPosition;
		}
		
	}
#endregion
}
