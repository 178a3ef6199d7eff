/*
 * Extends Rewinder so that each saved record captures a Rigidbody2D's velocity, inertia, rotation,
 * angular velocity, simulated flag and kinematic flag, and restoring writes them back. Init must
 * run before Save so the body is cached when getState reads it. Inertia and rotation are always
 * recorded but applied only when their flags are set.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RewinderForRigidBody2D : Rewinder {

  public bool RecordInertia = false;
  public bool RecordRotation = false;

  protected Rigidbody2D affectedRigidbody;

  public override void Init() {
    if(!initialized) {
      // The body is cached before base.Init runs, because base.Init sets initialized and would
      // make this guard skip the caching.
      affectedRigidbody = GetComponent<Rigidbody2D>();
    }
    base.Init();
  }

  protected override object getState() {
    // The base state is null here and is kept in State only to pass down the chain.
    RewinderRigidBody2DRecord record = new RewinderRigidBody2DRecord(affectedRigidbody.velocity, affectedRigidbody.inertia, affectedRigidbody.rotation, affectedRigidbody.angularVelocity, affectedRigidbody.simulated, affectedRigidbody.isKinematic, base.getState());
    return record;
  }

  protected override void setState(object state) {
    if(state != null) {
      // The cast assumes the object was produced by this class's getState.
      resetPhysics(affectedRigidbody, (RewinderRigidBody2DRecord)state);
      base.setState(state);
    }
  }

  //Physics must be deactivated while rewinding, otherwise bodies will interfere
  //after rewinding, their velocity is added to their new position
  protected void resetPhysics(Rigidbody2D rigidBody, RewinderRigidBody2DRecord record) {
    // A body recorded as not simulated is turned off before any values are written.
    if(!record.Simulated) rigidBody.simulated = false;

    rigidBody.velocity = record.Velocity;
    if(RecordInertia) rigidBody.inertia = record.Inertia;
    if(RecordRotation) rigidBody.rotation = record.Rotation;
    rigidBody.angularVelocity = record.AngularVelocity;
    rigidBody.isKinematic = record.IsKinematic;

    // A body recorded as simulated is turned back on only after its restored velocity and flags
    // are in place.
    if(record.Simulated) rigidBody.simulated = true;
  }

  public override void ResetRecords() {
    base.ResetRecords();
  }

  public class RewinderRigidBody2DRecord {
    public Vector2 Velocity;
    public float Inertia;
    public float Rotation;
    public float AngularVelocity;
    public bool Simulated;
    public bool IsKinematic;
    public object State;

    public RewinderRigidBody2DRecord(Vector2 velocity, float inertia, float rotation, float angularVelocity, bool simulated, bool isKinematic, object state) {
      Velocity = velocity;
      Inertia = inertia;
      Rotation = rotation;
      AngularVelocity = angularVelocity;
      Simulated = simulated;
      IsKinematic = isKinematic;
      State = state;
    }

    public override string ToString() {
      return " * RewinderRigidBody2DRecord\n    - Velocity: (" + Velocity.x + "/" + Velocity.y + ")\n    - Inertia: " + Inertia + "\n    - Rotation: " + Rotation + "\n    - AngularVelocity: " + AngularVelocity + "\n    - Simulated: " + (Simulated ? "true" : "false") + "\n    - IsKinematic: " + (IsKinematic ? "true" : "false") + "\n";
    }
  }
}
