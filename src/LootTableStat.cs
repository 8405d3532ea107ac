/*
 * Serialized holder for the text lines CalculateStats writes per card.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LootTableStat {
    public List<string> lootPercentage;
}
