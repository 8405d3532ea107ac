/*
 * Saved money and card list; the player and shop inventories extend it.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class InventoryData : IData
{
	public int money;
	public List<CardData> cards = new List<CardData>();
}
