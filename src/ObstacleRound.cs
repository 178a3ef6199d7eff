/*
 * Holds a physics body unsimulated until a level trigger, a trigger area or AutoActiveAtStart
 * activates it, then lets it simulate once a delay in real seconds has passed. After
 * AutoDeactivationTime of scaled time, counted only once the delay is over, the body is frozen,
 * its circle collider disabled and the object deactivated. The rewind methods save and restore the
 * timers, the flags and the circle collider's enabled state through a nested record.
 */
using UnityEngine;

public class ObstacleRound : MonoBehaviour, ITriggerInLevelReceiver, ITriggerAreaInLevelReceiver, IRewindable {
	
	public Rigidbody2D RigidBody;
	
	public bool AutoActiveAtStart = false;
	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 15f;
	protected bool autoDeactivationTimerIsRunnig = false;
	protected float autoDeactivationTimer = 0f;
	
	public float Delay = 0f;
	protected float delayTimer = 0f;
	protected bool isActive = false;
	protected bool hasBeenActivated = false;

	/// <summary>
	/// Every timer and flag is reset and simulation stopped before AutoActiveAtStart may call
	/// TriggerExecuted, so an automatic start begins from a clean state.
	/// </summary>
	void Start() {
		autoDeactivationTimerIsRunnig = false;
		autoDeactivationTimer = 0f;

		delayTimer = 0f;
		isActive = false;
		hasBeenActivated = false;
		RigidBody.simulated = false;

		if(AutoActiveAtStart) {
			TriggerExecuted(null);
		}
	}

	void Update() {
		// Skipping while timeScale is zero avoids the division below. The delay is counted in real
		// seconds by undoing timeScale.
		if(isActive == true && Time.timeScale != 0f) {
			if(!float.IsNaN(Time.deltaTime / Time.timeScale)) {
				delayTimer -= Time.deltaTime / Time.timeScale;
			}
			if(delayTimer < 0.01f) {
				delayTimer = 0f;
				// The body is released only once. Later triggers restart the timers, but
				// hasBeenActivated keeps this block from running again.
				if(hasBeenActivated == false) {
					hasBeenActivated = true;
					RigidBody.simulated = true;
					RigidBody.isKinematic = false;
				}
				if(AutoDeactivation == true) {
					if(autoDeactivationTimerIsRunnig == true) {
						autoDeactivationTimer -= Time.deltaTime;
						// Example: with Delay 2 and AutoDeactivationTime 15, the body waits 2 real
						// seconds, then simulates for about 15 scaled seconds before being frozen
						// and hidden.
						if (autoDeactivationTimer < 0)
						{
							RigidBody.isKinematic = true;
							RigidBody.simulated = false;
							this.GetComponent<CircleCollider2D>().enabled = false;
							autoDeactivationTimerIsRunnig = false;
							this.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Calling this again restarts both the delay and the auto-deactivation countdown from their
	/// configured values.
	/// </summary>
	public void TriggerExecuted(TriggerInLevel triggerInLevel) {
		isActive = true;
		delayTimer = Delay;
		if(AutoDeactivation == true) {
			autoDeactivationTimerIsRunnig = true;
			autoDeactivationTimer = AutoDeactivationTime;
		}
	}
	
	public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel) {
		TriggerExecuted(null);
	}
	public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel) {

	}
	
	public virtual void RewindSetState(object state) {
		RewindableObstacleRoundRecord state2 = state as RewindableObstacleRoundRecord;
		delayTimer = state2.DelayTimer;
		isActive = state2.IsActive;
		hasBeenActivated = state2.HasBeenActivated;
		autoDeactivationTimerIsRunnig = state2.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = state2.AutoDeactivationTimer;
		// GetComponentInChildren also finds a collider on this object itself. When none is found,
		// nothing is applied here and RewindGetState saves false.
		if(this.GetComponentInChildren<CircleCollider2D>() != null) {
			this.GetComponentInChildren<CircleCollider2D>().enabled = state2.CircleColliderEnabled;
		}
	}
	
	public virtual object RewindGetState() {
		bool circleColliderEnabled = false;
		if(this.GetComponentInChildren<CircleCollider2D>() != null) {
			circleColliderEnabled = this.GetComponentInChildren<CircleCollider2D>().enabled;
		}
		return (new RewindableObstacleRoundRecord(delayTimer, isActive, hasBeenActivated, autoDeactivationTimerIsRunnig, autoDeactivationTimer, circleColliderEnabled));
	}
	
	public class RewindableObstacleRoundRecord {
		
		public float DelayTimer;
		public bool  IsActive;
		public bool  HasBeenActivated;

		public bool  AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;

		public bool HingeJointEnabled;
		public bool CircleColliderEnabled;

		public RewindableObstacleRoundRecord (float delayTimer, bool isActive, bool hasBeenActivated, bool autoDeactivationTimerIsRunnig, float autoDeactivationTimer, bool circleColliderEnabled) {
			DelayTimer = delayTimer;
			IsActive = isActive;
			HasBeenActivated = hasBeenActivated;
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			CircleColliderEnabled = circleColliderEnabled;
		}
		
		public override string ToString ()
		{
			string result = " * RewindableObstacleRoundRecord\n";
			result += "    - DelayTimer: " + DelayTimer + "\n";
			result += "    - IsActive: " + IsActive + "\n";
			result += "    - HasBeenActivated: " + HasBeenActivated + "\n";
			result += "    - AutoDeactivationTimerIsRunnig: " + AutoDeactivationTimerIsRunnig + "\n";
			result += "    - AutoDeactivationTimer: " + AutoDeactivationTimer + "\n";
			result += "    - CirceColliderEnabled: " + CircleColliderEnabled + "\n";

			return result;
		}
	}
}
