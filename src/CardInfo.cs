using UnityEngine;

[CreateAssetMenu(menuName = "Consumable card data")]
public class ConsumableCardInfo : CardInfo {

	public SoundEntity useSound;
	public ConsumableType consumableType;
	public bool usedInLevel;
	public bool usedInBattle;

	public override CardType Type {
		get {
			return CardType.Consumable;
		}
	}

	/// <summary>
	/// Battle and level usability come straight from the two serialized flags, so a card can allow
	/// both or neither.
	/// </summary>
	public override bool ForBattle {
		get {
			return usedInBattle;
		}
	}

	public override bool ForLevel {
		get {
			return usedInLevel;
		}
	}

}

[CreateAssetMenu(menuName = "Equipment card data")]
public class EquipmentCardInfo : CardInfo {

	public StringSprites worldImages;
	public EquipmentType equipmentType;
	public bool isDurable;
	public float durabilityDamagePerUse;
	public StatModifier[] statModifiers;

	public override CardType Type {
		get {
			return CardType.Equipment;
		}
	}

	/// <summary>
	/// Returns the first modifier matching the type, or null when none matches; a duplicate type
	/// after the first is never returned.
	/// </summary>
	public StatModifier GetStatModifier(StatType statType) {
		foreach (StatModifier statModifier in statModifiers) {
			if (statModifier.statType == statType) {
				return statModifier;
			}
		}
		return null;
	}

}
