/*
 * Turns global 2D gravity to point along this object's right axis when a collider on a chosen
 * layer enters its trigger. It saves and restores the gravity vector for rewinding.
 */
using UnityEngine;

public class GravityChange : MonoBehaviour, ITrigger2DReceiver, IRewindable
{
    public LayerMask triggerLayers;
    public ParticleSystem ImpulseParticles = null;

    void ITrigger2DReceiver.OnCustomTriggerEnter2D(Trigger2D trigger, Collider2D other)
    {
        if (other.gameObject != null && ((triggerLayers.value & (1 << other.gameObject.layer)) != 0))
        {
            // Only the direction changes and the magnitude is kept. For an unscaled object rotated
            // 90 degrees, right points up, so gravity (0, -9.81) becomes (0, 9.81).
            Physics2D.gravity =
                 this.transform.TransformVector(Vector3.right) * Physics2D.gravity.magnitude;

            if (ImpulseParticles != null)
            {
                ImpulseParticles.Play();
            }
        }
    }

    void ITrigger2DReceiver.OnCustomTriggerExit2D(Trigger2D trigger, Collider2D other)
    {

    }


    void ITrigger2DReceiver.OnCustomTriggerStay2D(Trigger2D trigger, Collider2D other)
    {

    }

    object IRewindable.RewindGetState()
    {
        return Physics2D.gravity;
    }


    void IRewindable.RewindSetState(object state)
    {
        Physics2D.gravity = (Vector2)state;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
