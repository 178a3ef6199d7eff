using System.Collections.Generic;

/// <summary>
/// Gets the touches of a frame in world space from InputController.
/// </summary>
public interface I2dInputReceiver
{
	void receiveInput2D(List<TouchData> touchDatas);
}
