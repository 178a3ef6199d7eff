/*
 * Drives a bridge built from a chain of hinged rigidbodies. The links stay unsimulated until a
 * trigger area is entered; entering enables the hinges, makes the inner links dynamic and turns
 * simulation on. Leaving the area starts a scaled-time countdown that disables the hinges and
 * makes the inner links kinematic again. A PedantBridgeBreak level trigger disables the hinges
 * over a range of links. The first and last links keep whatever kinematic setting they already
 * have, and the rewind record samples link 1 as representative of the whole chain.
 */
using UnityEngine;

public class RoadChainBridge : MonoBehaviour, ITriggerAreaInLevelReceiver, ITriggerInLevelReceiver, IRewindable {
	
	public bool AutoActiveAtStart = false;
	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 6f;
	protected bool autoDeactivationTimerIsRunnig = false;
	protected float autoDeactivationTimer = 0f;

	/// <summary>
	/// Links are ordered from one end of the bridge to the other. Index 0 and the last index act as
	/// anchors, and RewindGetState needs at least two elements.
	/// </summary>
	public Rigidbody2D[] ChainBodies;

	void Start() {
		if(!AutoActiveAtStart) {
			foreach(Rigidbody2D ChainBody in ChainBodies) {
				ChainBody.simulated = false;
			}
		}
	}

	void Update () {
		// Deactivating all components
		if(AutoDeactivation == true) {
			if(autoDeactivationTimerIsRunnig == true) {
				autoDeactivationTimer -= Time.deltaTime;
				if (autoDeactivationTimer < 0)
				{
					// The flag is cleared first, so the freeze runs once per countdown.
					autoDeactivationTimerIsRunnig = false;
					// Deactivating
					foreach(Rigidbody2D ChainBody in ChainBodies) {
						HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
						if(hingeJoint != null) {
							hingeJoint.enabled = false;
						}
						// Bodies stay simulated here. Only the hinges are turned off and the inner
						// links made kinematic, which holds the bridge in its current pose.
						if(ChainBody != ChainBodies[0] && ChainBody != ChainBodies[ChainBodies.Length-1]) {
							ChainBody.isKinematic = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Entering does not stop a countdown already started by an earlier exit.
	/// </summary>
	public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel) {
		foreach (Rigidbody2D ChainBody in ChainBodies)
		{
			HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
			if(hingeJoint != null) {
				hingeJoint.enabled = true;
			}
			if(ChainBody != ChainBodies[0] && ChainBody != ChainBodies[ChainBodies.Length-1]) {
				ChainBody.isKinematic = false;
			}
			ChainBody.simulated = true;
		}
	}
	public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel) {
		// Each exit resets the countdown to AutoDeactivationTime, so leaving again postpones the
		// freeze.
		if(AutoDeactivation == true) {
			autoDeactivationTimerIsRunnig = true;
			autoDeactivationTimer = AutoDeactivationTime;
		}
	}

	public void TriggerExecuted(TriggerInLevel triggerInLevel) {
		Debug.Log("Trigger on Pedant Bridge detected");
		if (triggerInLevel.Key == TriggerInLevel.TriggerKey.PedantBridgeBreak) {
			// The index range is half-open after rounding. Example: VectorValue (2.4, 4.6) rounds
			// to 2 and 5, so links 2, 3 and 4 lose their hinges.
			for (int i = Mathf.RoundToInt(triggerInLevel.VectorValue.x); i < Mathf.RoundToInt(triggerInLevel.VectorValue.y); i++)
			{
				ChainBodies[i].GetComponent<HingeJoint2D>().enabled = false;
			}
		}
	}

	/// <summary>
	/// The single stored state is applied to every link, except that the two end links keep their
	/// kinematic setting.
	/// </summary>
	public virtual void RewindSetState(object state) {
		RewindableRoadChainBridgeRecord state2 = state as RewindableRoadChainBridgeRecord;
		autoDeactivationTimerIsRunnig = state2.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = state2.AutoDeactivationTimer;
		foreach(Rigidbody2D ChainBody in ChainBodies) {
			HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
			if(hingeJoint != null) {
				hingeJoint.enabled = state2.ChainBodiesJointsEnabled;
			}
			if(ChainBody != ChainBodies[0] && ChainBody != ChainBodies[ChainBodies.Length-1]) {
				ChainBody.isKinematic = state2.ChainBodiesAreKinematic;
			}
			ChainBody.simulated = state2.ChainBodiesAreSimulated;
		}
	}

	public virtual object RewindGetState() {
		// Link 1 stands in for the whole chain, so on restore every hinge gets link 1's joint
		// state, including hinges broken by range.
		return (new RewindableRoadChainBridgeRecord(autoDeactivationTimerIsRunnig, autoDeactivationTimer, ChainBodies[1].isKinematic, ChainBodies[1].simulated, ChainBodies[1].GetComponent<HingeJoint2D>().enabled));
	}

	public class RewindableRoadChainBridgeRecord {

		public bool  AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		public bool  ChainBodiesAreKinematic;
		public bool  ChainBodiesAreSimulated;
		public bool  ChainBodiesJointsEnabled;

		public RewindableRoadChainBridgeRecord (bool autoDeactivationTimerIsRunnig, float autoDeactivationTimer, bool chainBodiesAreKinematic, bool chainBodiesAreSimulated, bool chainBodiesJointsEnabled) {
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			ChainBodiesAreKinematic = chainBodiesAreKinematic;
			ChainBodiesAreSimulated = chainBodiesAreSimulated;
			ChainBodiesJointsEnabled = chainBodiesJointsEnabled;
		}

		public override string ToString ()
		{
			string result = " * RewindableRoadChainBridgeRecord\n";
			result += "    - AutoDeactivationTimerIsRunnig: " + AutoDeactivationTimerIsRunnig + "\n";
			result += "    - AutoDeactivationTimer: " + AutoDeactivationTimer + "\n";
			result += "    - ChainBodiesAreKinematic: " + ChainBodiesAreKinematic + "\n";
			result += "    - ChainBodiesAreSimulated: " + ChainBodiesAreSimulated + "\n";
			result += "    - ChainBodiesJointsEnabled: " + ChainBodiesJointsEnabled + "\n";

			return result;
		}
	}
}
