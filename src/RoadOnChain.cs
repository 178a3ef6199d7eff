/*
 * Manages a road hung from one or two chains of hinged rigidbodies, A and B, where B may be empty.
 * The chains stay unsimulated until a trigger area is entered. Entering enables every hinge, makes
 * every link except the first of each chain dynamic and turns simulation on. Leaving the area
 * starts a scaled-time countdown; when it runs out, the hinges are disabled and the same links
 * made kinematic, which holds the road in place. The rewind methods store one sampled state per
 * chain and apply it to every link of that chain.
 */
using UnityEngine;

public class RoadOnChain : MonoBehaviour, ITriggerAreaInLevelReceiver, IRewindable {
	
	/// <summary>
	/// When true, Start leaves the bodies simulated as they are set up in the scene.
	/// </summary>
	public bool AutoActiveAtStart = false;
	public bool AutoDeactivation = true;
	public float AutoDeactivationTime = 6f;
	protected bool autoDeactivationTimerIsRunnig = false;
	protected float autoDeactivationTimer = 0f;

	/// <summary>
	/// Element 0 of each chain is its anchor: its kinematic flag is never changed here.
	/// </summary>
	public Rigidbody2D[] ChainBodiesA;
	/// <summary>
	/// May be empty. Every loop over it then does nothing, and the rewind record stores false for
	/// it.
	/// </summary>
	public Rigidbody2D[] ChainBodiesB;

	void Start() {
		if(!AutoActiveAtStart) {
			foreach(Rigidbody2D ChainBody in ChainBodiesA) {
				ChainBody.simulated = false;
			}
			if(ChainBodiesB.Length > 0) {
				foreach(Rigidbody2D ChainBody in ChainBodiesB) {
					ChainBody.simulated = false;
				}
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
					// The flag is cleared first, so the freeze runs once per countdown. Links
					// remain simulated, and only the hinges and the dynamics are switched off.
					autoDeactivationTimerIsRunnig = false;
					// Deactivating
					foreach(Rigidbody2D ChainBody in ChainBodiesA) {
						HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
						if(hingeJoint != null) {
							hingeJoint.enabled = false;
						}
						// Comparing by reference skips only the anchor body, and no other link of
						// that chain.
						if(ChainBody != ChainBodiesA[0]) {
							ChainBody.isKinematic = true;
						}
					}
					if(ChainBodiesB.Length > 0) {
						foreach(Rigidbody2D ChainBody in ChainBodiesB) {
							HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
							if(hingeJoint != null) {
								hingeJoint.enabled = false;
							}
							if(ChainBody != ChainBodiesB[0]) {
								ChainBody.isKinematic = true;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Entering does not cancel a running countdown. A later exit restarts it from
	/// AutoDeactivationTime.
	/// </summary>
	public void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel) {
		Debug.Log("CHAIN LENGTH:" + ChainBodiesA.Length);
		foreach (Rigidbody2D ChainBody in ChainBodiesA)
		{
			HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
			if(hingeJoint != null) {
				hingeJoint.enabled = true;
			}
			// All links except the anchor become dynamic, so the road can swing on its hinges from
			// the fixed first link.
			if(ChainBody != ChainBodiesA[0]) {
				ChainBody.isKinematic = false;
			}
			ChainBody.simulated = true;
		}
		if(ChainBodiesB.Length > 0) {
			foreach (Rigidbody2D ChainBody in ChainBodiesB)
			{
				HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
				if(hingeJoint != null) {
					hingeJoint.enabled = true;
				}
				if(ChainBody != ChainBodiesB[0]) {
					ChainBody.isKinematic = false;
				}
				ChainBody.simulated = true;
			}
		}
	}
	/// <summary>
	/// Each exit resets the countdown to AutoDeactivationTime, so re-entering and leaving again
	/// postpones the freeze.
	/// </summary>
	public void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel) {
		if(AutoDeactivation == true) {
			autoDeactivationTimerIsRunnig = true;
			autoDeactivationTimer = AutoDeactivationTime;
		}
	}
	
	/// <summary>
	/// Each chain's single stored state is copied onto all of that chain's links, except the
	/// anchor's kinematic flag.
	/// </summary>
	public virtual void RewindSetState(object state) {
		RewindableRoadOnChainRecord state2 = state as RewindableRoadOnChainRecord;
		autoDeactivationTimerIsRunnig = state2.AutoDeactivationTimerIsRunnig;
		autoDeactivationTimer = state2.AutoDeactivationTimer;
		foreach(Rigidbody2D ChainBody in ChainBodiesA) {
			HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
			if(hingeJoint != null) {
				hingeJoint.enabled = state2.ChainBodiesAJointsEnabled;
			}
			if(ChainBody != ChainBodiesA[0]) {
				ChainBody.isKinematic = state2.ChainBodiesAAreKinematic;
			}
			ChainBody.simulated = state2.ChainBodiesAAreSimulated;
		}
		// An empty ChainBodiesB skips this loop, so its stored values have no effect.
		foreach(Rigidbody2D ChainBody in ChainBodiesB) {
			HingeJoint2D hingeJoint = ChainBody.gameObject.GetComponent<HingeJoint2D>();
			if(hingeJoint != null) {
				hingeJoint.enabled = state2.ChainBodiesBJointsEnabled;
			}
			if(ChainBody != ChainBodiesB[0]) {
				ChainBody.isKinematic = state2.ChainBodiesBAreKinematic;
			}
			ChainBody.simulated = state2.ChainBodiesBAreSimulated;
		}
	}
	
	/// <summary>
	/// Link 1 is sampled as representative of each chain, so chain A needs at least two links. When
	/// B has fewer than two links, its values are saved as false.
	/// </summary>
	public virtual object RewindGetState() {
		bool chainBodiesBAreKinematic = false;
		bool chainBodiesBAreSimulated = false;
		bool chainBodiesBJointsEnabled = false;
		if(ChainBodiesB.Length > 1) {
			chainBodiesBAreKinematic = ChainBodiesB[1].isKinematic;
			chainBodiesBAreSimulated = ChainBodiesB[1].simulated;
			chainBodiesBJointsEnabled = ChainBodiesB[1].GetComponent<HingeJoint2D>().enabled;
		}
		return (new RewindableRoadOnChainRecord(autoDeactivationTimerIsRunnig, autoDeactivationTimer, ChainBodiesA[1].isKinematic, ChainBodiesA[1].simulated, ChainBodiesA[1].GetComponent<HingeJoint2D>().enabled, chainBodiesBAreKinematic, chainBodiesBAreSimulated, chainBodiesBJointsEnabled
		                                                   ));
	}
	
	public class RewindableRoadOnChainRecord {
		
		public bool  AutoDeactivationTimerIsRunnig;
		public float AutoDeactivationTimer;
		public bool  ChainBodiesAAreKinematic;
		public bool  ChainBodiesAAreSimulated;
		public bool  ChainBodiesAJointsEnabled;
		public bool  ChainBodiesBAreKinematic;
		public bool  ChainBodiesBAreSimulated;
		public bool  ChainBodiesBJointsEnabled;
		
		public RewindableRoadOnChainRecord (bool autoDeactivationTimerIsRunnig, float autoDeactivationTimer, bool chainBodiesAAreKinematic, bool chainBodiesAAreSimulated, bool chainBodiesAJointsEnabled, bool chainBodiesBAreKinematic, bool chainBodiesBAreSimulated, bool chainBodiesBJointsEnabled) {
			AutoDeactivationTimerIsRunnig = autoDeactivationTimerIsRunnig;
			AutoDeactivationTimer = autoDeactivationTimer;
			ChainBodiesAAreKinematic = chainBodiesAAreKinematic;
			ChainBodiesAAreSimulated = chainBodiesAAreSimulated;
			ChainBodiesAJointsEnabled = chainBodiesAJointsEnabled;
			ChainBodiesBAreKinematic = chainBodiesBAreKinematic;
			ChainBodiesBAreSimulated = chainBodiesBAreSimulated;
			ChainBodiesBJointsEnabled = chainBodiesBJointsEnabled;
		}
		
		public override string ToString ()
		{
			string result = " * RewindableRoadOnChainRecord\n";
			result += "    - AutoDeactivationTimerIsRunnig: " + AutoDeactivationTimerIsRunnig + "\n";
			result += "    - AutoDeactivationTimer: " + AutoDeactivationTimer + "\n";
			result += "    - ChainBodiesAAreKinematic: " + ChainBodiesAAreKinematic + "\n";
			result += "    - ChainBodiesAAreSimulated: " + ChainBodiesAAreSimulated + "\n";
			result += "    - ChainBodiesAJointsEnabled: " + ChainBodiesAJointsEnabled + "\n";
			result += "    - ChainBodiesBAreKinematic: " + ChainBodiesBAreKinematic + "\n";
			result += "    - ChainBodiesBAreSimulated: " + ChainBodiesBAreSimulated + "\n";
			result += "    - ChainBodiesBJointsEnabled: " + ChainBodiesBJointsEnabled + "\n";

			return result;
		}
	}
}
