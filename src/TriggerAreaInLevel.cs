using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles the Trigger2D interface to detect when an object on the trigger layers enters or leaves the trigger area of a level.
/// Triggers an event in all receivers inside the receiversInLevel array when dynamicReceiver enters and exits.
/// </summary>
public class TriggerAreaInLevel : MonoBehaviour, ITrigger2DReceiver, IRewindable
{
	public Trigger2D		 Trigger2D;
	public TriggerKey		 Key;
	public float			 FloatValue;
	public string			 StringValue;
	public GameObject[]		 receiversInLevel;
	public LayerMask		 triggerLayers;
	/// <summary>
	/// First ITriggerAreaInLevelReceiver found on the entering object; held until an exit is
	/// handled in Update.
	/// </summary>
	protected ITriggerAreaInLevelReceiver dynamicReceiver;
	protected bool			 dynamicReceiverEntered = false;	// Enter event that has not been notified yet
	protected bool			 dynamicReceiverLeft = false;		// Exit event that has not been notified yet
	
	// These attributes prevent that the leaving and entering event be fired twice (which is needed because the dynamic receiver is dynamic)
	protected ITriggerAreaInLevelReceiver lastDynamicReceiverForEnter = null;
	protected ITriggerAreaInLevelReceiver lastDynamicReceiverForExit = null;

	public enum TriggerKey
	{
		Trigger,
		SlowMotion
	}

	
	
	// ----------------
	// Callbacks
	// ----------------
	
	public void Update()
	{
		// Dynamic receiver
		if (dynamicReceiverEntered)
		{
			// Flags raised in the physics callbacks are handled here once per frame. Enter is
			// handled before exit, so an enter and an exit flagged in the same frame fire in that
			// order.
			dynamicReceiverEntered = false;
			
			// New only event (and prevent "ping pong")
			if (dynamicReceiver != lastDynamicReceiverForEnter)
			{
				lastDynamicReceiverForEnter = dynamicReceiver;
				OnTriggerAreaEnter();
			}
			
			// Reset
			lastDynamicReceiverForExit = null;
		}
		
		if (dynamicReceiverLeft)
		{
			dynamicReceiverLeft = false;
			
			// New only event (and prevent "ping pong")
			if ((dynamicReceiver != null) && (dynamicReceiver != lastDynamicReceiverForExit))
			{
				lastDynamicReceiverForExit = dynamicReceiver;
				OnTriggerAreaExit();
			}
			
			// Reset
			lastDynamicReceiverForEnter = null;
			// Cleared here, so a later exit with no new enter notifies nobody.
			dynamicReceiver = null;
		}
	}

	protected virtual void OnTriggerAreaEnter()
	{
		// The entered flag is only raised together with a non-null dynamicReceiver.
		dynamicReceiver.TriggerAreaEnter(this);
		
		foreach (GameObject current in receiversInLevel)
		{
			if (current != null)
			{
				List<ITriggerAreaInLevelReceiver> receivers;
				// Receivers are looked up on every event, so components added later are included.
				// Null array entries are skipped.
				Utils.GetScriptsWithInterface(out receivers, current);
					
				foreach (ITriggerAreaInLevelReceiver receiver in receivers)
				{
					receiver.TriggerAreaEnter(this);
				}
			}
		}
	}	

	protected virtual void OnTriggerAreaExit()
	{
		dynamicReceiver.TriggerAreaExit(this);
		
		foreach (GameObject current in receiversInLevel)
		{
			if (current != null)
			{
				List<ITriggerAreaInLevelReceiver> receivers;
				Utils.GetScriptsWithInterface(out receivers, current);
					
				foreach (ITriggerAreaInLevelReceiver receiver in receivers)
				{
					receiver.TriggerAreaExit(this);
				}
			}
		}
	}	

	public void OnCustomTriggerEnter2D(Trigger2D trigger, Collider2D other)
	{
		// Just scan layer that are in the LAYER MASK
		if ((other.gameObject != null)&&(((triggerLayers.value & (1 << other.gameObject.layer)) != 0)))
		{
			List<ITriggerAreaInLevelReceiver> receivers;
			Utils.GetScriptsWithInterface(out receivers, other.gameObject);
			// Objects on a matching layer with no receiver are ignored. Only the first receiver
			// found is used.
			if (receivers.Count > 0)
			{
				dynamicReceiver = receivers[0];
				dynamicReceiverEntered = true;			// Use a marker to propagate the request to other objects in the level
			}
		}
	}

	public void OnCustomTriggerStay2D(Trigger2D trigger, Collider2D other)
	{
	}

	public void OnCustomTriggerExit2D(Trigger2D trigger, Collider2D other)
	{
		// Just scan layer that are in the LAYER MASK
		if ((triggerLayers.value & (1 << other.gameObject.layer)) != 0)
		{
			dynamicReceiverLeft = true;		// Use a marker to propagate the request to other objects in the level
		}
	}



	// ----------------
	// Rewindable
	// ----------------
	
	public class RewindableTriggerAreaInLevelRecord
	{
		public ITriggerAreaInLevelReceiver DynamicReceiver;
		public bool DynamicReceiverEntered;
		public bool DynamicReceiverLeft;
		public ITriggerAreaInLevelReceiver LastDynamicReceiverForEnter;
		public ITriggerAreaInLevelReceiver LastDynamicReceiverForExit;
		public bool Trigger2DIsActive;
		
		public RewindableTriggerAreaInLevelRecord(ITriggerAreaInLevelReceiver dynamicReceiver, bool dynamicReceiverEntered, bool dynamicReceiverLeft, ITriggerAreaInLevelReceiver lastDynamicReceiverForEnter, ITriggerAreaInLevelReceiver lastDynamicReceiverForExit, bool trigger2DIsActive)
		{
			DynamicReceiver = dynamicReceiver;
			DynamicReceiverEntered = dynamicReceiverEntered;
			DynamicReceiverLeft = dynamicReceiverLeft;
			LastDynamicReceiverForEnter = lastDynamicReceiverForEnter;
			LastDynamicReceiverForExit = lastDynamicReceiverForExit;
			Trigger2DIsActive = trigger2DIsActive;
		}

		public override string ToString()
		{
			string txt = " * RewindableTriggerAreaInLevelRecord" + "\n";
			txt += "    - DynamicReceiver: " + DynamicReceiver + "\n";
			txt += "    - DynamicReceiverEntered: " + DynamicReceiverEntered + "\n";
			txt += "    - DynamicReceiverLeft: " + DynamicReceiverLeft + "\n";
			txt += "    - LastDynamicReceiverForEnter: " + LastDynamicReceiverForEnter + "\n";
			txt += "    - LastDynamicReceiverForExit: " + LastDynamicReceiverForExit + "\n";
			txt += "    - Trigger2DIsActive: " + Trigger2DIsActive + "\n";
			
			return txt;
		}
	}
	
	public virtual void RewindSetState(object state)
	{
		// state must be a RewindableTriggerAreaInLevelRecord; any other type gives null and the
		// next line throws.
		RewindableTriggerAreaInLevelRecord val = state as RewindableTriggerAreaInLevelRecord;

		dynamicReceiver = val.DynamicReceiver;
		dynamicReceiverEntered = val.DynamicReceiverEntered;
		dynamicReceiverLeft = val.DynamicReceiverLeft;
		lastDynamicReceiverForEnter = val.LastDynamicReceiverForEnter;
		lastDynamicReceiverForExit = val.LastDynamicReceiverForExit;
		// Restores whether the trigger object is active, because that switches detection on or
		// off.
		Trigger2D.gameObject.SetActive(val.Trigger2DIsActive);
	}
	
	public virtual object RewindGetState()
	{
		// Pending flags are saved too, so an event queued but not yet handled in Update is
		// replayed after a rewind.
		return new RewindableTriggerAreaInLevelRecord(dynamicReceiver, dynamicReceiverEntered, dynamicReceiverLeft, lastDynamicReceiverForEnter, lastDynamicReceiverForExit, Trigger2D.gameObject.activeSelf);
	}
}
