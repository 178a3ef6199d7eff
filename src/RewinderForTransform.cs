/*
 * Extends Rewinder so that each record captures the transform's world and local pose and scale,
 * the active flag, and optionally the parent. Restoring sets the active flag first, then applies
 * the transform data and passes the nested state down. Init must run before Save so the cached
 * transform exists.
 */
using UnityEngine;

[RequireComponent(typeof(Transform))]
public class RewinderForTransform : Rewinder {

  [Tooltip("Should the 'transform.parent' attribute also be recorded and rewound?")]
  public bool recordTransformParent = false;
  protected Transform affectedTransform;

  [Tooltip("Should the 'transform.gameObject.activeSelf' attribute also be recorded and rewound?")]
  public bool recordActiveSelf = true;

  /// <summary>
  /// Stored boxed in Record.State, so setState must receive this exact type for its casts to
  /// succeed.
  /// </summary>
  public struct RewinderTransformRecord {
    public bool IsActive;
    public TransformData TransformData;
    public object State;

    public RewinderTransformRecord(bool isActive, TransformData transformData, object state) {
      IsActive = isActive;
      TransformData = transformData;
      State = state;
    }
  }

  public override void Init() {
    if(!initialized) {
      // The transform is cached before base.Init sets initialized.
      affectedTransform = GetComponent<Transform>();
    }
    base.Init();
  }

  protected override object getState() {
    // With recordActiveSelf off, IsActive is stored as false but is never applied.
    RewinderTransformRecord record = new RewinderTransformRecord(recordActiveSelf ? affectedTransform.gameObject.activeSelf : false, CreateTransformDataFromTransform(affectedTransform, recordTransformParent), base.getState());
    return record;
  }

  protected override void setState(object state) {
    if(state != null) {
      // The active state is set before the pose is applied.
      if(recordActiveSelf) affectedTransform.gameObject.SetActive(((RewinderTransformRecord)state).IsActive);
      ApplyTransformDataToTransform(affectedTransform, ((RewinderTransformRecord)state).TransformData);
      //dont apply parent, since it might cause problems with in-editor transform. only necessary in rare cases.
      base.setState(((RewinderTransformRecord)state).State);
    }
  }

  public override void ResetRecords() {
    base.ResetRecords();
  }
}
