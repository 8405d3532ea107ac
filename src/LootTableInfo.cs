/*
 * ScriptableObject loot table that mixes nested tables and single cards, each with a relative
 * weight. RandomLoot picks one entry in proportion to its weight and recurses into a nested table.
 * The stat methods walk the same structure, spreading a parent weight down to each card or card
 * category as a percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Loot table data")]
public class LootTableInfo : ScriptableObject {
	[SerializeField]
	private LootWeight[] lootTables;

	[SerializeField]
	private CardWeight[] cards;

	[SerializeField]
	private LootTableStat lootStat;

	public CardInfo RandomLoot {
		get
		{
			float weight = 0f;
			foreach (var item in lootTables)
			{
				weight += item.weight;
			}
			foreach (var item in cards)
			{
				weight += item.weight;
			}

			// The float Range includes its maximum; subtracting weights in turn finds the slot,
			// e.g. weights 2 and 3 with a roll of 4 skip the first (4 > 2, leaving 2) and pick the
			// second.
			float value = UnityEngine.Random.Range(0f, weight);

			foreach (var item in lootTables)
			{
				if (value <= item.weight)
				{
					if (item == null)
						return null;
					return item.loot.RandomLoot;
				}
				else
				{
					value -= item.weight;
				}
			}
			foreach (var item in cards)
			{
				if (value <= item.weight)
				{
					if (item == null)
						return null;
					return item.card;
				}
				else
				{
					value -= item.weight;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Weighted average of nested table values and card shop buy prices at that level, divided by
	/// the summed weights.
	/// </summary>
	public float GetLootValue (int levelNum) {
		float value = 0f;
		float totalWeight = 0f;
		foreach (var item in lootTables)
		{
			value += (item.loot.GetLootValue(levelNum) * item.weight);
			totalWeight += item.weight;
		}
		foreach (var item in cards)
		{
			value += (item.card.ShopBuyPrice(levelNum) * item.weight);
			totalWeight += item.weight;
		}
		return value /= totalWeight;
	}

	public void CalculateStats() {
		lootStat.lootPercentage.Clear();

		Dictionary<string, float> cardsPercentage = new Dictionary<string, float>();

		CalculateTableStat(ref cardsPercentage, 1f);

		foreach (var card in cardsPercentage)
		{
			lootStat.lootPercentage.Add(card.Value.ToString("0.#") + "% - " + card.Key);
		}
	}

	/// <summary>
	/// weight is the share of the parent roll that reaches this table; results are percentages
	/// keyed by card name and added to any existing entry, so a card reachable by two paths sums. A
	/// card of weight 1 out of a total of 4, in a table reached with weight 0.5, adds 1 * 100 * 0.5
	/// / 4 = 12.5%.
	/// </summary>
	public void CalculateTableStat (ref Dictionary<string, float> cardsPercentage, float weight) {
		float totalWeight = 0f;

		foreach (var item in lootTables)
		{
			totalWeight += item.weight;
		}
		foreach (var item in cards)
		{
			totalWeight += item.weight;
		}

		foreach (var item in lootTables)
		{
			item.loot.CalculateTableStat(ref cardsPercentage, item.weight / totalWeight * weight);
		}

		foreach (var item in cards)
		{
			if (cardsPercentage.ContainsKey(item.card.name))
				cardsPercentage[item.card.name] += item.weight * 100f * weight / totalWeight;
			else
				cardsPercentage.Add(item.card.name, item.weight * 100f * weight  / totalWeight);
		}
	}

	/// <summary>
	/// Spreads weight the same way as CalculateTableStat but keys by category: rooms and
	/// consumables by card type, equipment by its equipment type, and other card types are skipped.
	/// </summary>
	public void CalculateTableCategoryStat (ref Dictionary<string, float> cardsPercentage, float weight) {
		float totalWeight = 0f;

		foreach (var item in lootTables)
		{
			totalWeight += item.weight;
		}
		foreach (var item in cards)
		{
			totalWeight += item.weight;
		}

		foreach (var item in lootTables)
		{
			item.loot.CalculateTableCategoryStat(ref cardsPercentage, item.weight / totalWeight * weight);
		}

		foreach (var item in cards)
		{
			if (item.card.Type == CardType.Room)
			{
				if (cardsPercentage.ContainsKey(CardType.Room.ToString()))
					cardsPercentage[CardType.Room.ToString()] += item.weight * 100f * weight / totalWeight;
				else
					cardsPercentage.Add(CardType.Room.ToString(), item.weight * 100f * weight / totalWeight);
			}
			else if (item.card.Type == CardType.Equipment)
			{
				EquipmentCardInfo info = item.card as EquipmentCardInfo;

				if (cardsPercentage.ContainsKey(info.equipmentType.ToString()))
					cardsPercentage[info.equipmentType.ToString()] += item.weight * 100f * weight / totalWeight;
				else
					cardsPercentage.Add(info.equipmentType.ToString(), item.weight * 100f * weight / totalWeight);
			}
			else if (item.card.Type == CardType.Consumable)
			{
				if (cardsPercentage.ContainsKey(CardType.Consumable.ToString()))
					cardsPercentage[CardType.Consumable.ToString()] += item.weight * 100f * weight / totalWeight;
				else
					cardsPercentage.Add(CardType.Consumable.ToString(), item.weight * 100f * weight / totalWeight);
			}
		}
	}
}
