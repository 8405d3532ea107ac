/*
 * Represents a stack of one card kind with a quantity and a durability, and saves and loads them
 * through a CardData record. CreateSnapshot copies the live fields into that record, so it must
 * run before GetState is read for saving. SetState does the reverse and looks up the card info by
 * id. CompareTo orders cards for sorting, the price members scale by durability for durable
 * equipment, and Use applies consumables or opens the room screen.
 */
using UnityEngine;

[System.Serializable]
public class Card : ISerializable, System.IComparable<Card>
{
    public int quantity;
    public CardInfo cardInfo;

    /// <summary>
    /// Snapshot record returned by GetState; it only reflects the live fields after CreateSnapshot
    /// has run.
    /// </summary>
    protected CardData data = new CardData();

    public float durability = 1f;
    
    public Card(CardInfo cardInfo, float durability = 1f)
    {
        this.cardInfo = cardInfo;
        this.durability = durability;
        quantity = 1;
    }

    private Card() { }

    public Card(CardData data)
    {
        SetState(data);
    }

    public IData GetState()
    {
        return data;
    }

    /// <summary>
    /// Load state from CardData
    /// </summary>
    /// <param name="data">Correct type to get data from</param>
    public void SetState(IData data)
    {
        // The cast throws if given another IData type, and the passed record is kept and reused by
        // later snapshots.
        this.data = (CardData) data;
        quantity = this.data.quantity;
        durability = this.data.durability;
        cardInfo = Spawner.Instance.GetCardInfo(this.data.id);
    }

    public void CreateSnapshot()
    {
        data.quantity = quantity;
        data.durability = durability;
        data.id = cardInfo.id;
    }

    public int CompareTo(Card other)
    {
        int typeRank = cardInfo.Type == CardType.Equipment ? 3 : cardInfo.Type == CardType.Item ? 2 : 1;
        int otherTypeRank = other.cardInfo.Type == CardType.Equipment ? 3 : other.cardInfo.Type == CardType.Item ? 2 : 1;
        // Higher rank sorts first: Equipment is 3, Item is 2 and anything else is 1. Ties go to
        // the higher recyclePrice, then to ascending id; an Equipment card against an Item returns
        // 2 - 3 = -1.
        if (typeRank - otherTypeRank == 0)
        {
            if (other.cardInfo.recyclePrice - cardInfo.recyclePrice != 0)
            {
                return other.cardInfo.recyclePrice - cardInfo.recyclePrice;
            }
            return cardInfo.id.CompareTo(other.cardInfo.id);
        }

        return otherTypeRank - typeRank;
    }

    public int RecyclePrice
    {
        get
        {
            if (cardInfo.Type != CardType.Equipment || !((EquipmentCardInfo) cardInfo).isDurable)
            {
                return cardInfo.recyclePrice;
            }
            // The cast truncates, so a price of 50 at durability 0.75 gives 37.
            return (int) (cardInfo.recyclePrice * durability);
        }
    }

    public int ShopSellPrice(int levelNum)
    {
        if (cardInfo.Type != CardType.Equipment || !((EquipmentCardInfo) cardInfo).isDurable)
        {
            return cardInfo.ShopSellPrice(levelNum);
        }
        return (int) (cardInfo.ShopSellPrice(levelNum) * durability);
    }

    public int ShopBuyPrice(int levelNum)
    {
        if (cardInfo.Type != CardType.Equipment || !((EquipmentCardInfo) cardInfo).isDurable)
        {
            return cardInfo.ShopBuyPrice(levelNum);
        }
        return (int) (cardInfo.ShopBuyPrice(levelNum) * durability);
    }

    /// <summary>
    /// Returns true only when a consumable was used and removed from the inventory.
    /// </summary>
    public bool Use(Room room)
    {
        if (cardInfo.Type == CardType.Consumable)
        {
            if (Spawner.ConsumableAction((ConsumableCardInfo)cardInfo, GameManager.Instance.ActivePlayer, false))
            {
                // A consumable is removed only when its action succeeds. Room cards open the room
                // UI and return false, so the caller keeps the card.
                GameManager.Instance.ActivePlayer.inventory.RemoveCard(this);
                return true;
            }
        }
        else if (cardInfo.Type == CardType.Room)
        {
            UIManager.Instance.ToggleRoomTransform(true, room, this);
        }

        return false;
    }

}
