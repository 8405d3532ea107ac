/*
 * Holds a shop's cards and its price table. ShopTable gives each card id a buy modifier and a sell
 * modifier between 0.8 and 1.2, drawn the first time the id is asked for and then kept in the
 * table. The table is saved with the inventory, so prices stay the same across loads.
 * ShopInventory fills itself from a ShopInfo, prices cards from the level number and those
 * modifiers, and can pick out up to two cards for highlighting by walking the table in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ShopTable
{
    [Serializable]
    public class ShopItem
    {
        public string id;
        public float shopBuyModifier;
        public float shopSellModifier;
    }

    public List<ShopItem> items = new List<ShopItem>();

    public float GetShopBuyModifier(string id)
    {
        foreach (ShopItem item in items)
        {
            if (item.id == id)
                return item.shopBuyModifier;
        }
        return GenerateItem(id).shopBuyModifier;
    }

    public float GetShopSellModifier(string id)
    {
        foreach (ShopItem item in items)
        {
            if (item.id == id)
                return item.shopSellModifier;
        }
        return GenerateItem(id).shopSellModifier;
    }

    private ShopItem GenerateItem(string id)
    {
        ShopItem item = new ShopItem();
        item.id = id;
        item.shopSellModifier = UnityEngine.Random.Range(0.8f, 1.2f);
        item.shopBuyModifier = UnityEngine.Random.Range(0.8f, 1.2f);
        items.Add(item);
        // Keeps entries in ascending order of sell modifier, which is the order the highlight
        // filter walks.
        items.Sort((a, b) => a.shopSellModifier.CompareTo(b.shopSellModifier));
        return item;
    }
}

public class ShopInventory : Inventory
{
    int levelNum;
    ShopTable shopTable = new ShopTable();

    public ShopInventory()
    {
    }

    public override void SetState(IData data)
    {
        base.SetState(data);
        ShopInventoryData shopInventoryData = (ShopInventoryData)data;
        this.data = shopInventoryData;
        levelNum = shopInventoryData.levelNum;
        shopTable = shopInventoryData.shopTable;
    }

    public override void CreateSnapshot()
    {
        ShopInventoryData data = new ShopInventoryData();
        data.shopTable = shopTable;
        data.levelNum = levelNum;
        this.data = data;
        base.CreateSnapshot();
    }

    public override InventoryType Type
    {
        get
        {
            return InventoryType.Shop;
        }
    }

    public override List<Card> GetCards(InventoryFilter filter = null, bool sort = false)
    {
        List<Card> list = new List<Card>();
        if (filter == null)
        {
            list.AddRange(cards);
        }
        else if (filter.highlight)
        {
            // Takes the first two table entries whose id has a card in stock; ids with no card are
            // skipped, so fewer than two cards may come back.
            int highlightsLeft = 2;
            foreach (var item in shopTable.items)
            {
                Card card = GetCard(item.id, cards);
                if (card != null)
                {
                    highlightsLeft--;
                    list.Add(card);
                    if (highlightsLeft == 0)
                        break;
                }
            }
        }
        else
        {
            foreach (Card card in cards)
            {
                if (card.cardInfo.Type == filter.cardType)
                {
                    list.Add(card);
                }
            }
        }
        if (sort)
        {
            list.Sort();
        }
        return list;
    }

    public void Generate(ShopInfo shopInfo, int levelNumber)
    {
        foreach (CardInfo cardInfo in shopInfo.RandomCards())
        {
            AddCard(cardInfo);
        }
        levelNum = levelNumber;
        money = shopInfo.RandomGold(levelNumber);
    }

    public int GetShopSellPrice(Card card)
    {
        // The sell price is at least the buy price plus one. Example: a base sell price of 100
        // with modifier 1.1 and no Trader skill gives 110; with a buy price of 45 the floor is 46,
        // so 110 stands. The Trader skill cuts the sell price by 15%.
        return Mathf.Max((int)(card.ShopSellPrice(levelNum) * shopTable.GetShopSellModifier(card.cardInfo.id) * (GameManager.Instance.ActivePlayer.HasSkill(SkillType.Trader) ? 0.85f : 1f)), GetShopBuyPrice(card) + 1);
    }

    public int GetShopBuyPrice(Card card)
    {
        // The buy price is at least the recycle price plus one, and the Trader skill raises it by
        // 15%.
        return Mathf.Max(card.RecyclePrice + 1, (int)(card.ShopBuyPrice(levelNum) * shopTable.GetShopBuyModifier(card.cardInfo.id) * (GameManager.Instance.ActivePlayer.HasSkill(SkillType.Trader) ? 1.15f : 1f)));
    }
}
