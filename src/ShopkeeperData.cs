/// <summary>
/// Saved shopkeeper character, paired with its shop inventory.
/// </summary>
[System.Serializable]
public class ShopkeeperData : CharacterData
{
    public ShopInventoryData inventory;
}
