/// <summary>
/// A script whose state the rewinders record each frame and restore when rewinding.
/// </summary>
public interface IRewindable
{
	/// <summary>
	/// A snapshot of the script's state; RewindSetState gets the same object back.
	/// </summary>
	object RewindGetState();

	void RewindSetState(object state);
}
