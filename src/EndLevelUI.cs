/*
 * Runs the end-of-floor screen, where the player sorts cards between inventory and backpack, sees
 * the next floor's number and room odds, then moves on or goes back. UpdateData binds both
 * inventory views to the active player's inventory, sizes the inventory grid to the screen, and
 * fills one pooled bar per room probability of the next level description. Proceed asks before
 * recycling any inventory items and only then advances through NextLevel. Back empties the
 * backpack before returning to the level screen. The two Switch methods swap the content's layout
 * group and reshape the info table for the screen orientation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using I2.Loc;

public class EndLevelUI : UIScreen, IAdaptiveUI
{
	// fields
	[SerializeField] Text backButtonText;
	[SerializeField] Text proceedButtonText;
	[SerializeField] Text screenTitleText;
	[SerializeField] Text screenDescriptionText;
	[SerializeField] Text backpackCaptionText;
	[SerializeField] Text floorTitleText;
	[SerializeField] Text floorDescriptionText;
	[SerializeField] UIInventory playerInventory;
	[SerializeField] UIInventory backpackInventory;
	[SerializeField] RectTransform uiRectTransform;
	[SerializeField] RectTransform cardSelectionFrame;
	List<RoomBarUI> roomProbabilityBars = new List<RoomBarUI>();
	[SerializeField] GridLayoutGroup inventoryGridLayout;
	[SerializeField] GridLayoutGroup backpackGridLayout;
	[SerializeField] GridLayoutGroup infoTableGridLayout;
	[SerializeField] GameObject contentGameObject;
	[SerializeField] Transform roomBarsHolder;
	VerticalLayoutGroup verticalLayoutGroup;
	HorizontalLayoutGroup horizontalLayoutGroup;


	// public methods
	public void SwitchToLandscape()
	{
		// The other orientation's group is destroyed immediately, not at frame end, so the content
		// object never carries both layout groups at once.
		if (verticalLayoutGroup != null)
			DestroyImmediate(verticalLayoutGroup);
		// The null guard makes repeated calls harmless; the info table is only reshaped when the
		// group is first created, here as a single 600-wide column.
		if (horizontalLayoutGroup == null)
		{
			horizontalLayoutGroup = contentGameObject.AddComponent<HorizontalLayoutGroup>();
			horizontalLayoutGroup.spacing = 20f;
			infoTableGridLayout.constraintCount = 1;
			infoTableGridLayout.cellSize = new Vector2(600f, 72f);
		}
	}

	public void SwitchToPortrait()
	{
		if (horizontalLayoutGroup != null)
			DestroyImmediate(horizontalLayoutGroup);
		if (verticalLayoutGroup == null)
		{
			verticalLayoutGroup = contentGameObject.AddComponent<VerticalLayoutGroup>();
			verticalLayoutGroup.spacing = 20f;
			// Portrait splits the info table into two 500-wide columns instead of one wide column.
			infoTableGridLayout.constraintCount = 2;
			infoTableGridLayout.cellSize = new Vector2(500f, 72f);
		}
	}

	public override ScreenType GetScreenType()
	{
		return ScreenType.EndLevel;
	}

	public override void Show(bool isFading = false)
	{
		base.Show(isFading);
	}

	public override void UpdateData()
	{
		// Both views show the same player inventory; the backpack view differs only through the
		// ItemsLimit set below.
		playerInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);
		backpackInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);

		// HACK -50f to account for padding
		int horizontalInventoryItems = (int)((Screen.height > Screen.width ? uiRectTransform.rect.width - 50f : uiRectTransform.rect.width - 620f - 50f) / (inventoryGridLayout.cellSize.x + inventoryGridLayout.spacing.x));
		// Column count is the usable width divided by cell width plus spacing, truncated by the
		// int cast. Landscape also reserves 620, the 600 info column plus 20 spacing. For example,
		// width 1920, cell 100 and spacing 10 give (1920 - 620 - 50) / 110 = 11.36, so 11 columns.
		inventoryGridLayout.constraintCount = horizontalInventoryItems;

		// The level's Number is shown one higher in Roman numerals, so Number 2 is shown as floor
		// 3.
		floorTitleText.text = LocalizationManager.GetTranslation("FLOOR") + " " + UIManager.ToRoman(GameManager.Instance.CurrentLevel.Number+1);

		int backpackCapacity = GameManager.Instance.ActivePlayer.inventory.BackpackCapacity;
		// The limit is set before the refreshes so the backpack view is rebuilt with the current
		// capacity.
		backpackInventory.ItemsLimit = backpackCapacity;
		playerInventory.UpdateInventory();
		backpackInventory.UpdateInventory();

		backpackCaptionText.text = backpackCapacity + " " + LocalizationManager.GetTranslation("CAPACITY").ToLower();

		List<RoomProbability> roomProbabilities = GameManager.Instance.NextLevelDescription.baseRoomProbabilities;
	
		// The pool is resized to the probability count before indexing, so bar i shows the i-th
		// entry in list order.
		Utility.NormalizeItemsPool(ref roomProbabilityBars,  PrefabManager.Instance.roomBarPrefab, roomBarsHolder, roomProbabilities.Count);
		int i = 0;
		foreach (RoomProbability roomProbability in roomProbabilities)
		{
			roomProbabilityBars[i].Init(roomProbability.roomType, roomProbability.probability);
			i++;
		}
	}

	public override void UpdateLanguage()
	{
		screenTitleText.text = LocalizationManager.GetTranslation("ENDLEVEL_TITLE");
		screenDescriptionText.text = LocalizationManager.GetTranslation("ENDLEVEL_DESCRIPTION");

		// The capacity caption is only refreshed while a player exists; otherwise it keeps its
		// previous text.
		if (GameManager.Instance.ActivePlayer != null)
		{
			int backpackCapacity = GameManager.Instance.ActivePlayer.inventory.BackpackCapacity;
			backpackCaptionText.text = backpackCapacity + " " + LocalizationManager.GetTranslation("CAPACITY").ToLower();
		}

		// bottom row
		backButtonText.text = LocalizationManager.GetTranslation("BACK");
		proceedButtonText.text = LocalizationManager.GetTranslation("PROCEED");

		playerInventory.UpdateLanguage();
		backpackInventory.UpdateLanguage();

		foreach (RoomBarUI roomBarUI in roomProbabilityBars)
		{
			roomBarUI.UpdateLanguage();
		}
	}
	public void Proceed()
	{
		Player player = GameManager.Instance.ActivePlayer;
		// If the inventory holds items, the player must confirm. Continue recycles them, logs the
		// amount RecycleInventory returns, plays the gold sound and advances. Cancel only closes
		// the dialog.
		if (player.inventory.InventoryItemsCount(true) > 0)
		{
			UIManager.Instance.ShowDialog(new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_SELL_CARDS"), new EventButtonDetails(LocalizationManager.GetTranslation("CONTINUE"), () =>
			{
				UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_RECYCLE_INVENTORY", new string[] { player.inventory.RecycleInventory().ToString() }, ConsoleMessageType.Regular));
				SoundManager.Play(GameManager.Instance.goldSound);
				NextLevel();
			}), new EventButtonDetails(LocalizationManager.GetTranslation("CANCEL"))));
		}
		else
		{
			NextLevel();
		}
	}

	public void NextLevel()
	{
		// The level is advanced before the screen switch, so the level screen opens on the new
		// floor.
		GameManager.Instance.NextLevel();
		UIManager.Instance.SetScreen(ScreenType.GameLevel);
	}

	public void Back()
	{
		// Backpack contents are discarded, not kept, when leaving this screen backwards.
		GameManager.Instance.ActivePlayer.inventory.EmptyBackpack();
		UIManager.Instance.SetScreen(ScreenType.GameLevel);
	}
}
