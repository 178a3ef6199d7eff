/*
 * Level item that disappears once its trigger fires. Its rewind record wraps the base trigger's
 * record together with the object's active flag, so a rewind can bring the item back.
 */
using UnityEngine;

public class ItemInLevel : TriggerInLevel
{
    public SpriteRenderer ItemSpriteRenderer = null;


    protected override void OnTrigger()
    {
        base.OnTrigger();
        // Runs the base trigger logic first, then hides the item.
        this.gameObject.SetActive(false);
    }


    public class RewindableItemInLevelRecord
    {
        public object TriggerRecord;
        public bool IsActive;

        public RewindableItemInLevelRecord(object triggerRecord, bool isActive)
        {
            this.TriggerRecord = triggerRecord;
            this.IsActive = isActive;
        }

        public override string ToString()
        {
            string result = " * RewindableItemInLevelRecord\n"
                + "    - RewindableTriggerInLevelRecord: " + TriggerRecord.ToString() + "\n"
                + "    - IsActive: " + IsActive + "\n";

            return result;
        }
    }

    public override void RewindSetState(object state)
    {
        ItemInLevel.RewindableItemInLevelRecord record
             = state as ItemInLevel.RewindableItemInLevelRecord;

        // state must be a RewindableItemInLevelRecord. The base trigger state is restored from the
        // wrapped record before the item is shown or hidden.
        base.RewindSetState(record.TriggerRecord);
        this.gameObject.SetActive(record.IsActive);
    }


    public override object RewindGetState()
    {
        return new RewindableItemInLevelRecord(
            base.RewindGetState(),
            this.gameObject.activeSelf
        );
    }
}
