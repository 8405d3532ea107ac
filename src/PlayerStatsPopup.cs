using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hero's sheet in the level: name and level, stats without hit-zone bonuses, level statuses
/// and traits.
/// </summary>
public class PlayerStatsPopup : StatsPopup {
	[SerializeField] private Text titleText = null;
	[SerializeField] private Transform statsTransform = null;
	[SerializeField] private Transform statusesTransform = null;
	[SerializeField] private Transform traitsTransform = null;

	private List<UIRow> statRows = new List<UIRow>();
	private List<UIRow> statusRows = new List<UIRow>();
	private List<UIRow> traitRows = new List<UIRow>();

	public override void UpdateLanguage() {
		UpdateData();
	}

	public override void UpdateData() {
		Player player = GameManager.Instance.ActivePlayer;
		// The language can change before a run has started, when there is no player yet.
		if (player == null) {
			return;
		}

		titleText.text = I2.Loc.LocalizationManager.GetTranslation(player.NameLanguageKey) + ", " + I2.Loc.LocalizationManager.GetTranslation("LEVEL").ToLower() + " " + player.Level;
		UpdateStats(player, ref statRows, statsTransform, false);
		UpdateLevelStatuses(player, ref statusRows, statusesTransform);
		UpdateTraits(player, ref traitRows, traitsTransform);
	}
}
