using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class that records timestamped states and restores the nearest one. Subclasses override
/// getState and setState to decide what a state contains.
/// </summary>
public class Rewinder : MonoBehaviour {

  public class Record {
    public int TimeInMillisec;
    public object State; //you may derive this class to use a custom class to keep records (containing more specified data) and cast into your own record class after Record was read with GetRecord(x)

    //constructor for the base record (seconds and state)
    public Record(int timeInMillisec, object state) {
      TimeInMillisec = timeInMillisec;
      State = state;
    }
  }

  /// <summary>
  /// Save times are expected to increase. Save only checks records[0] before trimming, and
  /// GetFirstRecord and GetLastRecord rely on list order.
  /// </summary>
  protected List<Record> records;
  protected bool initialized = false;

  /// <summary>
  /// NonSerialized, so the inspector never sets it. It stays 10 s unless changed from code.
  /// </summary>
  [System.NonSerialized]
  public float MaxRecordAgeInSec = 10.0f;


  //INIT----------------
  //-Records will be saved within the given Max Record Age
  //-Initially, rewind can only go back the time the object was recorded first
  public virtual void Init() {
    if(!initialized) {
      initialized = true;
      records = new List<Record>();
    }
  }

  //SAVE----------------
  //you can save records after you initialized
  //-the difference between timeInMillisec of the record with the greatest timeInMillisec and the given timeInMillisec defines how much time we can rewind
  //-count the framerate of a game to find out how many records could be saves for 1 second of gameplay
  //-Time Scale must be considered if physics are involved inside the object
  public virtual void Save(int timeInMillisec) {
    if(initialized) {
      // After adding, records older than the max age relative to this time are dropped. For
      // example, at time 15000 with 10 s, the cutoff is 5000, and records below 5000 are removed.
      records.Add(new Record(timeInMillisec, getState()));
      //delete records that are too old
      if(records[0].TimeInMillisec < timeInMillisec - Mathf.RoundToInt(MaxRecordAgeInSec * 1000)) RemoveAllRecordsBefore(timeInMillisec - Mathf.RoundToInt(MaxRecordAgeInSec * 1000));
    }
  }
  protected virtual object getState() {
    return null;
  }

  //RESTORE----------------
  //you can restore a state after you initialized and saved records
  //-if the specified time was not saved, the nearest record is taken
  public virtual void Restore(int timeInMillisec) {
    // With no records, Restore does nothing.
    if(initialized && records.Count > 0) {
      Record record = GetRecord(timeInMillisec);
      if(record != null) setState(GetRecord(timeInMillisec).State);
    }
  }
  protected virtual void setState(object state) {}

  //RESET----------------
  //Deletes all records already recorded
  public virtual void ResetRecords() {
    if(initialized) {
      records.Clear();
    }
  }

  //GET/SET--------------
  public Record GetRecord(int timeInMillisec) {
    if(initialized) {
      Record closestRecord = null;
      // Records more than 999999 ms from the requested time are never matched, so the result is
      // null. On equal distance, the earlier record in the list wins because of the strict <.
      int distance = 999999;
      int tempDistance = 0;

      //find the closest matching record and return it
      foreach(Record record in records) {
        tempDistance = Mathf.Abs(record.TimeInMillisec - timeInMillisec);
        if(tempDistance < distance) {
          distance = tempDistance;
          closestRecord = record;
        }
      }
      return closestRecord;
    }
    return null;
  }

  public Record GetFirstRecord() {
    if(initialized && records.Count > 0) {
      return records[0];
    }
    return null;
  }
  public Record GetLastRecord() {
    if(initialized && records.Count > 0) {
      return records[records.Count - 1];
    }
    return null;
  }

  public List<Record> GetAllRecords() {
    if(initialized) {
      // Returns the internal list itself, so changes to it alter the stored records.
      return records;
    }
    return null;
  }

  //deletes all records that have a time inferior to the given time
  public void RemoveAllRecordsBefore(int timeInMillisec) {
    if(initialized) {
      // Strict <, so a record exactly at the given time is kept.
      records.RemoveAll(record => record.TimeInMillisec < timeInMillisec);
    }
  }

  //deletes all records that have a time superior to the given time
  public void RemoveAllRecordsAfter(int timeInMillisec) {
    if(initialized) {
      records.RemoveAll(record => record.TimeInMillisec > timeInMillisec);
    }
  }



  //Helper Methods------------------

  public struct TransformData {
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 localPosition;
    public Vector3 localScale;
    public Quaternion localRotation;
    public Transform parent;
  }

  public static TransformData CreateTransformDataFromTransform(Transform transform, bool getParent = false) {
    TransformData transformData = new TransformData();
    transformData.position = transform.position;
    transformData.localPosition = transform.localPosition;
    transformData.rotation = transform.rotation;
    transformData.localRotation = transform.localRotation;
    transformData.localScale = transform.localScale;

    if(getParent) transformData.parent = transform.parent;

    return transformData;
  }
  public static void ApplyTransformDataToTransform(Transform transform, TransformData transformData, bool setParent = false) {
    // The parent is set before the pose so the local values below are relative to the new parent.
    if(setParent) transform.parent = transformData.parent;

    transform.position = transformData.position;
    // Local position and rotation are assigned after the world values, so the local values decide
    // the final pose.
    transform.localPosition = transformData.localPosition;
    transform.rotation = transformData.rotation;
    transform.localRotation = transformData.localRotation;
    transform.localScale = transformData.localScale;
  }

  public override string ToString() {
    string value = "Rewinder (" + this.name + "):\n";
    if(records != null && records.Count > 0) {
      foreach(Record record in records) {
        value += " Record (time: " + record.TimeInMillisec + "):\n";
        if(record.State != null) value += record.State.ToString();
      }
    }

    return value;
  }

}
