/*
 * Extends Rewinder so that recorded state comes from an inspector-assigned script implementing
 * IRewindable, and getState and setState delegate to that script. If the assigned component does
 * not implement the interface, records hold null states and restores do nothing.
 */
using UnityEngine;

public class RewinderForScript : Rewinder {

  [Tooltip("Needs to have a script with IRewindable interface, otherwise it´s ignored.")]
  public MonoBehaviour IRewindable;

  protected IRewindable affectedScript;

  public override void Init() {
    // The script is resolved only on the first Init, before base.Init sets initialized.
    if(!initialized && IRewindable != null && IRewindable is IRewindable) {
      affectedScript = IRewindable as IRewindable;
    }
    base.Init();
  }

  protected override object getState() {
    object state = null;
    if(affectedScript != null) state = affectedScript.RewindGetState();
    return state;
  }

  protected override void setState(object state) {
    if(state != null && affectedScript != null) {
      affectedScript.RewindSetState(state);
    }
  }
}
