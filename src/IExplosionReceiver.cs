using UnityEngine;

/// <summary>
/// An object an explosion can push (ExplosiveBarrel).
/// </summary>
public interface IExplosionReceiver
{
	/// <summary>
	/// pos is the explosion's centre, direction the normalised push direction.
	/// </summary>
	void ExplosionAt(Vector3 pos, Vector3 direction, float force);

	/// <summary>
	/// The world point the explosion measures its distance and direction to.
	/// </summary>
	Vector3 GetCenterForExplosion();
}
