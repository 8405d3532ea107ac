/*
 * Enemy-side inventory that reports its type as Enemy and filters the shared card list by card
 * type and battle use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyInventory : Inventory
{
    public override void CreateSnapshot()
    {
        // Creates a fresh snapshot object each time, so the base method fills a new InventoryData
        // rather than a previous one.
        data = new InventoryData();
        base.CreateSnapshot();
    }
    
    public override InventoryType Type
    {
        get { return InventoryType.Enemy; }
    }

    public override List<Card> GetCards(InventoryFilter filter = null, bool sort = false)
    {
        List<Card> filteredCards = new List<Card>();

        foreach (Card card in cards)
        {
            // Without a filter every card is returned; with one, a card must match the filter's
            // type and, when forBattle is set, must also be usable in battle.
            if (filter == null)
                filteredCards.Add(card);
            else if (card.cardInfo.Type == filter.cardType
                     && (!filter.forBattle || card.cardInfo.ForBattle))
                filteredCards.Add(card);
        }

        return filteredCards;
    }
}
