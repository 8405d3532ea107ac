/*
 * Shows one tutorial slide at a time in a corner panel and keeps that slide, so the public Refresh
 * can redraw its text and progress later.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : UIPopup {

	[SerializeField]
	Text messageText = null;
	[SerializeField]
	Text actionsNumberText = null;
	[SerializeField]
	Text buttonText = null;
	[SerializeField]
	RectTransform popupTransform = null;
	
	TutorialSlide currentSlide = null;

	
	public override void UpdateData() {}

	public override void UpdateLanguage() {}

	public bool IsActive {
		get {
			return gameObject.activeSelf;
		}
	}

	public void Refresh () {
		if (currentSlide != null) {
			Refresh(currentSlide);
		}
	}

	void Refresh (TutorialSlide slide) {
		messageText.text = slide.SlideText;
		// Progress "made / total" appears only for slides that have an exit and need more than one
		// action, so 2 of 5 gives "2 / 5".
		actionsNumberText.text = (slide.HasNoExit || slide.ActionsNumberToComplete == 1) ? "" : slide.ActionsNumberMade + " / " + slide.ActionsNumberToComplete;
		// Slides with no exit offer Continue, the rest offer Skip.
		buttonText.text = slide.HasNoExit ? I2.Loc.LocalizationManager.GetTranslation("CONTINUE") : I2.Loc.LocalizationManager.GetTranslation("SKIP");
	}

	/// <summary>
	/// Bypasses UIPopup.Show, so there is no fade, sound dimming, UpdateData call or popup count
	/// change.
	/// </summary>
	public void Show (TutorialSlide slide) {
		// Mirrored slides anchor at the top left, 50 px in; the others anchor at the top right;
		// both sit 80 px down.
		if (slide.MirrorPosition) {
			popupTransform.anchorMin = new Vector2(0f, 1f);
			popupTransform.anchorMax = new Vector2(0f, 1f);
			popupTransform.pivot = new Vector2(0f, 1f);
			popupTransform.anchoredPosition = new Vector2(50f, -80f);
		} else {
			popupTransform.anchorMin = new Vector2(1f, 1f);
			popupTransform.anchorMax = new Vector2(1f, 1f);
			popupTransform.pivot = new Vector2(1f, 1f);
			popupTransform.anchoredPosition = new Vector2(-50f, -80f);
		}
		currentSlide = slide;
		Refresh(slide);
		gameObject.SetActive(true);
	}

	public void Hide () {
		gameObject.SetActive(false);
	}
}
