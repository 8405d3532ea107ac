/*
 * Shows one line of a popup list, either an icon with a title for statuses and passive skills, or
 * a title with a value coloured by sign or message type. Each Init overload turns the image, title
 * and value objects on or off for its layout, so a pooled row can be reused for a different kind.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRow : MonoBehaviour {

	[SerializeField]
	Image image = null;
	[SerializeField]
	Text title = null;
	[SerializeField]
	Text value = null;
	[SerializeField]
	Color neutralColor;
	[SerializeField]
	Color positiveColor;
	[SerializeField]
	Color negativeColor;

	public bool Enabled {
		set {
			gameObject.SetActive(value);
		}
	}

	public void Init (CharacterStatus status) {
		// A decayed status hides the whole row and leaves its old contents in place.
		if (status.IsDecayed) {
			gameObject.SetActive(false);
			return;
		}
		image.sprite = status.info.pic;
		image.color = status.info.picColor;
		// Non-permanent statuses add the remaining duration in brackets, for example " (3)".
		title.text = I2.Loc.LocalizationManager.GetTranslation(status.info.NameLanguageKey) + (status.info.isPermanent ? "" : " (" + status.CurrentDuration + ")");
		title.color = neutralColor;
		image.gameObject.SetActive(true);
		title.gameObject.SetActive(true);
		value.gameObject.SetActive(false);
	}

	public void Init (PassiveSkillInfo info) {
		image.sprite = info.pic;
		image.color = info.picColor;
		title.text = I2.Loc.LocalizationManager.GetTranslation(info.NameLanguageKey);
		title.color = neutralColor;
		image.gameObject.SetActive(true);
		title.gameObject.SetActive(true);
		value.gameObject.SetActive(false);
	}

	public void Init (string titleText, string valueText, ConsoleMessageType messageType, bool addSemicolon) {
		// Positive uses the positive colour, Regular the neutral one, and any other type the
		// negative one.
		title.color = messageType == ConsoleMessageType.Positive ? positiveColor : messageType == ConsoleMessageType.Regular ? neutralColor : negativeColor;
		value.color = messageType == ConsoleMessageType.Positive ? positiveColor : messageType == ConsoleMessageType.Regular ? neutralColor : negativeColor;
		title.text = titleText + (addSemicolon ? ":" : "");
		value.text = valueText;
		title.gameObject.SetActive(true);
		value.gameObject.SetActive(true);
		// The image is switched off only when one is assigned.
		if (image != null) {
			image.gameObject.SetActive(false);
		}
	}

	public void ChangeFontSize (int size) {
		title.fontSize = size;
		value.fontSize = size;
	}

	/// <summary>
	/// The colour follows the bonus sign, so -2 turns the row negative, and a non-zero target bonus
	/// prefixes the title with "* ".
	/// </summary>
	public void Init (string titleString, string valueString, float bonusStatsValue, float targetBonusValue = 0f) {
		if (bonusStatsValue < 0) {
			title.color = negativeColor;
			value.color = negativeColor;
		} else if (bonusStatsValue > 0) {
			title.color = positiveColor;
			value.color = positiveColor;
		} else {
			title.color = neutralColor;
			value.color = neutralColor;
		}
		title.text = (targetBonusValue != 0f ? "* " : "") + titleString + ":";
		value.text = valueString;
		image.gameObject.SetActive(false);
		title.gameObject.SetActive(true);
		value.gameObject.SetActive(true);
	}
}
