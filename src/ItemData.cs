/// <summary>
/// Saved state of an item in a room: prefab, sprite layer and variant, and spawn bookkeeping.
/// </summary>
[System.Serializable]
public class ItemData : IData
{
    public string prefabName;
    
    //Sprites
    public int orderInLayer;
    public bool isInverted;
    public int spriteNum;
    
    //Spawn timing
    public bool isUsed;
    public int spawnTurnNum;
    public bool putByPlayer;
}
