using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a trigger collider of the bike (the body's and each wheel's inner trigger) and tells
/// whether it touches a collider on the Ground, GroundColliding or Spikes layer.
/// </summary>
public class GroundTouchTrigger : MonoBehaviour
{
    /// <summary>
    /// True while at least one contact is inside. Settable, so Bike can restore it when rewinding.
    /// </summary>
    [HideInInspector]
    public bool IsTouching;

    /// <summary>
    /// The latest contact still inside, null when none.
    /// </summary>
    [HideInInspector]
    public Collider2D Other;

    /// <summary>
    /// True for one physics step after a contact changed IsTouching. Contacts arrive after the
    /// physics step; the change is handed on in the next FixedUpdate and cleared in the one after,
    /// so a reader in its own FixedUpdate sees it true once whichever runs first.
    /// </summary>
    public bool HasChanged
    {
        get
        {
            return hasChanged;
        }
    }

    protected List<Collider2D> contacts = new List<Collider2D>();
    protected bool hasChanged = false;
    protected bool changePending = false;

    void FixedUpdate()
    {
        hasChanged = changePending;
        changePending = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isGround(other))
        {
            if (!contacts.Contains(other))
            {
                contacts.Add(other);
            }
            if (!IsTouching)
            {
                changePending = true;
            }
            IsTouching = true;
            Other = other;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (isGround(other))
        {
            // IsTouching follows the contacts still inside, also after a rewind wrote it.
            contacts.Remove(other);
            bool touching = contacts.Count > 0;
            if (touching != IsTouching)
            {
                changePending = true;
            }
            IsTouching = touching;
            Other = touching ? contacts[contacts.Count - 1] : null;
        }
    }

    protected bool isGround(Collider2D other)
    {
        int layer = other.gameObject.layer;
        return layer == LayerMask.NameToLayer("Ground")
            || layer == LayerMask.NameToLayer("GroundColliding")
            || layer == LayerMask.NameToLayer("Spikes");
    }
}
