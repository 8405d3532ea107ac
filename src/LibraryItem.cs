/*
 * A one-time source of two skill points for the active player, also reported to the events
 * tracker.
 */
using UnityEngine;

public class LibraryItem : ActiveItem
{
    protected override void Use()
    {
        if (!isUsed)
        {
            base.Use();
            GameManager.Instance.ActivePlayer.SkillPoints += 2;
            GameManager.Instance.eventsTracker.OnGainSP(2);
        }
    }
}
