/*
 * Draws one inventory or room card slot: a card image, background, quantity, price and durability,
 * with a click callback. InitInventoryCard fills a slot for a card or a blank, InitEmptyCard shows
 * a faded placeholder sprite, and InitRoomCard sets only the sprite and callback. The selection
 * highlight is a separate state: each init remembers the regular background colour so that
 * Deselect can restore it, and a card that is still selected keeps its highlight colour through a
 * re-init.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIMiniCard : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image cardImage;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Text cardText;

    /// <summary>
    /// Set by each init call; OnClick forwards to it and does nothing when it is null.
    /// </summary>
    private Action<UIMiniCard> onClickAction;

    public Card Card { get; private set; }

    [SerializeField] private Color selectColor;

    private Color regularColor;

    private bool isSelected;

    /// <summary>
    /// Turning interaction off dims the image and quantity to half alpha, and turning it on
    /// restores full white.
    /// </summary>
    public bool Interactable
    {
        get { return button.interactable; }
        set
        {
            button.interactable = value;
            cardImage.color = Interactable ? Color.white : new Color(1, 1, 1, 0.5f);
            quantityText.color = Interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        }
    }

    [SerializeField] private GameObject quantityTag;
    [SerializeField] private Text quantityText;
    [SerializeField] private Text priceText;
    [SerializeField] private GameObject durabilityHolder;
    [SerializeField] private Image durabilityImage;
    [SerializeField] private bool setNativeSize;
    [SerializeField] private bool isSelectable;

    public void InitInventoryCard(Card card, int numberOfCards, Color backgroundColor, Action<UIMiniCard> onClickAction = null, int price = 0, bool showQuantity = true)
    {
        cardImage.color = Color.white;
        Card = card;
        // A card that is still selected keeps selectColor, while regularColor stores the new
        // colour for a later Deselect.
        backgroundImage.color = isSelected ? selectColor : backgroundColor;
        regularColor = backgroundColor;
        this.onClickAction = onClickAction;
        cardImage.enabled = true;
        // A null card makes a blank padding slot, with the image and quantity hidden.
        if (Card == null)
        {
            quantityText.enabled = false;
            cardImage.enabled = false;
        }
        else
        {
            cardImage.enabled = true;
            cardImage.sprite = Card.cardInfo.image;
            if (setNativeSize)
            {
                cardImage.SetNativeSize();
            }
            else
            {
                // Without native size, the image stretches to its parent with a 10 unit inset at
                // the sides and a 4 unit inset at the top and bottom.
                var rt = cardImage.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(0, 0);
                rt.anchorMax = new Vector2(1, 1);
                rt.offsetMax = new Vector2(-10,-4);
                rt.offsetMin = new Vector2(10,4);
            }
            // The count is shown only for stackable cards with a stack size above 1, and only when
            // the caller asks for it.
            quantityText.enabled = card.cardInfo.stackSize > 1 && card.cardInfo.isStackable && showQuantity;
            quantityText.text = numberOfCards.ToString();

            // For durable equipment, durability drives the fill of the durability bar.
            if (card.cardInfo.Type == CardType.Equipment && ((EquipmentCardInfo) card.cardInfo).isDurable)
            {
                durabilityHolder.SetActive(true);
                durabilityImage.fillAmount = card.durability;
            }
            else if (durabilityHolder != null)
            {
                durabilityHolder.SetActive(false);
            }
        }

        // A blank padding slot has no card to label.
        if (cardText != null && card != null) SetLabel(card, numberOfCards, price);
    }

    public void InitRoomCard(Card card, Action<UIMiniCard> onClickAction = null)
    {
        cardImage.color = Color.white;
        Card = card;
        cardImage.sprite = card.cardInfo.image;
        this.onClickAction = onClickAction;
    }

    /// <summary>
    /// Clears the card and label, hides quantity and durability, and keeps the callback, so an
    /// empty slot can still be clicked.
    /// </summary>
    public void InitEmptyCard(Sprite image, Color backgroundColor, Action<UIMiniCard> onClickAction = null)
    {
        Card = null;
        if (cardText != null) cardText.text = "";
        
        cardImage.sprite = image;
        
        durabilityHolder.SetActive(false);
        backgroundImage.color = isSelected ? selectColor : backgroundColor;
        quantityText.enabled = false;
        regularColor = backgroundColor;
        this.onClickAction = onClickAction;
        cardImage.enabled = image != null;

        if (image != null)
        {
            // The placeholder sprite is tinted black at 50/255 alpha, so it shows as a faint
            // silhouette.
            cardImage.color = new Color(0, 0, 0, 50f / 255f);
            if (setNativeSize)
            {
                cardImage.SetNativeSize();
            }
            else
            {
                var rt = cardImage.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(0, 0);
                rt.anchorMax = new Vector2(1, 1);
                rt.offsetMax = new Vector2(-10,-4);
                rt.offsetMin = new Vector2(10,4);
            }
        }
    }

    /// <summary>
    /// Runs only when the tag, quantity text and price text are all assigned. It replaces the bare
    /// count with a form such as "x3" and adds the currency sign to the price.
    /// </summary>
    public void SetLabel(Card card, int quantity, int price = 0)
    {
        if (quantityTag != null && quantityText != null && priceText != null)
        {
            quantityTag.SetActive(card.cardInfo.isStackable && card.cardInfo.stackSize > 1);
            priceText.text = price + "₴";
            quantityText.text = "x" + quantity;
            cardText.text = LocalizationManager.GetTranslation(card.cardInfo.TitleLanguageKey);
        }
    }

    public void OnClick()
    {
        onClickAction?.Invoke(this);
    }

    /// <summary>
    /// Non-selectable cards ignore both Select and Deselect. Turning off fillCenter on the
    /// background makes the highlight an outline in selectColor.
    /// </summary>
    public void Select()
    {
        if (!isSelectable)
            return;
        
        isSelected = true;
        backgroundImage.fillCenter = false;
        backgroundImage.color = selectColor;
    }

    public void Deselect()
    {
        if (!isSelectable)
            return;
        
        isSelected = false;
        backgroundImage.fillCenter = true;
        backgroundImage.color = regularColor;
    }
}
