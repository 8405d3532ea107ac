/// <summary>
/// Player inventory, extended with one card slot per equipment position.
/// </summary>
[System.Serializable]
public class PlayerInventoryData : InventoryData
{
	//equipment
	public CardData weapon;
	public CardData armor;
	public CardData ring1;
	public CardData ring2;
	public CardData backpack;
	public CardData utility;
}
