/*
 * Rotates this object around its local Z axis from StartRotation to EndRotation once a level
 * trigger or trigger area fires, after an optional delay counted in real seconds. Update moves
 * targetRotation and runs the delay and auto-deactivation timers. FixedUpdate copies
 * targetRotation onto the transform. The rewind methods copy the timers, flags and target angle
 * into a nested record and back.
 */
using UnityEngine;

public class ObstacleRotator : MonoBehaviour, ITriggerInLevelReceiver, ITriggerAreaInLevelReceiver, IRewindable {

	public float RotationSpeed = 360;
	public float StartRotation = 0;
	public float EndRotation = 45;

	public float Delay = 0;
	protected float delayTimer;
	protected bool isActive;
	protected bool hasBeenActivated;

	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 6f;

	public bool VanishAfterAutoDeactivation;

	protected bool autoDeactivationTimerIsRunnig;
	protected float autoDeactivationTimer;

	protected bool rotationIsRunnig;
	/// <summary>
	/// Start sets this to -1 when EndRotation is below StartRotation, so targetRotation steps
	/// toward EndRotation in either direction.
	/// </summary>
	protected float rotationDirection = 1;
	protected float targetRotation;

	void Start() {
		targetRotation = StartRotation;
		if (EndRotation < StartRotation) {
			rotationDirection = -1;
		}
	}

	void FixedUpdate() {
		Vector3 rotation = transform.localEulerAngles;
		// With an unlimited max delta, MoveTowardsAngle lands directly on targetRotation, so each
		// physics step shows the angle Update last computed.
		rotation.z = Mathf.MoveTowardsAngle(rotation.z, targetRotation, Mathf.Infinity);
		transform.localEulerAngles = rotation;
	}

	void Update() {
		if (isActive == true) {
			// Dividing by timeScale counts the delay in real seconds. When deltaTime and timeScale
			// are both zero, the quotient is NaN and the step is skipped.
			if (!float.IsNaN(Time.deltaTime / Time.timeScale)) {
				delayTimer -= Time.deltaTime / Time.timeScale;
			}
			if (delayTimer < 0.01f) {
				delayTimer = 0;
				// hasBeenActivated stays true after the first activation, so a later trigger
				// resets the timers but never restarts the rotation.
				if (hasBeenActivated == false) {
					hasBeenActivated = true;
					rotationIsRunnig = true;
				}
				if (rotationIsRunnig == true) {
					targetRotation += rotationDirection * RotationSpeed * Time.deltaTime;
					// Rotation stops within one degree of the end. Example: going from 0 to 45 at
					// 360 deg/s with 0.02 s frames adds 7.2 per frame. At 43.2 the gap is 1.8, so
					// one more step reaches 50.4, which ends the rotation and snaps to 45.
					if ((rotationDirection >= 0 && (EndRotation - targetRotation) < 1) || (rotationDirection < 0 && (EndRotation - targetRotation) > -1)) {
						rotationIsRunnig = false;
						targetRotation = EndRotation;
						Vector3 rotation = transform.localEulerAngles;
						rotation.z = targetRotation;
						transform.localEulerAngles = rotation;
					}
				}
				if (AutoDeactivation == true) {
					if (autoDeactivationTimerIsRunnig == true) {
						autoDeactivationTimer -= Time.deltaTime;
						if (autoDeactivationTimer < 0) {
							autoDeactivationTimerIsRunnig = false;
							// Without VanishAfterAutoDeactivation, the timer simply stops and the
							// object stays in place.
							if (VanishAfterAutoDeactivation == true) {
								GetComponentInChildren<BoxCollider2D>().enabled = false;
								gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}
	}

	public void TriggerExecuted(TriggerInLevel triggerInLevel) {
		isActive = true;
		delayTimer = Delay;
		if (AutoDeactivation == true) {
			autoDeactivationTimerIsRunnig = true;
			autoDeactivationTimer = AutoDeactivationTime;
		}
	}

	public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel) {
		TriggerExecuted(null);
	}
	public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel) {

	}

	public void RewindSetState(object state) {
		RewindableObstacleRotatorRecord state2 = state as RewindableObstacleRotatorRecord;
		autoDeactivationTimerIsRunnig = state2.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = state2.AutoDeactivationTimer;
		// Falls back to the configured Delay when either the recorded or the current delay timer
		// is NaN.
		if (float.IsNaN(state2.DelayTimer) || float.IsNaN(delayTimer)) {
			delayTimer = Delay;
		} else {
			delayTimer = state2.DelayTimer;
		}
		isActive = state2.IsActive;
		hasBeenActivated = state2.HasBeenActivated;
		rotationIsRunnig = state2.RotationIsRunnig;
		targetRotation = state2.TargetRotation;
	}
	
	public object RewindGetState() {
		return (new RewindableObstacleRotatorRecord(autoDeactivationTimerIsRunnig, autoDeactivationTimer, delayTimer, isActive, hasBeenActivated, rotationIsRunnig, targetRotation));
	}
	
	public class RewindableObstacleRotatorRecord {
		
		public bool  AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		public float DelayTimer;
		public bool  IsActive;
		public bool  HasBeenActivated;
		public bool  RotationIsRunnig;
		public float TargetRotation;
		
		public RewindableObstacleRotatorRecord (bool autoDeactivationTimerIsRunnig, float autoDeactivationTimer, float delayTimer, bool isActive, bool hasBeenActivated, bool rotationIsRunnig, float targetRotation) {
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			DelayTimer = delayTimer;
			IsActive = isActive;
			HasBeenActivated = hasBeenActivated;
			RotationIsRunnig = rotationIsRunnig;
			TargetRotation = targetRotation;
		}
	}
}
