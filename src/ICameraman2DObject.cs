using UnityEngine;

/// <summary>
/// An object Cameraman2D can follow (the rider, a ghost bike).
/// </summary>
public interface ICameraman2DObject
{
	Transform transform { get; }

	GameObject gameObject { get; }

	/// <summary>
	/// The object the camera centres on.
	/// </summary>
	GameObject GetTorso();

	Vector2 VelocityVector { get; }

	float Velocity { get; }

	/// <summary>
	/// Distance down to the ground below, 0 when nothing is below.
	/// </summary>
	float DistanceToGround { get; }
}
