using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the room the roulette rolled (Roulette.rolledRoom) with its sector colour and picture.
/// </summary>
public class RoomRolledPopup : UIPopup {
	[SerializeField] private Image backgroundImage = null;
	[SerializeField] private Image roomImage = null;
	[SerializeField] private Text roomNameText = null;

	public override void UpdateLanguage() {
		UpdateData();
	}

	public override void UpdateData() {
		Roulette.SectorInfo info = GameManager.Instance.roulette.GetSectorInfo(Roulette.rolledRoom);
		// Nothing is rolled outside a roll.
		if (info == null) {
			return;
		}

		backgroundImage.color = info.color;
		roomImage.sprite = info.image;
		roomNameText.text = LocalizationManager.GetTranslation(info.type.ToString().ToUpper());
	}
}
