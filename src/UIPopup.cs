using UnityEngine;

/// <summary>
/// Base popup: fades in and out through the CanvasGroup alpha, and counts the open popups that can
/// be dismissed.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public abstract class UIPopup : MonoBehaviour, IMultilingual {

	[SerializeField]
	protected CanvasGroup canvasGroup = null;
	[SerializeField]
	protected float showTime = 1f;
	[SerializeField]
	protected float hideTime = 0.7f;
	[SerializeField]
	protected bool allowHide = false;
	[SerializeField]
	protected bool downScaleOnDesktop = false;
	[SerializeField]
	bool dimSound = false;

	/// <summary>
	/// Counts only popups with allowHide set. It is incremented on Show and decremented on Hide,
	/// each only when the visibility actually changes.
	/// </summary>
	public static int activePopupsNum = 0;

	/// <summary>
	/// True from the start of a fading hide until the popup is shown again: its hide is counted.
	/// </summary>
	bool isFadingOut;

	public abstract void UpdateLanguage();

	public abstract void UpdateData();
	
	protected virtual void Update () {
		if (allowHide && Input.GetButtonDown("Cancel")) {
			Hide();
		}
	}
	
	public virtual void Show (bool isFading = false) {
		UpdateData();
		UIManager.Instance.ToggleLowpass(dimSound);
		if (downScaleOnDesktop) {
			transform.GetChild(0).transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}
		// Showing a popup that is already visible refreshes its data but skips the fade and the
		// count.
		if (!gameObject.activeSelf) {
			if (showTime > 0 & isFading) {
				canvasGroup.alpha = 0f;
				iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", 0f, "to", 1f, "time", showTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject));
			} else {
				canvasGroup.alpha = 1f;
			}
			gameObject.SetActive(true);
			isFadingOut = false;
			if (allowHide) {
				activePopupsNum++;
			}
		}
	}

	public virtual void Hide (bool isFading = false) {
		if (gameObject.activeSelf) {
			if (hideTime > 0f & isFading) {
				iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", 1f, "to", 0f, "time", hideTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject, "oncomplete", "OnFadeOut", "oncompletetarget", gameObject));
			} else {
				gameObject.SetActive(false);
			}
			// The count drops as soon as a fade-out starts, before OnFadeOut deactivates the
			// object, and only once for a popup hidden again while it fades.
			if (allowHide && !isFadingOut) {
				activePopupsNum--;
			}
			isFadingOut = gameObject.activeSelf;
		}
	}

	protected void OnFadeOut () {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// iTween calls this by name through "onupdate", so renaming it breaks the fades.
	/// </summary>
	protected void UpdateAlpha (float alpha) {
		canvasGroup.alpha = alpha;
	}
}
