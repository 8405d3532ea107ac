/*
 * Pairs one card with the inherited weight for loot table rolls.
 */
using System;

[Serializable]
public class CardWeight : ItemWeight {
	public CardInfo card;
}
