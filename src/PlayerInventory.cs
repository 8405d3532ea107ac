/*
 * Keeps the player's cards in three places: the main card list from the base inventory, a backpack
 * list, and six equipment slots. Equipping removes a card from the main list, and unequipping adds
 * it back. Every add or remove through the overridden AddCard and RemoveCard fires the change
 * callback given at construction. Before a snapshot the backpack is emptied into the main list, so
 * saved data holds only that list and the slots, and SetState rebuilds the slots as new Card
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory : Inventory
{
    private Player player;
    private System.Action<Card> onInventoryChangedAction;

    public PlayerInventory(System.Action<Card> onInventoryChangedAction, Player player)
    {
        this.player = player;
        this.onInventoryChangedAction = onInventoryChangedAction;
    }

    private PlayerInventory()
    {
    }

    /// <summary>
    /// Sum of the recycle prices of the filled slots; empty slots add nothing.
    /// </summary>
    public int EquipmentValue
    {
        get
        {
            int result = 0;
            Card[] equipment = GetEquipment();
            foreach (Card card in equipment)
            {
                if (card != null)
                {
                    result += card.RecyclePrice;
                }
            }
            return result;
        }
    }

    public void GiveMoney(int value)
    {
        money += value;
    }
    
    //backpack

    private List<Card> backpackCards = new List<Card>();
    /// <summary>
    /// The capacity stat is truncated, so 7.9 gives 7.
    /// </summary>
    public int BackpackCapacity
    {
        get
        {
            return (int)player.GetStat(StatType.Capacity);
        }
    }

    public int BackpackItemsCount(bool stackItems = false)
    {
        int result = 0;
        foreach (Card card in backpackCards)
        {
            // With stackItems the result is a count of stacks, quantity divided by stack size and
            // rounded up: 7 cards with stack size 3 count as 3, and without stackItems they count
            // as 7. Stack size must be positive here.
            result += stackItems ? (card.quantity / card.cardInfo.stackSize) + (card.quantity % card.cardInfo.stackSize > 0 ? 1 : 0) : card.quantity;
        }
        return result;
    }

    //equipment

    private Card weapon;
    private Card armor;
    private Card ring1;
    private Card ring2;
    private Card backpack;
    private Card utility;

    /// <summary>
    /// Returns only the bonus on top of statValue, not the new total. Flat modifiers go to the
    /// front of the list and multipliers to the back, so every flat bonus applies first and each
    /// multiplier then scales the base plus everything added so far. Example: base 10 with a +2
    /// ring and a 1.5 multiplier gives 2, then (10 + 2) × 0.5 = 6, for a bonus of 8; a further 1.2
    /// multiplier would add (10 + 8) × 0.2 = 3.6.
    /// </summary>
    public float GetEquipmentBonus(float statValue, StatType statType)
    {
        float result = 0;
        List<StatModifier> statModifiers = new List<StatModifier>();

        foreach (Card card in GetEquipment())
        {
            if (card != null)
            {
                // Every filled slot is assumed to hold an equipment card for this cast.
                StatModifier statModifier = ((EquipmentCardInfo)card.cardInfo).GetStatModifier(statType);
                if (statModifier != null)
                {
                    if (statModifier.isMultiplier)
                    {
                        statModifiers.Add(statModifier);
                    }
                    else
                    {
                        statModifiers.Insert(0, statModifier);
                    }
                }
            }
        }
        foreach (StatModifier statModifier in statModifiers)
        {
            if (statModifier.isMultiplier)
            {
                result += (statValue + result) * (statModifier.value - 1);
            }
            else
            {
                result += statModifier.value;
            }
        }

        return result;
    }

    public Card[] GetEquipment()
    {
        // Builds a new array on each call, in a fixed order, with null for each empty slot.
        return new Card[] { weapon, armor, ring1, ring2, backpack, utility };
    }

    public Card[] GetEquipment(EquipmentType type)
    {
        switch (type)
        {
            case EquipmentType.Armor: return new Card[] { armor };
            case EquipmentType.Backpack: return new Card[] { backpack };
            case EquipmentType.Ring: return new Card[] { ring1, ring2 };
            case EquipmentType.Utility: return new Card[] { utility };
            case EquipmentType.Weapon: return new Card[] { weapon };
        }
        // Types not listed in the switch give null rather than an empty array.
        return null;
    }

    public bool IsEquipped (Card card)
    {
        if (card == null) return false;
        if (weapon == card) return true;
        if (armor == card) return true;
        if (ring1 == card) return true;
        if (ring2 == card) return true;
        if (backpack == card) return true;
        if (utility == card) return true;
        return false;
    }

    /// <summary>
    /// Matches any equipped card that shares this card info, whereas the overload above matches the
    /// card itself.
    /// </summary>
    public bool IsEquipped(CardInfo cardInfo)
    {
        if (cardInfo == null) return false;
        if (weapon != null && weapon.cardInfo == cardInfo) return true;
        if (armor != null && armor.cardInfo == cardInfo) return true;
        if (ring1 != null && ring1.cardInfo == cardInfo) return true;
        if (ring2 != null && ring2.cardInfo == cardInfo) return true;
        if (backpack != null && backpack.cardInfo == cardInfo) return true;
        if (utility != null && utility.cardInfo == cardInfo) return true;
        return false;
    }

    public bool DamageEquipment(EquipmentType equipmentType, float modifier = 1)
    {
        switch (equipmentType)
        {
            case EquipmentType.Armor: return DamageEquipment(armor, modifier);
            case EquipmentType.Backpack: return DamageEquipment(backpack, modifier);
            // The || stops at the first ring that breaks: ring1 is damaged first, and ring2 is
            // damaged as well only when ring1 did not break, is empty or is not durable.
            case EquipmentType.Ring: return DamageEquipment(ring1, modifier) || DamageEquipment(ring2, modifier);
            case EquipmentType.Utility: return DamageEquipment(utility, modifier);
            case EquipmentType.Weapon: return DamageEquipment(weapon, modifier);
        }
        return false;
    }

    private bool DamageEquipment(Card card, float modifier = 1)
    {
        // Empty or non-durable slots report no break. The card with id visionring takes no wear
        // while the player's room is lit.
        if (card == null || !((EquipmentCardInfo)card.cardInfo).isDurable) return false;
        if (card.cardInfo.id == "visionring" && GameManager.Instance.ActivePlayer.LocationRoom.IsLighten) return false;
        // Wear per use is scaled by modifier; for example, 0.05 per use with modifier 2 removes
        // 0.1 durability.
        card.durability -= ((EquipmentCardInfo)card.cardInfo).durabilityDamagePerUse * modifier;
        // Anything at or below 0.001 counts as broken, so a tiny float remainder left after
        // repeated subtraction still breaks the item.
        if (card.durability <= 0.001f)
        {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ITEM_BROKEN", new[] { I2.Loc.LocalizationManager.GetTranslation(card.cardInfo.TitleLanguageKey) }, ConsoleMessageType.Negative), 0);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_ITEM_BROKEN", new[] { I2.Loc.LocalizationManager.GetTranslation(card.cardInfo.TitleLanguageKey) }, ConsoleMessageType.Negative), 0);
            // Unequip first clears the slot and puts the card in the main list, and then
            // RemoveCard removes it.
            Unequip(card);
            RemoveCard(card);
            return true;
        }
        return false;
    }

    public bool IsEquipped(EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentType.Armor: return armor != null;
            case EquipmentType.Backpack: return backpack != null;
            case EquipmentType.Ring: return ring1 != null || ring2 != null;
            case EquipmentType.Utility: return utility != null;
            case EquipmentType.Weapon: return weapon != null;
        }
        return false;
    }

    public void PutToBackpack(Card card)
    {
        // Moves at most one stack, one unit per remove and add pair: quantity 5 with stack size 3
        // moves 3. Each unit moved fires the change callback twice.
        int count = Mathf.Min(card.cardInfo.stackSize, card.quantity);
        for (int i = 0; i < count; i++)
        {
            RemoveCard(card, cards);
            AddCard(card, backpackCards);
        }
    }

    public void TakeFromBackpack(Card card)
    {
        // Moves the partial stack first: quantity 7 with stack size 3 has remainder 1, so 1 unit
        // moves; quantity 6 has remainder 0, so a full stack of 3 moves.
        int count = Mathf.Min(card.cardInfo.stackSize, (card.quantity % card.cardInfo.stackSize) > 0 ? (card.quantity % card.cardInfo.stackSize) : card.quantity);
        for (int i = 0; i < count; i++)
        {
            RemoveCard(card, backpackCards);
            AddCard(card, cards);
        }
    }

    public void EmptyBackpack()
    {
        foreach (Card card in backpackCards)
        {
            // The quantity is read once, so the number of units added is fixed before the loop
            // starts.
            int quantity = card.quantity;
            for (int i = 0; i < quantity; i++)
            {
                AddCard(card, cards);
            }
        }
        // The list is cleared directly, so no removal callback fires for the backpack side.
        backpackCards.Clear();
    }

    public void FillBackpack()
    {
        // All or nothing: free space counts backpack cards unstacked, while the main list is
        // counted in stacks. Capacity 10 with 4 cards in the backpack leaves 6, so a main list
        // needing 7 stacks stays where it is.
        if (BackpackCapacity - BackpackItemsCount() < InventoryItemsCount(true))
        {
            return;
        }
        // The same Card objects move across without AddCard, so the change callback does not fire.
        backpackCards.AddRange(cards);
        cards.Clear();
    }

    public void Equip(Card card)
    {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.ItemEquipped);
        switch (((EquipmentCardInfo)card.cardInfo).equipmentType)
        {
            case EquipmentType.Weapon:
                if (weapon != null)
                {
                    // Unequip returns the old card to the main list before the new one takes the
                    // slot.
                    Unequip(weapon);
                }
                weapon = card;
                break;
            case EquipmentType.Armor:
                if (armor != null)
                {
                    Unequip(armor);
                }
                armor = card;
                break;
            case EquipmentType.Utility:
                if (utility != null)
                {
                    Unequip(utility);
                }
                utility = card;
                UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
                break;
            case EquipmentType.Backpack:
                if (backpack != null)
                {
                    Unequip(backpack);
                }
                backpack = card;
                break;
            // Rings fill ring1 first, then ring2; with both full, the ring in ring2 is replaced
            // and ring1 is kept.
            case EquipmentType.Ring:
                if (ring1 == null)
                {
                    ring1 = card;

                }
                else if (ring2 == null)
                {
                    ring2 = card;
                }
                else
                {
                    Unequip(ring2);
                    ring2 = card;
                }
                break;
        }
        // The new card leaves the main list, and room statuses are refreshed to reflect the
        // change.
        cards.Remove(card);
        GameManager.Instance.ActivePlayer.LocationRoom.UpdateStatuses();
    }

    public void Unequip(Card card)
    {
        switch (((EquipmentCardInfo)card.cardInfo).equipmentType)
        {
            case EquipmentType.Weapon: weapon = null; break;
            case EquipmentType.Armor: armor = null; break;
            case EquipmentType.Utility:
                utility = null;
                UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
                break;
            case EquipmentType.Backpack: backpack = null; break;
            case EquipmentType.Ring:
                // Only the slot holding this exact card is cleared, but the card goes to the main
                // list in every case.
                if (ring1 == card)
                {
                    ring1 = null;
                }
                else if (ring2 == card)
                {
                    ring2 = null;
                }
                break;
        }
        cards.Add(card);
        GameManager.Instance.ActivePlayer.LocationRoom.UpdateStatuses();
    }

    protected override Card AddCard(Card card, List<Card> cardsInventory)
    {
        Card result = base.AddCard(card, cardsInventory);
        // The callback gets the card that was passed in, not the returned one.
        onInventoryChangedAction(card);
        return result;
    }

    protected override void RemoveCard(Card card, List<Card> cardsInventory)
    {
        // An equipped card is unequipped first so its slot is cleared, and the callback then gets
        // null.
        if (card.cardInfo.Type == CardType.Equipment && IsEquipped(card))
        {
            Unequip(card);
        }
        base.RemoveCard(card, cardsInventory);
        onInventoryChangedAction(null);
    }

    /// <summary>
    /// Every slot is rebuilt from the saved data, and a null in the data clears the slot.
    /// </summary>
    public override void SetState(IData data)
    {
        base.SetState(data);
        PlayerInventoryData playerInventoryData = (PlayerInventoryData)data;
        this.data = playerInventoryData;
        if (playerInventoryData.weapon == null)
        {
            weapon = null;
        }
        else
        {
            weapon = new Card(playerInventoryData.weapon);
        }
        if (playerInventoryData.armor == null)
        {
            armor = null;
        }
        else
        {
            armor = new Card(playerInventoryData.armor);
        }
        if (playerInventoryData.ring1 == null)
        {
            ring1 = null;
        }
        else
        {
            ring1 = new Card(playerInventoryData.ring1);
        }
        if (playerInventoryData.ring2 == null)
        {
            ring2 = null;
        }
        else
        {
            ring2 = new Card(playerInventoryData.ring2);
        }
        if (playerInventoryData.backpack == null)
        {
            backpack = null;
        }
        else
        {
            backpack = new Card(playerInventoryData.backpack);
        }
        if (playerInventoryData.utility == null)
        {
            utility = null;
        }
        else
        {
            utility = new Card(playerInventoryData.utility);
        }
    }

    public override void CreateSnapshot()
    {
        PlayerInventoryData data = new PlayerInventoryData();
        this.data = data;
        // Backpack contents move to the main list before saving, so the base snapshot, which runs
        // last, stores them there.
        EmptyBackpack();
        if (weapon == null)
        {
            data.weapon = null;
        }
        else
        {
            weapon.CreateSnapshot();
            data.weapon = (CardData)weapon.GetState();
        }

        if (armor == null)
        {
            data.armor = null;
        }
        else 
        {
            armor.CreateSnapshot();
            data.armor = (CardData)armor.GetState();
        }
        
        if (ring1 == null)
        {
            data.ring1 = null;
        }
        else
        {
            ring1.CreateSnapshot();
            data.ring1 = (CardData)ring1.GetState();
        }
        
        if (ring2 == null)
        {
            data.ring2 = null;
        }
        else
        {
            ring2.CreateSnapshot();
            data.ring2 = (CardData)ring2.GetState();
        }

        if (backpack == null)
        {
            data.backpack = null;
        }
        else
        {
            backpack.CreateSnapshot();
            data.backpack = (CardData)backpack.GetState();
        }

        if (utility == null)
        {
            data.utility = null;
        }
        else
        {
            utility.CreateSnapshot();
            data.utility = (CardData)utility.GetState();
        }
        base.CreateSnapshot();
    }

    public override InventoryType Type
    {
        get
        {
            return InventoryType.Player;
        }
    }

    public override List<Card> GetCards(InventoryFilter filter = null, bool sort = false)
    {
        List<Card> list = new List<Card>();
        // Equip takes equipped cards out of the main list, so no filter here returns them. A
        // backpack filter ignores card type; otherwise the type must match and, with forBattle
        // set, the card must be usable in battle.
        if (filter == null)
        {
            list.AddRange(cards);
        }
        else if (filter.backpack)
        {
            list.AddRange(backpackCards);
        }
        else
        {
            foreach (Card card in cards)
            {
                if (card.cardInfo.Type == filter.cardType && !(filter.forBattle && !card.cardInfo.ForBattle))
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
}
