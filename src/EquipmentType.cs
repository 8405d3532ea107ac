/// <summary>
/// UIInventory picks the empty-slot sprite by (int)EquipmentType, so the order is fixed.
/// </summary>
public enum EquipmentType
{
    Weapon,
    Armor,
    Ring,
    Backpack,
    Utility
}
