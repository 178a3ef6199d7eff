/// <summary>
/// Told when a TriggerInLevel fires: the object that entered it and the level objects in its
/// receiversInLevel.
/// </summary>
public interface ITriggerInLevelReceiver
{
	void TriggerExecuted(TriggerInLevel triggerInLevel);
}
