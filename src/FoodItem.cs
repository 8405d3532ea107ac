/*
 * Food that, on its first use only, fires the loot tutorial event, adds foodAmount to the active
 * player's Hunger and reports the meal to the events tracker.
 */
using UnityEngine;

public class FoodItem : ActiveItem
{
    public override bool IsFood
    {
        get
        {
            return true;
        }
    }

    [SerializeField]
    float foodAmount = 0;

    protected override void Use()
    {
        if (!isUsed)
        {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LootItem);
            base.Use();
            GameManager.Instance.ActivePlayer.Hunger += foodAmount;
            GameManager.Instance.eventsTracker.OnFoodConsumed();
        }
    }
}
