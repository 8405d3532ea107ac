/// <summary>
/// Shop inventory, extended with its stock table and the level it belongs to.
/// </summary>
[System.Serializable]
public class ShopInventoryData : InventoryData
{
	public ShopTable shopTable;
	public int levelNum;
}
