/*
 * Per-level loot configuration. RandomLoot and RandomGold defer to that level's entry in a
 * LootLevelProperties lookup. CalculateStats rebuilds lootStats with one LootStat per level, from
 * 1 to GameManager's MaxLevel. LootStat holds the computed summary numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LootStat
{
    public float lootValue;
    public float goldValue;
    public float totalValue;
    public string zeroLootChance;
    public List<string> lootPercentage;
    public StrFloatDictionary lootCategoryNumber;
    public StrFloatDictionary lootItemsNumber;
}


[CreateAssetMenu(menuName = "Loot data")]
public class LootInfo : ScriptableObject
{
    public List<LootStat> lootStats = new List<LootStat>();
    [SerializeField] private LootLevelProperties loot;

    public List<CardInfo> RandomLoot(int levelNum)
    {
        return loot.GetProperty(levelNum).RandomLoot;
    }
    
    public int RandomGold(int levelNum)
    {
        return loot.GetProperty(levelNum).RandomGold;
    }

    public void CalculateStats()
    {
        // The list is cleared first so repeated calls don't append duplicates. List index i holds
        // level i + 1.
        lootStats.Clear();
        for(int i=1; i<=GameManager.Instance.MaxLevel; i++)
        {
            lootStats.Add(loot.GetProperty(i).CalculateStats(i));
        }
    }
}
