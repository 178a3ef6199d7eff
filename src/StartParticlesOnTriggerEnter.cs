/*
 * Starts the listed particle systems when a collider on any listed layer enters this trigger.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class StartParticlesOnTriggerEnter : MonoBehaviour
{
	public LayerMask[]		triggeringLayers;
	public ParticleSystem[] particleSystems;
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		bool triggerActivated = false;
		foreach (LayerMask current in triggeringLayers)
		{
			// Shifting 1 by the layer index picks that layer's bit, so layer 3 tests mask bit
			// value 8.
			if ((current.value & (1 << other.gameObject.layer)) != 0)
			{
				triggerActivated = true;
				break;
			}
		}
		
		if (triggerActivated)
		{
			foreach (ParticleSystem current in particleSystems)
			{
				if (!current.isPlaying)
				{
					current.Play();
				}
			}
		}
	}
}
