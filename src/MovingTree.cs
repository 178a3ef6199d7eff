/*
 * Sways a tree when a body on the bike or character layer enters its 2D trigger, and can also sway
 * it once on its own right after it starts. Both sways are Go tweens of the local z rotation that
 * swing out to an angle and back with ping-pong and two iterations. Each tween field stays set
 * while its tween runs and is cleared in that tween's completion callback, which blocks a second
 * tween of the same kind. A trigger sway removes any running automatic sway and plays leaf
 * particles along the incoming direction.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MovingTree : MonoBehaviour
{
	public LayerMask bikeLayer;
	public LayerMask characterLayer;
	public ParticleSystem leafParticles;
	public bool AutoMove;
	 
	[NonSerialized]
	public float AutoMoveAngle = 5;
	[NonSerialized]
	public float MinAngle = -2;
	[NonSerialized]
	public float MaxAngle = 2;
	
	protected AbstractGoTween _currentOnTriggerTween;
	protected AbstractGoTween _currentAutoTween;
	protected int _frameCounter;
	
	private void Update()
	{
		// Counts frames so the automatic sway starts once, on the second Update; after that the
		// counter stays at 2 and this branch is skipped.
		if(AutoMove && _frameCounter < 2)
		{
			_frameCounter++;
			if(_frameCounter > 1)
			{
				StartAutomaticMovement(AutoMoveAngle, Random.Range(1f, 2f));
			}
		}
	}
	
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		if(_currentOnTriggerTween == null)
		{
			// True when the collider's layer bit is set in the mask.
			if(bikeLayer == (bikeLayer | (1 << other.gameObject.layer)))
			{
				var bike = other.gameObject.transform.GetComponentInParent<Bike>();
				if(bike.Velocity < 45)
				{			
					// Turns velocity into tree-local space, so direction.x is the sideways push
					// that picks the swing side and size.
					var direction = gameObject.transform.InverseTransformDirection(bike.VelocityVector);
					StartMovement(direction);
				}
			}
			if(characterLayer == (characterLayer | (1 << other.gameObject.layer)))
			{
				var character = other.gameObject.transform.GetComponentInParent<Character>();
				if(character.Velocity < 45)
				{			
					var direction = gameObject.transform.InverseTransformDirection(character.VelocityVector);
					StartMovement(direction);
				}
			}
		}
	
	}
	
	public void StartMovement(Vector2 direction)
	{
		if(leafParticles != null)
		{
			leafParticles.startSpeed = Mathf.Clamp(direction.magnitude, 1f, 10f);
			var rot = leafParticles.gameObject.transform.rotation;
			rot.SetLookRotation(new Vector3(direction.x, direction.y, 0).normalized, Vector3.up);
			leafParticles.gameObject.transform.rotation = rot;
			leafParticles.Play();
		}

		if(_currentAutoTween != null)
		{
			Go.removeTween(_currentAutoTween);
			_currentAutoTween = null;
		}
		if(_currentOnTriggerTween == null)
		{
			var angle = 0f;
			if(direction.x > 0)
			{
				// The integer Random.Range(-1, 1) gives -1 or 0, widening the limit by up to one.
				// Example: direction.x 15, MinAngle -2 and a draw of -1 give a range of -3 to 0,
				// and a pick of -2 times |15/15| stays -2.
				angle = Random.Range(MinAngle + Random.Range(-1, 1), 0);
			}
			else
			{
				angle = Random.Range(0, MaxAngle + Random.Range(-1, 1));
			}
			angle = Mathf.Clamp( angle * Mathf.Abs(direction.x / 15f), -3, 3);
			if(angle < 0)
			{
				// Keeps any nonzero swing at least one unit from rest.
				angle = Mathf.Min(angle, -1);
			}
			if(angle > 0)
			{
				angle = Mathf.Max(angle, 1);
			}
			
			var config = new GoTweenConfig()
	    	.localRotation(new Vector3(0f,0f,angle));
			config.easeType = GoEaseType.QuadInOut;
			config.loopType = GoLoopType.PingPong;
			config.iterations = 2;
			config.onComplete(e=>
			{
				_currentOnTriggerTween = null;
			});
			// Faster sideways hits give shorter legs: direction.x 25 gives 0.5 × (1 − 0.5) = 0.25
			// seconds.
			_currentOnTriggerTween = Go.to(gameObject.transform, 0.5f * (1f - Mathf.Abs(direction.x)/50f), config);
		}
	}
	
	public void StartAutomaticMovement(float angle, float duration)
	{
		if(_currentAutoTween == null)
		{
			var config = new GoTweenConfig()
	    	.localRotation(new Vector3(0f,0f,angle));
			config.easeType = GoEaseType.QuadInOut;
			config.loopType = GoLoopType.PingPong;
			config.iterations = 2;
			config.onComplete(e=>
			{
				_currentAutoTween = null;
			});
			_currentAutoTween = Go.to(gameObject.transform, duration, config);
		}
	}
}
