/// <summary>
/// Expected loot of one room on a level, by card and by card category, from Room.GetStat.
/// </summary>
[System.Serializable]
public class RoomStat
{
    public StrFloatDictionary lootNumber = new StrFloatDictionary();
    public StrFloatDictionary lootCategoryNumber = new StrFloatDictionary();
}
