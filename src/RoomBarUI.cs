/*
 * One row of the room roulette list: room image, colour, name and probability, plus an optional
 * card count. The private Init shows a display-only row: button off, no card count, the selected
 * sprite on its backgrounds. The public Init with a card and a RoomDescriptionUI makes the row
 * clickable. Clicking records the room type in RouletteUI.pickedRoomType, opens the description
 * panel with the card, and asks the roulette to regenerate for that type.
 */
using I2.Loc;

using UnityEngine;
using UnityEngine.UI;

public class RoomBarUI : MonoBehaviour
{
    [SerializeField] private Text probabilityText;
    [SerializeField] private Text roomLabelText;
    [SerializeField] private GameObject cardsQuantityObject;
    [SerializeField] private Text cardsQuantityText;
    [SerializeField] private Image roomProbabilityImage;
    [SerializeField] private Image roomNameImage;
    [SerializeField] private Image roomBackgroundImage;
    [SerializeField] private Image roomImage;
    [SerializeField] private RoomType type;
    [SerializeField] private Button button;
    [SerializeField] private Sprite selectedSprite;


    private RoomDescriptionUI roomDescription;
    private Card associatedCard;

    public void OnClick()
    {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.RouletteBarSelect);
        // This static value is later read by RoomDescriptionUI.UseForLuck to regenerate the
        // roulette for the same room type.
        RouletteUI.pickedRoomType = type;
        
        // The description panel is set only by the card-aware Init. Rows made by the display-only
        // Init skip this.
        if (roomDescription != null) roomDescription.Show(transform, type, true, associatedCard);

        GameManager.Instance.roulette.Generate(type);

    }

    public void OnShowDescription()
    {
        if (roomDescription != null) roomDescription.Show(transform, type);
    }

    public void Init(RoomType roomType, float probability)
    {
        Init(GameManager.Instance.roulette.GetSectorInfo(roomType), probability);
    }

    private void Init(Roulette.SectorInfo info, float probability)
    {
        roomProbabilityImage.sprite = selectedSprite;
        roomNameImage.sprite = selectedSprite;
        roomBackgroundImage.sprite = selectedSprite;

        button.enabled = false;
        cardsQuantityObject.SetActive(false);
        gameObject.SetActive(true);
        type = info.type;

        roomBackgroundImage.color = info.color;
        roomImage.sprite = info.image;
        // Format "0.#" keeps at most one decimal. Example: 12.34 gives "12.3%" and 50 gives "50%".
        probabilityText.text = probability.ToString("0.#") + "%";

        UpdateLanguage();
    }

    public void Init(Roulette.SectorInfo info, float probability, Card roomCard, RoomDescriptionUI roomDescription)
    {
        this.roomDescription = roomDescription;

        button.enabled = true;
        cardsQuantityObject.SetActive(true);

        associatedCard = roomCard;
        // Without a card, "-" is shown. A card with quantity 3 shows "x3".
        cardsQuantityText.text = roomCard == null ? "-" : "x" + roomCard.quantity;
        gameObject.SetActive(true);
        type = info.type;

        roomBackgroundImage.color = info.color;
        roomImage.sprite = info.image;
        probabilityText.text = probability.ToString("0.#") + "%";

        UpdateLanguage();
    }

    public void UpdateLanguage()
    {
        // The localization key is the upper-cased enum name. Example: RoomType.Cave gives the key
        // "CAVE".
        roomLabelText.text = LocalizationManager.GetTranslation(type.ToString().ToUpper());
    }


}
