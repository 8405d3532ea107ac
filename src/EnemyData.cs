/// <summary>
/// Saved enemy character state, plus the inventory it carries.
/// </summary>
[System.Serializable]
public class EnemyData : CharacterData
{
    public InventoryData inventory;
}
