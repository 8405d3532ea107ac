/*
 * Holds a card inventory shared by player and enemy kinds: a money balance plus a card list.
 * Stackable cards keep one entry with a quantity, while other cards are stored one entry per card.
 * Buying, selling and recycling change money and cards together. Snapshots copy the money and each
 * card's state into an InventoryData, which SetState later rebuilds from.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms.Impl;

[Serializable]
public class InventoryFilter
{
    public CardType cardType;
    public bool backpack, highlight, forBattle;

    public InventoryFilter(CardType type)
    {
        cardType = type;
    }
}

public abstract class Inventory : ISerializable
{
    /// <summary>
    /// Holds the last snapshot; subclasses must assign it before CreateSnapshot, which only fills
    /// it.
    /// </summary>
    protected InventoryData data;
    
    [UnityEngine.SerializeField] protected int money;
    [UnityEngine.SerializeField] protected List<Card> cards = new List<Card>();
    
    public abstract List<Card> GetCards(InventoryFilter filter = null, bool sort = false);

    public abstract InventoryType Type { get; }

    public IData GetState()
    {
        return data;
    }

    public virtual void SetState(IData data)
    {
        // Throws InvalidCastException for any other IData; money and cards are replaced, not
        // merged.
        InventoryData inventoryData = (InventoryData)data;

        this.money = inventoryData.money;

        this.cards.Clear();
        foreach (CardData cardData in inventoryData.cards)
        {
            Card card = new Card(cardData);
            this.cards.Add(card);
        }
    }

    public virtual void CreateSnapshot()
    {
        this.data.money = this.Money;

        foreach (Card card in this.cards)
        {
            card.CreateSnapshot();
            this.data.cards.Add((CardData)card.GetState());
        }
    }

    public int Money { get { return money; } }

    public int InventoryItemsCount(bool stackItems)
    {
        int itemsCount = 0;
        
        // Stacked counting rounds up to slots: quantity 7 with stackSize 3 gives 2 + 1 = 3, while
        // unstacked counting gives 7.
        foreach (Card card in cards)
            itemsCount += stackItems ? card.quantity / card.cardInfo.stackSize + (card.quantity % card.cardInfo.stackSize > 0 ? 1 : 0) : card.quantity;

        return itemsCount;
    }

    public int InventoryValue
    {
        get
        {
            int value = 0;
            
            // Adds the recycle price once per unit of quantity.
            foreach (Card card in cards)
                for (int i = 0; i < card.quantity; i++)
                    value += card.RecyclePrice;

            return value;
        }
    }

    public int RecycleInventory()
    {
        int totalValue = 0;

        foreach (Card card in cards)
        {
            for (int i = 0; i < card.quantity; i++)
                totalValue += card.RecyclePrice;
        }

        money += totalValue;

        // Every card is removed after its value has been credited.
        cards.Clear();

        return totalValue;
    }

    public void SellCard(Card card, int price)
    {
        RemoveCard(card);
        // The price is credited without checking that the card was in the inventory.
        money += price;
    }

    public void BuyCard(Card card, int price)
    {
        // Too little money leaves both money and cards unchanged, and raises no error.
        if (money < price)
            return;
        
        if (Type == InventoryType.Player)
            GameManager.Instance.eventsTracker.OnBoughtCardInShop(card.cardInfo, price);

        AddCard(card);
        money -= price;
    }

    protected Card GetCard(string id, List<Card> cardsInventory)
    {
        foreach (Card card in cardsInventory)
            if (id == card.cardInfo.id)
                return card;

        return null;
    }

    public Card AddCard(string id)
    {
        return AddCard(Spawner.Instance.GetCardInfo(id), cards);
    }

    public Card AddCard(CardInfo cardInfo)
    {
        return AddCard(cardInfo, cards);
    }

    public Card AddCard(Card card)
    {
        return AddCard(card, cards);
    }

    /// <summary>
    /// Stackable cards are merged by id and grow by one unit regardless of the given card's
    /// quantity, and the given instance itself is not stored. Non-stackable cards are stored as the
    /// exact instance passed, duplicates included.
    /// </summary>
    protected virtual Card AddCard(Card card, List<Card> cardsInventory)
    {
        if (card.cardInfo.isStackable)
        {
            Card inventoryCard = GetCard(card.cardInfo.id, cardsInventory);

            if (inventoryCard == null)
            {
                Card newCard = new Card(card.cardInfo, 1f);
                cardsInventory.Add(newCard);
                return newCard;
            }
            else
            {
                inventoryCard.quantity += 1;
                return inventoryCard;
            }
        }
        else
        {
            cardsInventory.Add(card);
            return card;
        }
    }

    protected Card AddCard(CardInfo cardInfo, List<Card> cardsInventory)
    {
        return AddCard(new Card(cardInfo, 1f), cardsInventory);
    }

    public Card GetCard(RoomType roomType)
    {
        // Only room cards are checked, so the cast to RoomCardInfo applies only to them.
        foreach (Card card in cards)
            if (card.cardInfo.Type == CardType.Room && roomType == ((RoomCardInfo)card.cardInfo).roomType)
                return card;

        return null;
    }
    
    public Card GetCard(string id)
    {
        foreach (Card card in cards)
            if (card.cardInfo.id == id)
                return card;

        return null;
    }

    public void RemoveCard(Card card)
    {
        RemoveCard(card, cards);
    }

    protected virtual void RemoveCard(Card card, List<Card> cardsInventory)
    {
        // A stack loses one unit; the last unit, or a non-stackable card, removes the whole entry.
        if (card.cardInfo.isStackable && card.quantity > 1)
            card.quantity--;
        else
            cardsInventory.Remove(card);
    }
}
