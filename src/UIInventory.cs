/*
 * Keeps a set of mini cards in step with an Inventory and tracks which one is selected.
 * UpdateInventory reads the owner's cards, reuses the cards built by the previous refresh where it
 * can, spawns new ones for the rest, pads a limited view with blank cards and destroys what is
 * left over. A player view that shows equipment keeps six fixed slot cards and lists no other
 * cards. Clicks come back through OnSelect, which keeps one selected card, clears the selection in
 * paired inventories and reports to the shared click handler. SetOwner must run before any
 * refresh, because UpdateInventory reads the owner inventory.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIInventory : MonoBehaviour, IMultilingual
{
    [SerializeField] private GameObject miniCardPrefab;
    [SerializeField] private GameObject columnMiniCardPrefab;
    [SerializeField] private Color itemsBackgroundColor;
    [SerializeField] private Color wrongItemsBackgroundColor;
    [SerializeField] private Text emptyInventoryText;
    [SerializeField] private Text moneyText;
    [SerializeField] private Text itemsNumberText;
    [SerializeField] private InventoryClickHandler inventoryClickHandler;
    /// <summary>
    /// Inventories whose selection is linked to this one: selecting a card here deselects them, and
    /// a refresh only clears the selection if none of them still holds a valid one.
    /// </summary>
    [SerializeField] public UIInventory[] pairedInventories;
    [SerializeField] private bool showInColumn;
    [SerializeField] public bool isShop;
    [SerializeField] private bool showEquippedItems;
    [SerializeField] private bool stackItems;

    /// <summary>
    /// When set, ItemsLimit caps the normal slots: cards at positions at or past it get
    /// wrongItemsBackgroundColor, and blank cards pad the view up to it.
    /// </summary>
    [SerializeField] private bool isLimited;
    /// <summary>
    /// Each refresh overwrites ItemsLimit with the active player's capacity, so a value set from
    /// outside does not last.
    /// </summary>
    [SerializeField] private bool usePlayerCapacity;

    [SerializeField] private Sprite[] emptySlotSprites;

    [SerializeField] private bool filterEnabled;

    [SerializeField] private InventoryFilter filter;

    private Inventory inventory;

    /// <summary>
    /// The six equipment slot cards are built once and then reinitialised in place; spawnedCards
    /// holds every other card from the latest refresh, including blank padding cards.
    /// </summary>
    private List<UIMiniCard> equipmentCards = new List<UIMiniCard>();
    private List<UIMiniCard> spawnedCards = new List<UIMiniCard>();

    private UIMiniCard selectedCard;

    private bool isEnabled = true;
    private bool interactable;

    public int ItemsLimit { get; set; }

    public InventoryFilter Filter => filter;

    public UIMiniCard SelectedCard => selectedCard;

    /// <summary>
    /// isEnabled starts true, so the first call hides every card and the next call shows them
    /// again.
    /// </summary>
    public void Toggle()
    {
        isEnabled = !isEnabled;
        Toggle(isEnabled);
    }

    public void Toggle(bool active)
    {
        foreach (var c in equipmentCards)
        {
            c.gameObject.SetActive(active);
        }

        foreach (var c in spawnedCards)
        {
            c.gameObject.SetActive(active);
        }
    }

    public bool Interactable
    {
        get { return interactable; }
        set
        {
            interactable = value;
            foreach (var c in equipmentCards)
            {
                c.Interactable = value;
            }

            foreach (var c in spawnedCards)
            {
                c.Interactable = value;
            }
        }
    }

    public void UpdateLanguage()
    {
        if (emptyInventoryText != null) emptyInventoryText.text = LocalizationManager.GetTranslation("INVENTORY_NO_CARDS");
        inventoryClickHandler.UpdateLanguage();
    }

    private void OnDisable()
    {
        if (GameManager.Instance != null) OnDeselect();
    }

    public void SetOwner(Inventory ownerInventory)
    {
        inventory = ownerInventory;
    }

    public void UpdatePairedInventories()
    {
        foreach (var pairedInventory in pairedInventories)
            pairedInventory.UpdateInventory(false);
    }

    /// <summary>
    /// -1 turns filtering off; any other value is cast to CardType and replaces the filter with a
    /// new one for that type. Both paths then refresh without forcing a deselect.
    /// </summary>
    public void UpdateInventory(int type)
    {
        if (type == -1)
        {
            filterEnabled = false;
            UpdateInventory(false);
            return;
        }

        filterEnabled = true;
        filter = new InventoryFilter((CardType) type);
        UpdateInventory(false);
    }

    /// <summary>
    /// Takes a card from usedCards, the pool left by the previous refresh, and reinitialises it at
    /// orderNumber; it spawns a new card only when nothing in the pool fits. A taken card moves
    /// from the pool to spawnedCards, and the loop breaks at once so removing it does not disturb
    /// the enumeration.
    /// </summary>
    private void TrySpawnCard(Card inventoryCard, int numberOfCards, int orderNumber, List<UIMiniCard> usedCards)
    {
        bool wasFound = false; 

        foreach (var card in usedCards)
        {
            // Any pooled blank card is taken, whether the request is for a padding blank or for a
            // real card. A padding request skips pooled cards that hold a card, so it never takes
            // one.
            if (inventoryCard == null || card.Card == null)
            {
                if (card.Card == null)
                {
                    wasFound = true;
                    // A shop column shows the sell price when isShop is set and the buy price
                    // otherwise; a grid passes 0. With ItemsLimit 5, cards at positions 5 and 6
                    // get the wrong background.
                    card.InitInventoryCard(inventoryCard, numberOfCards,
                        isLimited && orderNumber >= ItemsLimit ? wrongItemsBackgroundColor : itemsBackgroundColor, OnSelect,
                        showInColumn ? isShop ? ShopUI.shopInventory.GetShopSellPrice(inventoryCard) : ShopUI.shopInventory.GetShopBuyPrice(inventoryCard) : 0, stackItems);
                    card.transform.SetSiblingIndex(orderNumber);
                    spawnedCards.Add(card);
                    usedCards.Remove(card);
                    break;
                }

                continue;
            }

            // Matching is by cardInfo id, so a card whose id was shown before keeps its game
            // object and only its count, colour and position are updated.
            if (inventoryCard.cardInfo.id == card.Card.cardInfo.id)
            {
                wasFound = true;
                card.InitInventoryCard(inventoryCard, numberOfCards,
                    isLimited && orderNumber >= ItemsLimit ? wrongItemsBackgroundColor : itemsBackgroundColor, OnSelect,
                    showInColumn ? isShop ? ShopUI.shopInventory.GetShopSellPrice(inventoryCard) : ShopUI.shopInventory.GetShopBuyPrice(inventoryCard) : 0, stackItems);
                card.transform.SetSiblingIndex(orderNumber);
                spawnedCards.Add(card);
                usedCards.Remove(card);
                break;
            }
        }

        if (!wasFound) spawnedCards.Add(SpawnCard(inventoryCard, numberOfCards, orderNumber));
    }
    
    public void UpdateInventory(bool forceDeselect = false)
    {
        if (usePlayerCapacity) ItemsLimit = (int) GameManager.Instance.ActivePlayer.Capacity;
        if (moneyText != null) moneyText.text = inventory.Money + "₴";
        // Shows the stored item count against the active player's capacity, followed by the
        // lowercased localized CAPACITY label.
        if (itemsNumberText != null) itemsNumberText.text = string.Format("{0} / {1} {2}", inventory.InventoryItemsCount(stackItems),
                GameManager.Instance.ActivePlayer.Capacity, LocalizationManager.GetTranslation("CAPACITY").ToLower());
        int orderNumber = 0;

        if (inventory.Type == InventoryType.Player && showEquippedItems)
        {
            // Equipment slots appear when no filter is active or when the filter is for equipment
            // outside the backpack; any other filter destroys the slot cards.
            if (!filterEnabled || filter.cardType == CardType.Equipment && !filter.backpack)
            {
                var equipment = ((PlayerInventory) inventory).GetEquipment();

                orderNumber = 6;
                // Slot cards already exist, so each one becomes either a placeholder or the
                // equipped card, with a count of 1 and the quantity shown.
                if (equipmentCards.Count > 0)
                {
                    if (equipment[0] == null)
                        equipmentCards[0].InitEmptyCard(emptySlotSprites[0], itemsBackgroundColor, OnSelect);
                    else
                        equipmentCards[0].InitInventoryCard(equipment[0], 1, itemsBackgroundColor, OnSelect, 0, true);
                    if (equipment[1] == null)
                        equipmentCards[1].InitEmptyCard(emptySlotSprites[1], itemsBackgroundColor, OnSelect);
                    else
                        equipmentCards[1].InitInventoryCard(equipment[1], 1, itemsBackgroundColor, OnSelect, 0, true);
                    if (equipment[2] == null)
                        equipmentCards[2].InitEmptyCard(emptySlotSprites[2], itemsBackgroundColor, OnSelect);
                    else
                        equipmentCards[2].InitInventoryCard(equipment[2], 1, itemsBackgroundColor, OnSelect, 0, true);
                    // The second ring slot uses sprite index 2, the same placeholder as the first
                    // ring slot.
                    if (equipment[3] == null)
                        equipmentCards[3].InitEmptyCard(emptySlotSprites[2], itemsBackgroundColor, OnSelect);
                    else
                        equipmentCards[3].InitInventoryCard(equipment[3], 1, itemsBackgroundColor, OnSelect, 0, true);
                    if (equipment[4] == null)
                        equipmentCards[4].InitEmptyCard(emptySlotSprites[3], itemsBackgroundColor, OnSelect);
                    else
                        equipmentCards[4].InitInventoryCard(equipment[4], 1, itemsBackgroundColor, OnSelect, 0, true);
                    if (equipment[5] == null)
                        equipmentCards[5].InitEmptyCard(emptySlotSprites[4], itemsBackgroundColor, OnSelect);
                    else
                        equipmentCards[5].InitInventoryCard(equipment[5], 1, itemsBackgroundColor, OnSelect, 0, true);
                }
                else
                {
                    // The first build spawns the slots in a fixed order: weapon, armor, two rings,
                    // backpack, utility. Each slot's index is also its sibling position.
                    if (equipment[0] == null)
                        equipmentCards.Add(SpawnCard(EquipmentType.Weapon, 0));
                    else
                        equipmentCards.Add(SpawnCard(equipment[0], 1, 0));
                    if (equipment[1] == null)
                        equipmentCards.Add(SpawnCard(EquipmentType.Armor, 1));
                    else
                        equipmentCards.Add(SpawnCard(equipment[1], 1, 1));
                    if (equipment[2] == null)
                        equipmentCards.Add(SpawnCard(EquipmentType.Ring, 2));
                    else
                        equipmentCards.Add(SpawnCard(equipment[2], 1, 2));
                    if (equipment[3] == null)
                        equipmentCards.Add(SpawnCard(EquipmentType.Ring, 3));
                    else
                        equipmentCards.Add(SpawnCard(equipment[3], 1, 3));
                    if (equipment[4] == null)
                        equipmentCards.Add(SpawnCard(EquipmentType.Backpack, 4));
                    else
                        equipmentCards.Add(SpawnCard(equipment[4], 1, 4));
                    if (equipment[5] == null)
                        equipmentCards.Add(SpawnCard(EquipmentType.Utility, 5));
                    else
                        equipmentCards.Add(SpawnCard(equipment[5], 1, 5));
                }
            }
            else
            {
                if (equipmentCards.Count > 0)
                {
                    foreach (var c in equipmentCards)
                        Destroy(c.gameObject);
                    equipmentCards.Clear();
                }
            }
        }
        else
        {
            // Views that are not showing equipment drop any slot cards left from a previous
            // refresh.
            if (equipmentCards.Count > 0)
            {
                foreach (var c in equipmentCards)
                    Destroy(c.gameObject);
                equipmentCards.Clear();
            }
        }

        // A view that shows equipment stops after its six slots and lists no other cards;
        // forceDeselect still takes effect.
        if (showEquippedItems)
        {
            if (forceDeselect) OnDeselect();
            return;
        }

        var cards = inventory.GetCards(filterEnabled ? filter : null, filterEnabled ? !filter.backpack : true);

        // Copies the previous cards into a pool and empties spawnedCards, so this refresh rebuilds
        // the list in display order while TrySpawnCard takes cards back out of the pool.
        var usedCards = new List<UIMiniCard>(spawnedCards);
        spawnedCards.Clear();


        foreach (var inventoryCard in cards)
        {
            if (stackItems)
            {
                // Splits a quantity into full stacks plus a remainder. Quantity 25 with stackSize
                // 10 gives 10, 10, 5. A stackSize of 0 or less never lowers remaining and the loop
                // does not end.
                int remaining = inventoryCard.quantity;
                while (remaining > 0)
                {
                    remaining -= inventoryCard.cardInfo.stackSize;
                    TrySpawnCard(inventoryCard, remaining >= 0 ? inventoryCard.cardInfo.stackSize : inventoryCard.cardInfo.stackSize + remaining, orderNumber, usedCards);
                    orderNumber++;
                }
            }
            else
            {
                for (int i = 0; i < inventoryCard.quantity; i++)
                {
                    TrySpawnCard(inventoryCard, 1, orderNumber, usedCards);
                    orderNumber++;
                }
            }
        }

        // Pads a limited inventory with empty cards up to ItemsLimit; spawnedCount is captured
        // because spawnedCards grows inside the loop.
        if (isLimited && ItemsLimit > spawnedCards.Count)
        {
            int spawnedCount = spawnedCards.Count;
            for (int i = 0; i < ItemsLimit - spawnedCount; i++)
            {
                TrySpawnCard(null, 0, orderNumber, usedCards);
                orderNumber++;
            }
        }

        if (forceDeselect)
        {
            OnDeselect();
        }
        else
        {
            // The selection is cleared only when this view and every paired view have no selected
            // card that is still shown. A valid selection in a paired view keeps the click
            // handler's state.
            if (IsDeselectNeeded())
            {
                bool isPairedNeededToDeselect = true;
                foreach (var pairedInventory in pairedInventories)
                {
                    if (!pairedInventory.IsDeselectNeeded())
                    {
                        isPairedNeededToDeselect = false;
                        break;
                    }
                }

                if (isPairedNeededToDeselect) OnDeselect();
            }
        }

        // Pooled cards that were not taken back are destroyed; the Contains check keeps any card
        // that is still in use.
        foreach (var unusedCard in usedCards)
        {
            if (!spawnedCards.Contains(unusedCard)) Destroy(unusedCard.gameObject);
        }

        usedCards.Clear();

        // The empty-inventory text is enabled when spawnedCards is empty.
        if (emptyInventoryText != null) emptyInventoryText.enabled = IsEmpty();
    }

    /// <summary>
    /// True when nothing is selected or the selected card is no longer among the cards on show, for
    /// example after a refresh destroyed it.
    /// </summary>
    public bool IsDeselectNeeded()
    {
        return selectedCard == null || (!spawnedCards.Contains(selectedCard) && !equipmentCards.Contains(selectedCard));
    }

    /// <summary>
    /// Creates a card from the column prefab or the grid prefab, places it at orderNumber and fills
    /// it with the same price rule as TrySpawnCard, using the regular background colour.
    /// </summary>
    private UIMiniCard SpawnCard(Card inventoryCard, int numberOfCards, int orderNumber)
    {
        UIMiniCard card;

        card = Instantiate(showInColumn ? columnMiniCardPrefab : miniCardPrefab, transform, false).GetComponent<UIMiniCard>();
        card.transform.SetSiblingIndex(orderNumber);
        card.InitInventoryCard(inventoryCard, numberOfCards, itemsBackgroundColor, OnSelect,
            showInColumn ? isShop ? ShopUI.shopInventory.GetShopSellPrice(inventoryCard) : ShopUI.shopInventory.GetShopBuyPrice(inventoryCard) : 0, stackItems);
        return card;
    }

    private UIMiniCard SpawnCard(EquipmentType type, int orderNumber)
    {
        UIMiniCard card;

        card = Instantiate(showInColumn ? columnMiniCardPrefab : miniCardPrefab, transform, false).GetComponent<UIMiniCard>();
        card.transform.SetSiblingIndex(orderNumber);
        // The placeholder sprite is picked by casting the slot type to an index into
        // emptySlotSprites.
        card.InitEmptyCard(emptySlotSprites[(int) type], itemsBackgroundColor, OnSelect);

        return card;
    }

    /// <summary>
    /// Padding blanks are counted too, so a limited view padded up to ItemsLimit reports empty only
    /// when ItemsLimit is 0.
    /// </summary>
    public bool IsEmpty()
    {
        return spawnedCards.Count == 0;
    }

    public bool IsFull()
    {
        if (!isLimited) return false;

        if (spawnedCards.Count < ItemsLimit) return true;
        // Padding blanks have a null Card, so only real cards count toward the limit.
        int filledCount = 0;
        foreach (var spawnedCard in spawnedCards)
        {
            if (spawnedCard.Card != null) filledCount++;
        }

        return filledCount >= ItemsLimit;
    }

    /// <summary>
    /// Clears the highlight, then reports an empty selection to the click handler for this view and
    /// for each paired view.
    /// </summary>
    public void OnDeselect()
    {
        if (selectedCard != null)
        {
            selectedCard.Deselect();
        }

        selectedCard = null;
        inventoryClickHandler.OnClick(null, this);
        foreach (var pairedInventory in pairedInventories)
            inventoryClickHandler.OnClick(null, pairedInventory);
    }

    /// <summary>
    /// Passed to every card as its click callback. It removes the highlight from the previous
    /// selection before storing the new card.
    /// </summary>
    public void OnSelect(UIMiniCard clickedCard)
    {
        if (selectedCard != null)
        {
            selectedCard.Deselect();
        }

        selectedCard = clickedCard;

        if (pairedInventories != null && pairedInventories.Length > 0)
        {
            // With no card chosen, the handler is cleared and then given the first paired view
            // that still has a selection.
            if (selectedCard == null)
            {
                OnDeselect();
                foreach (var pairedInventory in pairedInventories)
                {
                    if (pairedInventory.SelectedCard != null)
                    {
                        inventoryClickHandler.OnClick(pairedInventory.SelectedCard, pairedInventory);
                        break;
                    }
                }
            }
            else
            {
                // Paired views are deselected first, so the last call the click handler receives
                // is the new selection here.
                foreach (var pairedInventory in pairedInventories)
                    pairedInventory.OnDeselect();

                inventoryClickHandler.OnClick(clickedCard, this);
            }
        }
        else
        {
            inventoryClickHandler.OnClick(clickedCard, this);
        }

        // The highlight is applied last and is skipped for the Roulette action type.
        if (selectedCard != null && inventoryClickHandler.ActionType != InventoryActionType.Roulette) selectedCard.Select();
    }
}
