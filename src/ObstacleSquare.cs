/*
 * Keeps a box body unsimulated until a level trigger or trigger area activates it. After a delay
 * in real seconds the body simulates, and after AutoDeactivationTime of scaled time it is frozen,
 * its box collider disabled and the object deactivated. As an explosion receiver, it splits one
 * impulse over its center and the two end objects EndA and EndB, weighted by how close each end is
 * to the blast compared with the center. The rewind methods save and restore the timers, the flags
 * and the box collider's enabled state.
 */
using UnityEngine;

public class ObstacleSquare : MonoBehaviour, ITriggerInLevelReceiver, IExplosionReceiver, ITriggerAreaInLevelReceiver, IRewindable {
	
	public Rigidbody2D RigidBody;

	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 4f;
	protected bool autoDeactivationTimerIsRunnig = false;
	protected float autoDeactivationTimer = 0f;

	public float Delay = 0f;
	protected float delayTimer = 0f;
	protected bool isActive = false;
	protected bool hasBeenActivated = false;

	public GameObject EndA;
	public GameObject EndB;

	void Start() {
		RigidBody.simulated = false;
	}
	
	void Update() {
		if(isActive == true) {
			// The delay runs in real seconds. The NaN check skips the 0/0 case when deltaTime and
			// timeScale are both zero.
			if(!float.IsNaN(Time.deltaTime / Time.timeScale)) {
				delayTimer -= Time.deltaTime / Time.timeScale;
			}
			if(delayTimer < 0.01f) {
				delayTimer = 0f;
				// Physics is switched on only once. Later triggers only restart the timers.
				if(hasBeenActivated == false) {
					hasBeenActivated = true;
					RigidBody.simulated = true;
					RigidBody.isKinematic = false;
				}
				if(AutoDeactivation == true) {
					if(autoDeactivationTimerIsRunnig == true) {
						autoDeactivationTimer -= Time.deltaTime;
						if (autoDeactivationTimer < 0)
						{
							RigidBody.isKinematic = true;
							RigidBody.simulated = false;
							this.GetComponent<BoxCollider2D>().enabled = false;
							autoDeactivationTimerIsRunnig = false;
							this.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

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

	/// <summary>
	/// Each end is weighted by its distance divided by the center's distance from the blast. A
	/// nearer end gets 2 minus that ratio, which lies above 1 and up to 2. A farther end gets 2
	/// minus the ratio clamped to 0..1, so an end at least twice as far as the center gets nothing.
	/// </summary>
	public void ExplosionAt(Vector3 pos, Vector3 direction, float force) {
		Vector3 a = this.transform.TransformPoint(new Vector3(0,0,0));
		Vector3 b = this.EndA.transform.TransformPoint(new Vector3(0,0,0));
		Vector3 c = this.EndB.transform.TransformPoint(new Vector3(0,0,0));

		Vector3 posToA = a - pos;
		Vector3 posToB = b - pos;
		Vector3 posToC = c - pos;

		float strengthB = posToB.magnitude / posToA.magnitude;
		float strengthC = posToC.magnitude / posToA.magnitude;

		if(posToB.magnitude < posToA.magnitude) {
			strengthB = 1 + (1 - strengthB);
		} else {
			strengthB = Mathf.Clamp(-strengthB + 2, 0, 1);
		}
		if(posToC.magnitude < posToA.magnitude) {
			strengthC = 1 + (1 - strengthC);
		} else {
			strengthC = Mathf.Clamp(-strengthC + 2, 0, 1);
		}

		// Dividing by the sum of the three weights makes the impulses add up to force. Example:
		// center 2, EndA 1 and EndB 3 units away give weights 1, 1.5 and 0.5 and normalize 1/3, so
		// the impulses are 1/3, 1/2 and 1/6 of force.
		float normalize = 1 / (strengthB + 1 + strengthC);

		// Each impulse points from the blast toward its point. The center share is applied at the
		// blast position itself, and the end shares at the ends.
		RigidBody.AddForceAtPosition(posToA.normalized * (force)* 1 * normalize, pos, ForceMode2D.Impulse);
		RigidBody.AddForceAtPosition(posToB.normalized * force * strengthB * normalize, b, ForceMode2D.Impulse);
		RigidBody.AddForceAtPosition(posToC.normalized * force * strengthC * normalize, c, ForceMode2D.Impulse);
	}
	
	/// <summary>
	/// Returns the world-space position of this object's origin.
	/// </summary>
	public Vector3 GetCenterForExplosion() {
		return (this.transform.TransformPoint(new Vector3(0,0,0)));
	}

	public void RewindSetState(object state) {
		RewindableObstacleSquareRecord state2 = state as RewindableObstacleSquareRecord;
		autoDeactivationTimerIsRunnig = state2.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = state2.AutoDeactivationTimer;
		// Falls back to Delay when either the recorded or the current delay timer is NaN.
		if (float.IsNaN(state2.DelayTimer) || float.IsNaN(delayTimer)) {
			delayTimer = Delay;
		} else {
			delayTimer = state2.DelayTimer;
		}
		isActive = state2.IsActive;
		hasBeenActivated = state2.HasBeenActivated;
		this.GetComponent<BoxCollider2D>().enabled = state2.IsBoxColliderEnabled;
	}
	
	public object RewindGetState() {
		return (new RewindableObstacleSquareRecord(autoDeactivationTimerIsRunnig, autoDeactivationTimer, delayTimer, isActive, hasBeenActivated, this.GetComponent<BoxCollider2D>().enabled));
	}
	
	public class RewindableObstacleSquareRecord {
		
		public bool  AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		public float DelayTimer;
		public bool  IsActive;
		public bool  HasBeenActivated;
		public bool  IsBoxColliderEnabled;
		
		public RewindableObstacleSquareRecord (bool autoDeactivationTimerIsRunnig, float autoDeactivationTimer, float delayTimer, bool isActive, bool hasBeenActivated, bool isBoxColliderEnabled) {
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			DelayTimer = delayTimer;
			IsActive = isActive;
			HasBeenActivated = hasBeenActivated;
			IsBoxColliderEnabled = isBoxColliderEnabled;
		}
	}
}
