/*
 * Base asset for cards that stores the id, art and base prices, and turns the base shop prices
 * into per-level prices by multiplying them with the game manager's inflation for that level.
 * Subclasses supply the card type and may override whether the card is usable in battle or on the
 * level.
 */
using System;
using UnityEngine;

/// <summary>
/// Card asset; id is the save and lookup key. Shop prices grow with the level's inflation.
/// </summary>
public abstract class CardInfo : ScriptableObject
{
    public string id;
    public Sprite image;
    public int recyclePrice;
    [SerializeField] private int shopSellPrice;
    [SerializeField] private int shopBuyPrice;
    public int stackSize = 1;
    public bool isStackable;

    public abstract CardType Type { get; }

    public virtual bool ForBattle
    {
        get { return false; }
    }

    public virtual bool ForLevel
    {
        get { return true; }
    }

    public int ShopSellPrice(int levelNum)
    {
        return InflatedPrice(shopSellPrice, levelNum);
    }

    public int ShopBuyPrice(int levelNum)
    {
        return InflatedPrice(shopBuyPrice, levelNum);
    }

    public string TitleLanguageKey
    {
        get { return "CARD_TITLE_" + id.ToUpper(); }
    }

    public string DescriptionLanguageKey
    {
        get { return "CARD_DESCRIPTION_" + id.ToUpper(); }
    }

    private int InflatedPrice(int price, int levelNum)
    {
        // Rounds half away from zero, so base 10 at inflation 1.25 gives 12.5, then 13.
        return (int)Math.Round(price * GameManager.Instance.CurrentInflation(levelNum), MidpointRounding.AwayFromZero);
    }
}
