/*
 * Card data for consumables: Type is always Consumable, and usedInLevel and usedInBattle answer
 * ForLevel and ForBattle, so one card may serve in both places, in either one or in neither.
 */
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
