/*
 * Pairs a nested loot table with a weight or percent chance.
 */
using System;

[Serializable]
public class LootWeight : ItemWeight {
    public LootTableInfo loot;
}
