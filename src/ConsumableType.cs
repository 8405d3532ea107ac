/// <summary>
/// Consumable kinds, named by a ConsumableCardInfo's consumableType field.
/// </summary>
public enum ConsumableType
{
    ActionPotion,
    Alcohol,
    Bandage,
    Berries,
    BlessingPotion,
    EnergyDrink,
    HealingPotion,
    Ladder,
    Map,
    Note,
    Seeds,
    Torch
}
