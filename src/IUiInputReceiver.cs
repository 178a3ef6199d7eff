using UnityEngine;

/// <summary>
/// Gets pointer down and up on UI objects from InputUiManager.
/// </summary>
public interface IUiInputReceiver
{
	void OnPointerDown(GameObject target, Vector2 position);

	void OnPointerUp(GameObject target, Vector2 position);
}
