using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A kind of shop: each entry stocks between its min and max cards from its table, with its percent
/// chance. The gold grows with the level's inflation, like the prices.
/// </summary>
[CreateAssetMenu(menuName = "Shop data")]
public class ShopInfo : ScriptableObject
{
    [SerializeField] private LootTableQuantity[] cards;
    [SerializeField] private int minGold;
    [SerializeField] private int maxGold;

    public IEnumerable<CardInfo> RandomCards()
    {
        List<CardInfo> result = new List<CardInfo>();
        foreach (LootTableQuantity entry in cards)
        {
            if (entry.probability > UnityEngine.Random.Range(0, 100))
            {
                int quantity = UnityEngine.Random.Range(entry.minQuantity, entry.maxQuantity + 1);
                for (int i = 0; i < quantity; i++)
                {
                    CardInfo card = entry.table.RandomLoot;
                    if (card != null)
                        result.Add(card);
                }
            }
        }
        return result;
    }

    public int RandomGold(int levelNumber)
    {
        return (int)Math.Round(UnityEngine.Random.Range(minGold, maxGold + 1) * GameManager.Instance.CurrentInflation(levelNumber), MidpointRounding.AwayFromZero);
    }
}
