using UnityEngine;

/// <summary>
/// Defines a custom trigger that sets TriggerReceiver to receive the trigger events.
/// </summary>
public class Trigger2D : MonoBehaviour
{
	/// <summary>
	/// Must implement ITrigger2DReceiver, otherwise the as-cast gives null and each callback
	/// throws.
	/// </summary>
	public MonoBehaviour TriggerReceiver;

	/// <summary>
	/// Passes this Trigger2D along, so one receiver can tell several triggers apart.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (TriggerReceiver != null)
		{
			(TriggerReceiver as ITrigger2DReceiver).OnCustomTriggerEnter2D(this, other);
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (TriggerReceiver != null)
		{
			(TriggerReceiver as ITrigger2DReceiver).OnCustomTriggerStay2D(this, other);
		}
	}
	
	private void OnTriggerExit2D(Collider2D other)
	{
		if (TriggerReceiver != null)
		{
			(TriggerReceiver as ITrigger2DReceiver).OnCustomTriggerExit2D(this, other);
		}
	}
}
