using System;
using UnityEngine;


//addentional class to make possible edition in inspector
[Serializable]
public class LootTableQuantity
{
    /// <summary>
    /// Compared as a percent chance.
    /// </summary>
    public int probability; // integer from 0 to 100
    public int minQuantity;
    public int maxQuantity;
    public LootTableInfo table;
}
