/*
 * Pop-up panel describing a room type, optionally with a button to spend a matching room card.
 * Show places the panel right after the calling row and sets its localized text. When a usable
 * card is passed, Show wires the button to a dialog offering two uses. Revealing the room sets
 * Roulette.rolledRoom and unlocks it after the highlight. Adding luck raises the roulette bonus by
 * 30 and regenerates it. Both uses remove one copy of the card from the active player's inventory.
 * ToggleLock keeps the button disabled while isLocked is set, including across later Show calls.
 */
using I2.Loc;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RoomDescriptionUI : MonoBehaviour
{
    [SerializeField] private Text descriptionText;
    [SerializeField] private Button useCardButton;
    [SerializeField] private Image buttonImage;
    [SerializeField] private Text buttonCaptionText;

    private bool isLocked;

    public void ToggleLock(bool isLocked)
    {
        this.isLocked = isLocked;
        useCardButton.interactable = !isLocked;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(Transform caller, RoomType roomType, bool showCard = false, Card card = null)
    {
        gameObject.SetActive(true);
        // The panel is moved to the end before reading the caller's index. Example: children
        // [panel, A, B] with caller A. Without this step, index 2 would put the panel after B.
        // With it, the order becomes [A, B, panel], then [A, panel, B].
        transform.SetAsLastSibling();
        transform.SetSiblingIndex(caller.GetSiblingIndex() + 1);
        // Translations mark line breaks as "<br>", which the UI Text expects as newlines.
        descriptionText.text = LocalizationManager.GetTranslation("ROOM_DESCRIPTION_" + roomType.ToString().ToUpper()).Replace("<br>", "\n");

        // Clearing old handlers stops a previous card's action from firing when the panel is
        // reused for another room.
        useCardButton.onClick.RemoveAllListeners();
        if (showCard)
        {
            useCardButton.gameObject.SetActive(true);
            if ((card != null) && (card.quantity > 0))
            {
                // A usable card still respects the lock, so ToggleLock(true) wins over having
                // cards.
                useCardButton.interactable = !isLocked;
                buttonImage.gameObject.SetActive(true);
                buttonCaptionText.enabled = false;
                buttonImage.sprite = Spawner.Instance.GetRoomCardInfo(roomType).image;

                useCardButton.onClick.AddListener(() => {
                    OnUseRoomCard(card);
                });
            }
            else
            {
                // With no card or zero quantity, the image is swapped for a "no cards" caption and
                // the button stays disabled.
                useCardButton.interactable = false;
                buttonImage.gameObject.SetActive(false);
                buttonCaptionText.enabled = true;
                buttonCaptionText.text = LocalizationManager.GetTranslation("INVENTORY_NO_CARDS");
            }
        }
        else
        {
            useCardButton.interactable = false;
            useCardButton.gameObject.SetActive(false);
        }
        
    }

    private void OnUseRoomCard(Card clickedCard)
    {
        string description = LocalizationManager.GetTranslation("MESSAGE_USE_CARD");
        ModalDialogDetails dialog = new ModalDialogDetails(description,
            new EventButtonDetails(LocalizationManager.GetTranslation("REVEAL") + " " + LocalizationManager.GetTranslation(clickedCard.cardInfo.TitleLanguageKey).ToLower(), () => {
                UseForRoom(clickedCard);
            }),
            new EventButtonDetails(LocalizationManager.GetTranslation("LUCK") + " +30", () => {
                UseForLuck(clickedCard);
            }),
            new EventButtonDetails(LocalizationManager.GetTranslation("CANCEL")));

        // The spawned card object is shown inside the dialog as its content.
        dialog.contentObjects = new GameObject[] { Spawner.Instance.SpawnCard(clickedCard) };
        UIManager.Instance.ShowDialog(dialog);
    }


    private void UseForRoom(Card card)
    {
        // The check runs before RemoveCard. A quantity of 1 means this is the last copy, so the
        // panel closes rather than offering a card that is gone.
        if (card.quantity == 1)
        {
            Hide();
        }

        Roulette.rolledRoom = ((RoomCardInfo)card.cardInfo).roomType;

        // The room is unlocked only in the highlight callback, once the roulette animation has
        // finished.
        GameManager.Instance.roulette.HighlightRolledRoom(() => {
            GameManager.Instance.UnlockSelectedRoom(((RoomCardInfo)card.cardInfo).roomType);
        });
        
        GameManager.Instance.ActivePlayer.characterVisuals.ShowItem(card.cardInfo, true);
        GameManager.Instance.ActivePlayer.inventory.RemoveCard(card);
    }

    private void UseForLuck(Card card)
    {
        if (card.quantity == 1)
        {
            Hide();
        }

        // Each luck use adds 30 to the roulette's card bonus. Regenerating with the row's picked
        // type applies the bonus to the shown chances.
        GameManager.Instance.roulette.CardsBonusLuck += 30f;
        GameManager.Instance.ActivePlayer.inventory.RemoveCard(card);

        GameManager.Instance.roulette.Generate(RouletteUI.pickedRoomType);
    }
}
