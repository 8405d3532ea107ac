/*
 * Drives the card-detail panel next to an inventory view. A click on a mini card is routed by the
 * serialized action type to one of four handlers, and each handler shows the card preview and
 * rewires up to four buttons for that context. Inventory and end-screen clicks go through
 * GameManager's DelayFunction, while shop and battle clicks run at once. Each button's listeners
 * are cleared before new ones are added, so repeat clicks don't stack handlers. The button
 * handlers change the active player's or the shop's inventory, then refresh the clicked
 * UIInventory and its paired inventories.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class InventoryClickHandler : MonoBehaviour, IMultilingual
{
    public InventoryActionType ActionType
    {
        get { return actionType; }
    }

    [SerializeField]
    private InventoryActionType actionType;

    [SerializeField]
    private UICard uiCard;

    [SerializeField]
    private Text noCardSelectedText;

    [SerializeField]
    private Button button1;

    [SerializeField]
    private Text button1Text;

    [SerializeField]
    private Button button2;

    [SerializeField]
    private Text button2Text;

    [SerializeField]
    private Button button3;

    [SerializeField]
    private Text button3Text;

    [SerializeField]
    private Button button4;

    [SerializeField]
    private Text button4Text;

    /// <summary>
    /// Holds the last card passed to the shop handler, or null when that click was on nothing;
    /// BuyCard and SellCard use it to re-check whether button1 is still affordable after money
    /// changes.
    /// </summary>
    private UIMiniCard selectedCard;

    /// <summary>
    /// Only the no-card message is refreshed here; button labels are translated each time a handler
    /// runs, so they pick up a language change on the next click.
    /// </summary>
    public void UpdateLanguage()
    {
        if (noCardSelectedText != null)
        {
            noCardSelectedText.text = LocalizationManager.GetTranslation("INVENTORY_NO_CARD_SELECTED");
        }
    }

    public void OnClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        if (actionType == InventoryActionType.Inventory)
        {
            GameManager.Instance.DelayFunction(() => { OnInventoryClick(clickedCard, inventory); });
        }
        else if (actionType == InventoryActionType.EndScreen)
        {
            GameManager.Instance.DelayFunction(() => { OnEndScreenClick(clickedCard, inventory); });
        }
        else if (actionType == InventoryActionType.Shop)
        {
            OnShopClick(clickedCard, inventory);
        }
        else if (actionType == InventoryActionType.Battle)
        {
            OnBattleClick(clickedCard, inventory);
        }
    }

    private void OnBattleClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        // The null checks sit in one condition, so neither a null card nor an empty slot reaches
        // the cast; the cast assumes every card shown in battle holds a ConsumableCardInfo. The
        // card is removed only when ConsumableAction returns true.
        if (clickedCard != null && clickedCard.Card != null && Spawner.ConsumableAction((ConsumableCardInfo) clickedCard.Card.cardInfo,
                GameManager.Instance.ActivePlayer, true))
        {
            GameManager.Instance.ActivePlayer.inventory.RemoveCard(clickedCard.Card);

            UIManager.Instance.UpdateScreen(ScreenType.Battle);

            GameManager.Instance.OnUseItemInBattle();
        }
    }

    private void OnShopClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        // It is stored before the null check so that a click on nothing also clears the card that
        // BuyCard and SellCard re-check.
        selectedCard = clickedCard;
        if (clickedCard == null)
        {
            button1.gameObject.SetActive(false);

            button2.gameObject.SetActive(false);

            button3.gameObject.SetActive(false);

            button4.gameObject.SetActive(false);

            uiCard.gameObject.SetActive(false);
            // The message text is not set here; it keeps whatever UpdateLanguage or the inventory
            // handler last wrote.
            noCardSelectedText.enabled = true;

            return;
        }

        // Shop mode uses a single action button, and the other three stay hidden.
        button1.gameObject.SetActive(true);

        button2.gameObject.SetActive(false);

        button3.gameObject.SetActive(false);

        button4.gameObject.SetActive(false);

        uiCard.gameObject.SetActive(true);

        noCardSelectedText.enabled = false;
        uiCard.Init(clickedCard.Card);

        button1.onClick.RemoveAllListeners();
        // isShop tells which side was clicked: a card in the shop's own list can be bought, and
        // one in the player's list can be sold.
        if (inventory.isShop)
        {
            button1Text.text = LocalizationManager.GetTranslation("INVENTORY_BUY_CARD") + " " + 
                               ShopUI.shopInventory.GetShopSellPrice(clickedCard.Card) + "₴";
            // Buying is allowed when the player's money covers the shop's sell price; for example,
            // 40 money against a price of 45 disables the button.
            button1.interactable = GameManager.Instance.ActivePlayer.inventory.Money >=
                                   ShopUI.shopInventory.GetShopSellPrice(clickedCard.Card);
            button1.onClick.AddListener(() =>
            {
                BuyCard(clickedCard.Card, inventory);
                SoundManager.Play(UIManager.Instance.shopBuySound);
            });
        }
        else
        {
            button1Text.text = LocalizationManager.GetTranslation("INVENTORY_SELL_CARD") + " " + 
                               ShopUI.shopInventory.GetShopBuyPrice(clickedCard.Card) + "₴";
            // Selling checks the shop's money instead, since the shop pays the player its buy
            // price.
            button1.interactable = ShopUI.shopInventory.Money >= ShopUI.shopInventory.GetShopBuyPrice(clickedCard.Card);
            button1.onClick.AddListener(() =>
            {
                SellCard(clickedCard.Card, inventory);
                SoundManager.Play(UIManager.Instance.shopSellSound);
            });
        }
    }

    private void OnEndScreenClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        // Button2 is shown in both branches below, while buttons 1, 3 and 4 are switched on only
        // where they are needed.
        button1.gameObject.SetActive(false);

        button2.gameObject.SetActive(true);

        button3.gameObject.SetActive(false);

        button4.gameObject.SetActive(false);

        PlayerInventory playerInventory = GameManager.Instance.ActivePlayer.inventory;

        // A click on nothing or on an empty slot turns the panel into bulk controls for moving
        // everything between inventory and backpack.
        if (clickedCard == null || clickedCard.Card == null)
        {
            button4.gameObject.SetActive(true);

            button2Text.text = LocalizationManager.GetTranslation("ALL_TO_INVENTORY");
            button2.interactable = playerInventory.BackpackItemsCount(false) > 0;
            button2.onClick.RemoveAllListeners();
            button2.onClick.AddListener(() =>
            {
                playerInventory.EmptyBackpack();
                inventory.UpdateInventory(false);
                inventory.UpdatePairedInventories();
            });

            button4Text.text = LocalizationManager.GetTranslation("ALL_TO_BACKPACK");
            // The button is enabled when the inventory has items and the free backpack room
            // (capacity minus the items already there) is at least the inventory count. With
            // capacity 10 and 6 stored, 4 slots are free, so 4 items fit but 5 disable the button.
            button4.interactable = playerInventory.InventoryItemsCount(true) > 0 &&
                                   !(playerInventory.BackpackCapacity - playerInventory.BackpackItemsCount(false) <
                                     playerInventory.InventoryItemsCount(true));
            button4.onClick.RemoveAllListeners();
            button4.onClick.AddListener(() =>
            {
                playerInventory.FillBackpack();
                inventory.UpdateInventory(false);
                inventory.UpdatePairedInventories();
            });
        }
        else
        {
            // Recycling is offered only for a card on the inventory side, not for one in the
            // backpack.
            if (!inventory.Filter.backpack)
            {
                button1.gameObject.SetActive(true);

                button1Text.text = LocalizationManager.GetTranslation("INVENTORY_RECYCLE_CARD") + " " +
                                   clickedCard.Card.RecyclePrice + "₴";
                button1.onClick.RemoveAllListeners();
                // Listeners run in the order they were added, so the sound plays before the card
                // is sold.
                button1.onClick.AddListener(() => { SoundManager.Play(UIManager.Instance.recycleSound); });
                button1.onClick.AddListener(() => { RecycleCard(clickedCard.Card, inventory); });
            }

            // The move is blocked when the first paired inventory reports that it is full.
            button2.interactable = !inventory.pairedInventories[0].IsFull();

            button2Text.text = inventory.Filter.backpack
                ? LocalizationManager.GetTranslation("TO_INVENTORY") : LocalizationManager.GetTranslation("TO_BACKPACK");
            button2.onClick.RemoveAllListeners();

            if (inventory.Filter.backpack)
            {
                button2.onClick.AddListener(() =>
                {
                    playerInventory.TakeFromBackpack(clickedCard.Card);
                    inventory.UpdateInventory(false);
                    inventory.UpdatePairedInventories();
                });
            }
            else
            {
                button2.onClick.AddListener(() =>
                {
                    playerInventory.PutToBackpack(clickedCard.Card);
                    inventory.UpdateInventory(false);
                    inventory.UpdatePairedInventories();
                    // Re-running this handler rebuilds the buttons for the same card after it has
                    // gone to the backpack; the take-from-backpack listener does not do this.
                    OnEndScreenClick(clickedCard, inventory);
                });
            }

            button3.gameObject.SetActive(true);

            button3Text.text = LocalizationManager.GetTranslation("INVENTORY_CARD_INFO");
            button3.onClick.RemoveAllListeners();
            button3.onClick.AddListener(() => { HighlightCard(clickedCard); });
        }

        // The text of a non-interactable button is drawn at half opacity. All four buttons are
        // updated, hidden ones included, from whatever interactable state they currently hold.
        button1Text.color = button1.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        button2Text.color = button2.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        button3Text.color = button3.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        button4Text.color = button4.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
    }

    private void OnInventoryClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        Player player = GameManager.Instance.ActivePlayer;

        // This is reset first because the equipment branch below can disable button2, and that
        // state would otherwise carry over to the next card.
        button2.interactable = true;
        button1.gameObject.SetActive(false);

        button2.gameObject.SetActive(false);

        button3.gameObject.SetActive(false);

        button4.gameObject.SetActive(false);

        // A null card object and a slot with no card show different messages: nothing selected
        // versus an empty equipment slot.
        if (clickedCard == null)
        {
            uiCard.gameObject.SetActive(false);
            noCardSelectedText.text = LocalizationManager.GetTranslation("INVENTORY_NO_CARD_SELECTED");
            noCardSelectedText.enabled = true;
            return;
        }

        if (clickedCard.Card == null)
        {
            uiCard.gameObject.SetActive(false);
            noCardSelectedText.text = LocalizationManager.GetTranslation("INVENTORY_NO_EQUIPMENT");
            noCardSelectedText.enabled = true;
            return;
        }
        uiCard.gameObject.SetActive(true);
        noCardSelectedText.enabled = false;
        uiCard.Init(clickedCard.Card);

        button1Text.text = LocalizationManager.GetTranslation("INVENTORY_RECYCLE_CARD") + " " + 
                           clickedCard.Card.RecyclePrice + "₴";
        button1.onClick.RemoveAllListeners();
        // Listeners fire in the order they were added: first the console message with the card's
        // title and recycle price, then the sound, then the sale.
        button1.onClick.AddListener(() => { UIManager.Instance.WriteConsole(new ConsoleMessage(
            "CONSOLE_MESSAGE_RECYCLED_CARD", 
            new[] 
            {
                LocalizationManager.GetTranslation(clickedCard.Card.cardInfo.TitleLanguageKey),
                clickedCard.Card.RecyclePrice.ToString()
            },
            ConsoleMessageType.Regular)); });
        button1.onClick.AddListener(() => { SoundManager.Play(UIManager.Instance.recycleSound); });
        button1.onClick.AddListener(() => { RecycleCard(clickedCard.Card, inventory); });
        button1.gameObject.SetActive(true);

        // The && chain checks Type and ForLevel before any cast, so the casts run only on
        // consumable cards. Level-usable consumables other than torch, ladder and seeds get a Use
        // button.
        if (clickedCard.Card.cardInfo.Type == CardType.Consumable
            && clickedCard.Card.cardInfo.ForLevel
            && ((ConsumableCardInfo) clickedCard.Card.cardInfo).consumableType != ConsumableType.Torch
            && ((ConsumableCardInfo) clickedCard.Card.cardInfo).consumableType != ConsumableType.Ladder
            && ((ConsumableCardInfo) clickedCard.Card.cardInfo).consumableType != ConsumableType.Seeds)
        {
            button2Text.text = LocalizationManager.GetTranslation("INVENTORY_USE_CARD");
            button2.onClick.RemoveAllListeners();
            button2.onClick.AddListener(() => { UseConsumableCard(clickedCard.Card, inventory); });
            button2.gameObject.SetActive(true);
        }
        // A room card's Use button hands the card to room placement through UseRoomCard.
        if (clickedCard.Card.cardInfo.Type == CardType.Room)
        {
            button2Text.text = LocalizationManager.GetTranslation("INVENTORY_USE_CARD");
            button2.onClick.RemoveAllListeners();
            button2.onClick.AddListener(() => { UseRoomCard(clickedCard.Card, inventory); });
            button2.gameObject.SetActive(true);
        }
        // Card types other than the three checked here leave button2 hidden.
        if (clickedCard.Card.cardInfo.Type == CardType.Equipment)
        {
            button2.onClick.RemoveAllListeners();
            // The equip sound is added first, so it plays before either equip or unequip runs.
            button2.onClick.AddListener(() => { SoundManager.Play(UIManager.Instance.equipSound); });
            if (player.inventory.IsEquipped(clickedCard.Card))
            {
                button2Text.text = LocalizationManager.GetTranslation("INVENTORY_UNEQUIP_CARD");
                button2.onClick.AddListener(() =>
                {
                    player.inventory.Unequip(clickedCard.Card);
                    inventory.UpdateInventory(true);
                    player.UpdateEquipment();
                });
            }
            else
            {
                button2Text.text = LocalizationManager.GetTranslation("INVENTORY_EQUIP_CARD");
                // Utility equipment needs the Mine skill. Without it, the button still reads Equip
                // but is disabled and gets no equip listener.
                if (((EquipmentCardInfo) clickedCard.Card.cardInfo).equipmentType == EquipmentType.Utility
                    && !player.HasSkill(SkillType.Mine))
                {
                    button2.interactable = false;
                }
                else
                {
                    button2.onClick.AddListener(() =>
                    {
                        player.inventory.Equip(clickedCard.Card);
                        inventory.UpdateInventory(true);
                        player.UpdateEquipment();
                    });
                }
            }
            button2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens a modal with an empty title and a single Continue button; its content is a freshly
    /// spawned full-size copy of the card.
    /// </summary>
    private void HighlightCard(UIMiniCard clickedCard)
    {
        ModalDialogDetails modalDetails = new ModalDialogDetails("",
            new EventButtonDetails(LocalizationManager.GetTranslation("CONTINUE")), false, true);

        modalDetails.contentObjects = new[] {Spawner.Instance.SpawnCard(clickedCard.Card)};

        UIManager.Instance.ShowDialog(modalDetails);
    }

    /// <summary>
    /// Sells a card from the player's inventory to the shop at the shop's buy price, passing the
    /// same price to the player's SellCard and the shop's BuyCard.
    /// </summary>
    private void SellCard(Card card, UIInventory inventory)
    {
        // This check runs before the sale. A quantity of 1 means this is the last copy, so the
        // selection is cleared before the card leaves; with more copies the card stays selected.
        if (card.quantity == 1)
        {
            inventory.OnDeselect();
        }
        GameManager.Instance.ActivePlayer.inventory.SellCard(card, ShopUI.shopInventory.GetShopBuyPrice(card));
        ShopUI.shopInventory.BuyCard(card, ShopUI.shopInventory.GetShopBuyPrice(card));
        inventory.UpdatePairedInventories();
        inventory.UpdateInventory(false);
        // The shop's money has just dropped, so whether the still-selected card can be sold again
        // is re-checked.
        if (selectedCard != null)
        {
            button1.interactable = ShopUI.shopInventory.Money >= 
                                   ShopUI.shopInventory.GetShopBuyPrice(selectedCard.Card);
        }
    }

    /// <summary>
    /// Mirrors SellCard: the player buys at the shop's sell price, and the shop's SellCard receives
    /// the same amount.
    /// </summary>
    private void BuyCard(Card card, UIInventory inventory)
    {
        if (card.quantity == 1)
        {
            inventory.OnDeselect();
        }
        GameManager.Instance.ActivePlayer.inventory.BuyCard(card, ShopUI.shopInventory.GetShopSellPrice(card));
        ShopUI.shopInventory.SellCard(card, ShopUI.shopInventory.GetShopSellPrice(card));
        inventory.UpdateInventory(false);
        inventory.UpdatePairedInventories();
        if (selectedCard != null)
        {
            // Affordability is re-checked against the player's reduced money.
            button1.interactable = GameManager.Instance.ActivePlayer.inventory.Money >=
                                   ShopUI.shopInventory.GetShopSellPrice(selectedCard.Card);
        }
    }

    /// <summary>
    /// Recycling sells to no counterparty: only the player's inventory is called, with the card's
    /// RecyclePrice, and equipment is refreshed in case the card was equipped.
    /// </summary>
    private void RecycleCard(Card card, UIInventory inventory)
    {
        if (card.quantity == 1)
        {
            inventory.OnDeselect();
        }
        GameManager.Instance.ActivePlayer.inventory.SellCard(card, card.RecyclePrice);
        GameManager.Instance.ActivePlayer.UpdateEquipment();
        inventory.UpdateInventory(false);
        foreach (var pairedInventory in inventory.pairedInventories)
        {
            pairedInventory.UpdateInventory(false);
        }
    }

    /// <summary>
    /// The selection is cleared whether or not the consumable works. false is passed here where the
    /// battle handler passes true, and the card is removed only when ConsumableAction returns true.
    /// </summary>
    private void UseConsumableCard(Card card, UIInventory inventory)
    {
        inventory.OnDeselect();
        if (Spawner.ConsumableAction((ConsumableCardInfo) card.cardInfo, GameManager.Instance.ActivePlayer, false))
        {
            GameManager.Instance.ActivePlayer.inventory.RemoveCard(card);
            inventory.UpdateInventory(false);
        }
    }

    /// <summary>
    /// The card is not removed here; the method closes popups on the level screen and opens room
    /// placement with this card.
    /// </summary>
    private void UseRoomCard(Card card, UIInventory inventory)
    {
        inventory.OnDeselect();
        UIManager.Instance.HidePopups(ScreenType.GameLevel);
        UIManager.Instance.ToggleRoomTransform(true, card);
    }
}
