/// <summary>
/// Told when an object enters or leaves a TriggerAreaInLevel: the object itself and the level
/// objects in the area's receiversInLevel.
/// </summary>
public interface ITriggerAreaInLevelReceiver
{
	void TriggerAreaEnter(TriggerAreaInLevel triggerAreaInLevel);

	void TriggerAreaExit(TriggerAreaInLevel triggerAreaInLevel);
}
