/*
 * Runs the in-level HUD. Update maps input buttons to popups, mining, or skipping a turn, but only
 * while no popup is open. UpdateData copies the active player's avatar, bars, level, floor, turn
 * and skill points into the widgets, shows the mine button only when the player can mine, and
 * refreshes the stats and inventory popups. Statuses are drawn through a pooled list of status
 * icons under the status bar, which the Switch methods reposition for each orientation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;


public class GameUI : UIScreen, IAdaptiveUI
{
	[SerializeField] PlayerStatsPopup playerStatsPopup;
	[SerializeField] InventoryPopup inventoryPopup;
	[SerializeField] SkillsPopup skillsPopup;
	[SerializeField] GameMenuPopup gameMenuPopup;
	[SerializeField] Image avatarImage;
	[SerializeField] Image avatarBackgroundImage;
	[SerializeField] Image healthImage;
	[SerializeField] Image hungerImage;
	[SerializeField] Text playerLevelText;
	[SerializeField] Text floorText;
	[SerializeField] Text turnText;
	[SerializeField] GameObject mineButton;
	[SerializeField] GameObject freePoints;
	[SerializeField] Text freePointsText;
	[SerializeField] Image xpBarImage;
	[SerializeField] Transform statusBarTransform;
	List<StatusUI> uiStatuses = new List<StatusUI>();


	protected override void Update()
	{
		// Shortcuts are ignored while any popup is open, so a key cannot stack a second popup over
		// the first.
		if (UIPopup.activePopupsNum == 0)
		{
			// The else-if chain handles at most one action per frame; Cancel wins if several
			// buttons fire together.
			if (Input.GetButtonDown("Cancel"))
			{
				gameMenuPopup.Show();
			}
			else if (Input.GetKeyDown(KeyCode.Menu) || Input.GetButtonDown("Inventory"))
			{
				inventoryPopup.Show();
			}
			else if (Input.GetButtonDown("Skills tree"))
			{
				skillsPopup.Show();
			}
			else if (Input.GetButtonDown("Character"))
			{
				playerStatsPopup.Show();
			}
			else if (Input.GetButtonDown("Mining"))
			{
				UIManager.Instance.ToggleMining();
			}
			else if (Input.GetButtonDown("Skip turn"))
			{
				GameManager.Instance.Wait();
			}
		}
	}

	public override void Show(bool isFading = false)
	{
		base.Show(isFading);
		// Stops any camera auto-move, such as the main menu's background pan, when the level
		// screen appears.
		UIManager.Instance.levelCamera.StopAutoMove();
	}

	public override ScreenType GetScreenType()
	{
		return ScreenType.GameLevel;
	}

	public override void UpdateLanguage()
	{
	}

	public override void HidePopups()
	{
		inventoryPopup.Hide();
	}

	public override void UpdateData()
	{	
		Player player = GameManager.Instance.ActivePlayer;
        avatarImage.sprite = player.avatarImage;
		avatarBackgroundImage.color = player.avatarColor;

		// XP fill is progress toward the next level's requirement and drops to empty at max level,
		// where no next level exists.
		xpBarImage.fillAmount = player.Level < player.MaxLevel ? player.Experience / player.LevelExperience(player.Level + 1) : 0f;
		healthImage.fillAmount = player.Health / player.MaxHealth;
		hungerImage.fillAmount = player.Hunger / player.MaxHunger;
		
        playerLevelText.text = player.Level.ToString();
		// Floor text reads current|max, for example 3|10.
		floorText.text = GameManager.Instance.CurrentLevel.Number.ToString() + "|" + GameManager.Instance.MaxLevel;
		turnText.text = GameManager.Instance.TurnNumber.ToString();

		freePoints.SetActive(player.SkillPoints > 0);
		freePointsText.text = player.SkillPoints.ToString();

		// Mining needs both an equipped utility item and the Mine skill. Otherwise the button
		// hides and mining mode is forced off, so it cannot stay on without the button.
		if (player.inventory.IsEquipped(EquipmentType.Utility) && player.HasSkill(SkillType.Mine))
		{
			mineButton.SetActive(true);
		}
		else
		{
			mineButton.SetActive(false);
			UIManager.Instance.ToggleMining(false);
		}

		playerStatsPopup.UpdateData();
		inventoryPopup.UpdateData();
		UpdateStatuses(GameManager.Instance.ActivePlayer.LevelStatuses);
	}

	public void SwitchToLandscape()
	{
		statusBarTransform.GetComponent<RectTransform>().anchoredPosition = new Vector3(140f, -10f);
	}

	public void SwitchToPortrait()
	{
		statusBarTransform.GetComponent<RectTransform>().anchoredPosition = new Vector3(150f, -90f);
	}

	void UpdateStatuses(List<CharacterStatus> statuses)
	{
		// The icon pool is resized to the status count before indexing; icons follow the order of
		// the list passed in.
		Utility.NormalizeItemsPool(ref uiStatuses,  PrefabManager.Instance.statusPicPrefab, statusBarTransform, statuses.Count);
		int i = 0;
		foreach (CharacterStatus status in statuses)
		{
			uiStatuses[i].Init(status);
			i++;
		}
	}
}
