using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles the Trigger2D interface to detect when an object on the trigger layers enters the trigger of a level.
/// Fires once: triggers an event in the entering object and in all receivers inside the receiversInLevel array,
/// then disarms by deactivating the Trigger2D's object.
/// </summary>
public class TriggerInLevel : MonoBehaviour, ITrigger2DReceiver, IRewindable
{
	public Trigger2D		 Trigger2D;
	public TriggerKey		 Key;
	public float			 FloatValue;
	public Vector2			 VectorValue;
	public GameObject[]		 receiversInLevel;
	public LayerMask		 triggerLayers;
	/// <summary>
	/// First ITriggerInLevelReceiver found on the entering object.
	/// </summary>
	protected ITriggerInLevelReceiver dynamicReceiver;

	public enum TriggerKey
	{
		Trigger,
		Boost,
		Checkpoint,
		CameraOffset,
		CameraZoomOffset,
		PedantBridgeBreak
	}



	// ----------------
	// Callbacks
	// ----------------

	protected virtual void OnTrigger()
	{
		dynamicReceiver.TriggerExecuted(this);

		foreach (GameObject current in receiversInLevel)
		{
			if (current != null)
			{
				List<ITriggerInLevelReceiver> receivers;
				Utils.GetScriptsWithInterface(out receivers, current);

				foreach (ITriggerInLevelReceiver receiver in receivers)
				{
					receiver.TriggerExecuted(this);
				}
			}
		}

		// Disarm
		Trigger2D.gameObject.SetActive(false);
	}

	public void OnCustomTriggerEnter2D(Trigger2D trigger, Collider2D other)
	{
		// Only while armed, and just scan layer that are in the LAYER MASK
		if (Trigger2D.gameObject.activeSelf && (other.gameObject != null) && (((triggerLayers.value & (1 << other.gameObject.layer)) != 0)))
		{
			List<ITriggerInLevelReceiver> receivers;
			Utils.GetScriptsWithInterface(out receivers, other.gameObject);
			// Objects on a matching layer with no receiver are ignored. Only the first receiver
			// found is used.
			if (receivers.Count > 0)
			{
				dynamicReceiver = receivers[0];
				OnTrigger();
			}
		}
	}

	public void OnCustomTriggerStay2D(Trigger2D trigger, Collider2D other)
	{
	}

	public void OnCustomTriggerExit2D(Trigger2D trigger, Collider2D other)
	{
	}



	// ----------------
	// Rewindable
	// ----------------

	public class RewindableTriggerInLevelRecord
	{
		public bool Trigger2DIsActive;

		public RewindableTriggerInLevelRecord(bool trigger2DIsActive)
		{
			Trigger2DIsActive = trigger2DIsActive;
		}

		public override string ToString()
		{
			string txt = " * RewindableTriggerInLevelRecord" + "\n";
			txt += "    - Trigger2DIsActive: " + Trigger2DIsActive + "\n";

			return txt;
		}
	}

	public virtual void RewindSetState(object state)
	{
		RewindableTriggerInLevelRecord val = state as RewindableTriggerInLevelRecord;

		// Re-arms the trigger when rewinding to a point before it fired.
		Trigger2D.gameObject.SetActive(val.Trigger2DIsActive);
	}

	public virtual object RewindGetState()
	{
		return new RewindableTriggerInLevelRecord(Trigger2D.gameObject.activeSelf);
	}
}
