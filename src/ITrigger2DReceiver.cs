using UnityEngine;

/// <summary>
/// Receives the trigger events of a Trigger2D (its TriggerReceiver).
/// </summary>
public interface ITrigger2DReceiver
{
	void OnCustomTriggerEnter2D(Trigger2D trigger, Collider2D other);

	void OnCustomTriggerStay2D(Trigger2D trigger, Collider2D other);

	void OnCustomTriggerExit2D(Trigger2D trigger, Collider2D other);
}
