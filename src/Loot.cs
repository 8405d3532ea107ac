/*
 * Builds a drop from several loot tables, each rolled on its own percent chance, plus an optional
 * gold amount. It also works out expected values and drop statistics for a given level. Because
 * every entry in lootProbabilities is rolled independently, one drop can hold several cards or
 * none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Loot {
	[SerializeField]
	private LootWeight[] lootProbabilities;

	[SerializeField]
	private int minGold;
	[SerializeField]
	private int maxGold;
	[SerializeField]
	private int goldProbability;

	public List<CardInfo> RandomLoot {
		get
		{
			List<CardInfo> lootDrop = new List<CardInfo>();
			foreach (var item in lootProbabilities)
			{
				// Weight acts as a percent: the int cast truncates, so 30.7 becomes 30 and passes
				// when Range(0, 100) returns 0 to 29, a 30% chance.
				if ((int)item.weight > UnityEngine.Random.Range(0, 100))
				{
					var loot = item.loot.RandomLoot;
					if (loot != null)
						lootDrop.Add(loot);
				}
			}
			return lootDrop;
		}
	}

	public int RandomGold {
		get {
			if (UnityEngine.Random.Range(0, 100) >= goldProbability)
				return 0;
			// The int overload of Range excludes its upper bound, hence maxGold + 1 so that
			// maxGold itself can drop.
			return UnityEngine.Random.Range(minGold, maxGold + 1);
		}
	}

	private float GetLootValue (int levelNum) {
		float value = 0f;
		foreach (var item in lootProbabilities)
		{
			value += item.loot.GetLootValue(levelNum) * (item.weight / 100f);
		}
		return value;
	}

	public LootStat CalculateStats (int levelNum) {
		LootStat lootStat = new LootStat();

		lootStat.lootValue = GetLootValue(levelNum);
		// Expected gold is the midpoint of the range times the chance, e.g. 10 to 20 at 50% gives
		// 15 * 0.5 = 7.5.
		lootStat.goldValue = ((minGold + maxGold) / 2f) * (goldProbability / 100f);
		lootStat.totalValue = lootStat.goldValue + lootStat.lootValue;
		lootStat.zeroLootChance = CalculateZeroLootChance().ToString("0.#") + "%";

		List<string> lootPercentage = new List<string>();
		Dictionary<string, float> cardsPercentage = new Dictionary<string, float>();
		Dictionary<string, float> cardsCategoryPercentage = new Dictionary<string, float>();

		lootStat.lootItemsNumber = new StrFloatDictionary();
		lootStat.lootCategoryNumber = new StrFloatDictionary();

		foreach (var item in lootProbabilities)
		{
			cardsPercentage.Clear();
			cardsCategoryPercentage.Clear();

			item.loot.CalculateTableStat(ref cardsPercentage, item.weight / 100f);
			item.loot.CalculateTableCategoryStat(ref cardsCategoryPercentage, item.weight / 100f);

			foreach (var card in cardsPercentage)
			{
				lootPercentage.Add(card.Key + " - " + card.Value.ToString("0.#") + "%");

				// Percentages become expected counts rounded to three decimals and summed per card
				// across all tables.
				lootStat.lootItemsNumber.AddToKey(card.Key, (float)Math.Round(card.Value * 0.01, 3, MidpointRounding.AwayFromZero));
			}

			foreach (var category in cardsCategoryPercentage)
			{
				lootStat.lootCategoryNumber.AddToKey(category.Key, (float)Math.Round(category.Value * 0.01, 3, MidpointRounding.AwayFromZero));
			}
		}

		lootPercentage.Sort();
		lootStat.lootPercentage = lootPercentage;

		return lootStat;
	}

	/// <summary>
	/// Chance that every independent roll fails: weights 50 and 20 give 0.5 * 0.8 = 0.4, returned
	/// as 40. Element 0 is read directly, so at least one entry is needed.
	/// </summary>
	private float CalculateZeroLootChance() {
		float zeroLootChance = (100 - lootProbabilities[0].weight) / 100f;

		for (int i = 1; i < lootProbabilities.Length; i++)
		{
			zeroLootChance *= (100 - lootProbabilities[i].weight) / 100f;
		}

		return zeroLootChance * 100f;
	}
}
