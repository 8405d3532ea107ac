using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A run's results: the outcome, the hero, the run's figures and per-floor charts of the hero's
/// value, the value gathered and the rooms rolled. Opened at the end of a live run and from the
/// high scores.
/// </summary>
public class GameOverPopup : UIPopup {
	[SerializeField] private Text titleText = null;
	[SerializeField] private Text heroText = null;
	[SerializeField] private Transform statsTransform = null;
	[SerializeField] private UIDiagram heroValueDiagram = null;
	[SerializeField] private UIDiagram valueGatheredDiagram = null;
	[SerializeField] private UIDiagram roomsDiagram = null;
	[SerializeField] private Button closeButton = null;
	[SerializeField] private Text closeButtonText = null;

	private EventsData data;
	private Player player;
	private bool isLiveRun;
	private List<UIRow> statRows = new List<UIRow>();

	/// <summary>
	/// A live run ends with "continue" to the caller; a record from the high scores closes with "back".
	/// </summary>
	public void Init(EventsData data, Player player, UnityAction onClose, bool isLiveRun) {
		this.data = data;
		this.player = player;
		this.isLiveRun = isLiveRun;
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(onClose);
	}

	public override void UpdateLanguage() {
		UpdateData();
	}

	public override void UpdateData() {
		if (data == null) {
			return;
		}

		// A victory is recorded with the score 100, which no lost run reaches.
		titleText.text = LocalizationManager.GetTranslation(data.finalScore == 100 ? "VICTORY" : "GAME_OVER");
		heroText.text = LocalizationManager.GetTranslation(player.NameLanguageKey) + ", " + LocalizationManager.GetTranslation("LEVEL").ToLower() + " " + player.Level;
		closeButtonText.text = LocalizationManager.GetTranslation(isLiveRun ? "CONTINUE" : "BACK");

		string[,] stats = {
			{ "SCORE", data.finalScore.ToString() },
			{ "DIFFICULTY", LocalizationManager.GetTranslation(data.difficulty.ToString().ToUpper() + "_DIFFICULTY") },
			{ "FLOOR", UIManager.ToRoman(Mathf.Max(1, data.maxFloorReached)) },
			{ "TURNS", data.turnsMade.ToString() },
			{ "ENEMIES_KILLED", data.EnemiesKilledTotal.ToString() },
			{ "ROOMS_REVEALED", data.RevealedRoomsNumber.ToString() },
			{ "VALUE_GATHERED", data.TotalPickedValue.ToString() },
			{ "HERO_VALUE", data.FinalHeroValue.ToString() }
		};
		Utility.NormalizeItemsPool(ref statRows, PrefabManager.Instance.uiRowPrefab, statsTransform, stats.GetLength(0));
		for (int i = 0; i < stats.GetLength(0); i++) {
			statRows[i].Init(LocalizationManager.GetTranslation(stats[i, 0]), stats[i, 1], ConsoleMessageType.Regular, true);
		}

		heroValueDiagram.Init(data.heroValuePerLevel);
		valueGatheredDiagram.Init(data.valueGatheredPerLevel);
		roomsDiagram.Init(data.roomsRolledNumber);
	}
}
