/*
 * Per-level tunable values: GetProperty returns the value of the first override whose level list
 * contains the requested level, or the default when none does. The closed, non-generic subclasses
 * give each value type its own serializable class for the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FloatLevelProperties : LevelProperties<LevelFloat, float>
{

}

[System.Serializable]
public class ItemProbabilityLevelProperties : LevelProperties<LevelItemProbability, ItemProbability[]>
{

}

[System.Serializable]
public class LevelFloat : LevelObject<float>
{

}

[System.Serializable]
public class LevelItemProbability : LevelObject<ItemProbability[]>
{

}

[System.Serializable]
public class LevelLoot : LevelObject<Loot>
{

}

[System.Serializable]
public class LevelObject<T>
{
    public int[] levelNums;
    public T value;

    /// <summary>
    /// A linear scan that returns false when no entry in levelNums equals the level.
    /// </summary>
    public bool HasLevel(int levelNum)
    {
        foreach (int n in levelNums)
        {
            if (levelNum == n)
            {
                return true;
            }
        }
        return false;
    }
}

[System.Serializable]
public class LevelProperties<T1, T2> where T1 : LevelObject<T2>
{
    [SerializeField]
    private T2 defaultValue;

    [SerializeField]
    private List<T1> overrideProperties;

    /// <summary>
    /// List order decides: with overrides {levels 2, 3 → 5} then {level 3 → 8}, level 3 gives 5 and
    /// level 4 gives the default.
    /// </summary>
    public T2 GetProperty(int levelNum)
    {
        foreach (T1 overrideProperty in overrideProperties)
        {
            if (overrideProperty.HasLevel(levelNum) == true)
            {
                return overrideProperty.value;
            }
        }
        return defaultValue;
    }
}

[System.Serializable]
public class LevelShopInfoWeight : LevelObject<ShopInfoWeight[]>
{

}

[System.Serializable]
public class LootLevelProperties : LevelProperties<LevelLoot, Loot>
{

}

[System.Serializable]
public class ShopInfoWeightLevelProperties : LevelProperties<LevelShopInfoWeight, ShopInfoWeight[]>
{

}
