/*
 * Sways a grass sprite by tweening its local z rotation with Go tweens, and can set it on fire. A
 * bike or character entering the trigger below speed 45 starts a push tween. The push's tilt side
 * and size come from the entrant's velocity in the grass's local frame. While AutoMove is set,
 * Update keeps starting small idle sways. A push cancels a running sway, and a sway never starts
 * while either tween runs.
 */
using UnityEngine;

public class MovingGrass : MonoBehaviour
{
	public LayerMask bikeLayer;
	public LayerMask characterLayer;
	public LayerMask bikeExhaustLayer;
	
	[System.NonSerialized]
	public float AutoMoveAngle = 5;
	[System.NonSerialized]
	public float MinAngle = -70;
	[System.NonSerialized]
	public float MaxAngle = 70;
	public bool AutoMove;
	
	public ParticleSystem fireParticles;
	public ParticleSystem smokeParticles;
	
	protected AbstractGoTween _currentOnTriggerTween;
	protected AbstractGoTween _currentAutoTween;
	
	protected int _frameCounter;
	
	protected float likelihoodToCatchFire = 1;
	
	
	void Update( )
	{
		if(AutoMove)
		{
			// Auto sway starts from the second frame on; StartAutomaticMovement ignores calls
			// while a sway or push tween is still running.
			_frameCounter++;
			if(_frameCounter>1)
			{
				StartAutomaticMovement(AutoMoveAngle,Random.Range(1f,2f));
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) 
	{
		if (_currentOnTriggerTween == null)
		{
			// Layer-mask test: the mask bit for the collider's layer must be set. A collider on
			// both the bike and character layers reaches both branches, but the second
			// StartMovement call is skipped once the first has set _currentOnTriggerTween.
			if ( (bikeLayer.value & 1 << other.gameObject.layer) != 0 )
			{
				Bike bike = other.gameObject.transform.GetComponentInParent<Bike>();
				
				if(bike.Velocity < 45)
				{				
					Vector3 carVelocity = gameObject.transform.InverseTransformDirection(bike.VelocityVector);
				
					StartMovement(carVelocity);
				}
			}
			
			if ( (characterLayer.value & 1 << other.gameObject.layer) != 0 )
			{
				Character character = other.gameObject.transform.GetComponentInParent<Character>();
				
				if(character.Velocity < 45)
				{				
					Vector3 carVelocity = gameObject.transform.InverseTransformDirection(character.VelocityVector);
				
					StartMovement(carVelocity);
				}
			}
		}
			
		if(fireParticles!=null && smokeParticles != null && !smokeParticles.isPlaying && (bikeExhaustLayer.value & 1 << other.gameObject.layer) != 0 && Random.Range(0f,1f)<likelihoodToCatchFire)
		{
			Bike bike = other.gameObject.GetComponentInParent<Bike>();
			
			if(bike.Velocity<25)
			{
				fireParticles.gameObject.transform.rotation = Quaternion.Euler(-90,0, Random.Range(-30,30));
				
				Vector3 pos = fireParticles.gameObject.transform.localPosition;
				pos.y = Random.Range(0.348f,0.5f);
				fireParticles.gameObject.transform.localPosition = pos;
					
				fireParticles.startDelay = Random.Range(0f,0.3f);
						
				fireParticles.Play();
				smokeParticles.Play();
			}
		}
	}
	
	public void StartMovement(Vector2 direction)
	{
		// A push always stops a running idle sway first, even when the push itself is then
		// skipped.
		if(_currentAutoTween!=null)
		{
			Go.removeTween(_currentAutoTween);
			_currentAutoTween = null;
		}
		
		if (_currentOnTriggerTween == null)
		{
			float angle = 0;
			
			if(direction.x>0)
			{
				angle = Random.Range(MinAngle + Random.Range(-15,15),0);
			}
			else
			{
				angle = Random.Range(0,MaxAngle + Random.Range(-15,15));
			}
			
			// Scales the base angle by |x|/5, clamps it to ±80, then raises it to at least 40
			// degrees of lean. With a base of -30, x 10 gives -60, and x 1 gives -6, raised to
			// -40. With x 0 any base becomes 0, so there is no tilt.
			angle = Mathf.Clamp(angle * Mathf.Abs(direction.x/5),-80,80);
			
			if(angle<0)
			{
				angle = Mathf.Min(angle,-40);
			}
			
			if(angle>0)
			{
				angle = Mathf.Max(angle,40);
			}
			
			
			// The tilt starts at a tenth of the target. PingPong with 2 iterations swings out to
			// angle and back to this start.
			gameObject.transform.localEulerAngles = new Vector3(0,0,angle*0.1f);
			GoTweenConfig config = new GoTweenConfig().localRotation(new Vector3(0, 0, angle), false);
			
			
			config.easeType = GoEaseType.QuadInOut;
			
			config.loopType = GoLoopType.PingPong;
			config.iterations = 2;
			
			config.onComplete( ( e ) => { _currentOnTriggerTween = null; } );
			
			// Duration shrinks with speed, 0.5*(1-|x|/50): x 10 gives 0.4 s and x 25 gives 0.25 s.
			_currentOnTriggerTween = Go.to( gameObject.transform, 0.5f*(1-Mathf.Abs(direction.x)/50), config );
		}
	}
	
	public void StartAutomaticMovement(float angle, float duration)
	{
		if (_currentAutoTween == null && _currentOnTriggerTween == null)
		{
			GoTweenConfig config = new GoTweenConfig().localRotation(new Vector3(0, 0, angle), false);
			
			
			config.easeType = GoEaseType.QuadInOut;
			
			config.loopType = GoLoopType.PingPong;
			config.iterations = 2;
			
			config.onComplete( ( e ) => { _currentAutoTween = null; } );
			
			_currentAutoTween = Go.to( gameObject.transform, duration, config );
		}
	}
}
