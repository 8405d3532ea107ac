using UnityEngine;

/// <summary>
/// The hero's inventory in the level: the equipped slots and the cards, two UIInventory views of the player's cards.
/// </summary>
public class InventoryPopup : UIPopup {
	[SerializeField] private UIInventory inventory = null;
	[SerializeField] private UIInventory equipment = null;

	public override void UpdateLanguage() {
		inventory.UpdateLanguage();
	}

	public override void UpdateData() {
		if (GameManager.Instance.ActivePlayer == null) {
			return;
		}

		inventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);
		inventory.UpdateInventory(false);
		equipment.SetOwner(GameManager.Instance.ActivePlayer.inventory);
		equipment.UpdateInventory(false);
	}
}
