/*
 * Records whether this trigger touches a collider on the Ground, GroundColliding or Spikes layer
 * and keeps the last such collider in Other, which Reset clears.
 */
using UnityEngine;

public class GameOverTrigger : MonoBehaviour
{
    [HideInInspector]
    public bool IsTouching;

    [HideInInspector]
    public Collider2D Other;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject != null)
        {
            if (
                   (other.gameObject.layer == LayerMask.NameToLayer("Ground"))
                || (other.gameObject.layer == LayerMask.NameToLayer("GroundColliding"))
                || (other.gameObject.layer == LayerMask.NameToLayer("Spikes"))
                )
            {
                Other = other;
                IsTouching = true;
            }
        }
    }

    /// <summary>
    /// Any exiting collider clears the flag, even one on another layer, while Other is kept.
    /// </summary>
    void OnTriggerExit2D()
    {
        IsTouching = false;
    }

    public void Reset()
    {
        IsTouching = false;
        Other = null;
    }
}
