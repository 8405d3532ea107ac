/// <summary>
/// Contexts an inventory view is used in, told apart by name here.
/// </summary>
public enum InventoryActionType
{
    Inventory,
    EndScreen,
    Shop,
    Battle,
    Roulette
}
