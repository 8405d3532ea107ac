using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hit-zone chooser over the enemy in battle: a button per TargetType (Head, Body, Legs, in that
/// order) sets the player's target, and the chosen zone is highlighted.
/// </summary>
public class SelectTargetPopup : UIPopup {
	[SerializeField] private Button[] targetButtons = null;
	[SerializeField] private GameObject[] targetHighlights = null;

	private TargetType target = TargetType.Body;

	private void Awake() {
		for (int i = 0; i < targetButtons.Length; i++) {
			TargetType buttonTarget = (TargetType)i;
			targetButtons[i].onClick.AddListener(() => SelectTarget(buttonTarget));
		}
	}

	public void SetTarget(TargetType target) {
		this.target = target;
		UpdateData();
	}

	/// <summary>
	/// The battle screen is refreshed, because the skills' chances and the stats depend on the zone.
	/// </summary>
	private void SelectTarget(TargetType target) {
		GameManager.Instance.ActivePlayer.Target = target;
		SetTarget(target);
		UIManager.Instance.UpdateScreen(ScreenType.Battle);
	}

	public override void UpdateLanguage() {
	}

	public override void UpdateData() {
		for (int i = 0; i < targetHighlights.Length; i++) {
			targetHighlights[i].SetActive(i == (int)target);
		}
	}
}
