/*
 * Card data for equipment: Type is always Equipment, and GetStatModifier scans statModifiers in
 * array order and returns the first modifier for the asked stat, or null when none matches.
 */
using UnityEngine;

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

	public StatModifier GetStatModifier(StatType statType) {
		foreach (StatModifier statModifier in statModifiers) {
			if (statModifier.statType == statType) {
				return statModifier;
			}
		}
		return null;
	}

}
