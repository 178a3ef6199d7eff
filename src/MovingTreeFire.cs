/*
 * Plays a tree's fire particles when a bike-exhaust-layer collider enters its trigger, a random
 * roll passes and the bike moves slower than 30.
 */
using UnityEngine;

public class MovingTreeFire : MonoBehaviour 
{
	public LayerMask bikeExhaustLayer;
	
	public ParticleSystem fireParticles;
	
	protected float likelihoodToCatchFire = 1;
	

	void OnTriggerEnter2D(Collider2D other) 
	{	
		if( (bikeExhaustLayer.value & 1 << other.gameObject.layer) != 0 
			&& fireParticles != null 
			&& !fireParticles.isPlaying
			&& Random.Range(0f,1f)<likelihoodToCatchFire)
		{
			Bike bike = other.gameObject.GetComponentInParent<Bike>();
			
			if(bike.Velocity<30)
			{				
				fireParticles.Play();
			}
		}
	}
}
