/*
 * Fills a full card view from a Card: localized title and description, the sprite at its native
 * size, the recycle price and a type label. Equipment cards also get one colored tag per stat
 * modifier, filled from the inspector-assigned tags in order, with the unused tags hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICard : MonoBehaviour
{
    [SerializeField]
    private CardTag priceTag;

    [SerializeField]
    private CardTag typeTag;

    [SerializeField]
    private CardTag[] additionalTags;

    [SerializeField]
    private GameObject additionalTagLine;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Text descriptionText;

    /// <summary>
    /// Entries are indexed by a stat type's integer value, so there must be one for every stat type
    /// in use.
    /// </summary>
    [SerializeField]
    private Color[] tagsColors;

    public void Init(Card card)
    {
        titleText.text = I2.Loc.LocalizationManager.GetTranslation(card.cardInfo.TitleLanguageKey);
        image.sprite = card.cardInfo.image;
        image.SetNativeSize();

        additionalTagLine.SetActive(false);

        priceTag.tagText.text = card.RecyclePrice + "₴";

        descriptionText.text = I2.Loc.LocalizationManager.GetTranslation(card.cardInfo.DescriptionLanguageKey);

        if (card.cardInfo.Type == CardType.Room)
        {
            typeTag.tagText.text = I2.Loc.LocalizationManager.GetTranslation("CARD_ROOM_TYPE");
        }
        else if (card.cardInfo.Type == CardType.Consumable)
        {
            typeTag.tagText.text = I2.Loc.LocalizationManager.GetTranslation("CARD_CONSUMABLE_TYPE");
        }
        else
        {
            // Any type other than room or consumable is treated as equipment and cast to
            // EquipmentCardInfo.
            var eqInfo = (EquipmentCardInfo) card.cardInfo;
            typeTag.tagText.text =
                I2.Loc.LocalizationManager.GetTranslation("CARD_LABEL_" + eqInfo.equipmentType.ToString().ToUpper());

            // The loop works on a copy, so used tags can be dropped from the front without
            // changing the serialized array. With three tags and two stats, the first two are
            // filled and the third is hidden. There must be at least as many tags as stat
            // modifiers.
            var tagsList = new List<CardTag>(additionalTags);

            foreach (var stat in eqInfo.statModifiers)
            {
                tagsList[0].tagText.text = stat.ToString();
                tagsList[0].tagText.color = UIManager.AdjustTextColorToBackground(tagsColors[(int) stat.statType]);
                tagsList[0].tagImage.color = tagsColors[(int) stat.statType];
                tagsList[0].gameObject.SetActive(true);
                tagsList.Remove(tagsList[0]);
                // The tag line is hidden at the start of Init and shown only once a stat tag has
                // been filled.
                additionalTagLine.SetActive(true);
            }

            foreach (var tag in tagsList)
            {
                tag.gameObject.SetActive(false);
            }
        }
    }
}
