/// <summary>
/// Card kinds; ConsumableCardInfo and EquipmentCardInfo report theirs through Type.
/// </summary>
public enum CardType
{
    Room,
    Consumable,
    Equipment,
    Item
}
