/*
 * Value for one touch: its world position, mapped phase and index in that frame's Input.touches
 * order.
 */
using UnityEngine;

public struct TouchData {
	public Vector2 TouchPos2D;
	public TouchState TouchState;
	public int TouchIndex;
	public TouchData(Vector2 touchPos2D, TouchState touchState, int touchIndex) {
    TouchPos2D = touchPos2D;
    TouchState = touchState;
    TouchIndex = touchIndex;
	}
  public override string ToString() {
		return string.Format("TouchData({0}, {1}, {2})", TouchPos2D, TouchState, TouchIndex);
	}
}
