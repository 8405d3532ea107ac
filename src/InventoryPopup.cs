using UnityEngine;

/// <summary>
/// The hero's inventory in the level, shown through a UIInventory bound to the player's cards.
/// </summary>
public class InventoryPopup : UIPopup {
	[SerializeField] private UIInventory inventory = null;

	public override void UpdateLanguage() {
		inventory.UpdateLanguage();
	}

	public override void UpdateData() {
		if (GameManager.Instance.ActivePlayer == null) {
			return;
		}

		inventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);
		inventory.UpdateInventory(false);
	}
}
