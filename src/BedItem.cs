/*
 * Using the bed, even when it is already used, fires the loot tutorial event, marks it used and
 * asks the game to sleep.
 */
using UnityEngine;

public class BedItem : ActiveItem
{
    protected override bool MoveNeeded
    {
        get
        {
            return true;
        }
    }

    protected override void Use()
    {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LootItem);
        base.Use();
        GameManager.Instance.TrySleep();
    }
}
