/*
 * Serves as the base for full screens. Subclasses supply the screen type, data refresh and
 * localization, and this class shows and hides through a tween on the CanvasGroup alpha. Show sets
 * the music, show sound, low-pass dimming and optional blur, calls UpdateData, then fades in or
 * snaps to visible and activates the object. Hide disables interaction at once and, when fading,
 * leaves deactivation to OnFadeOut when the tween finishes, and Update sends Cancel presses to the
 * fallback screen when no popup is open.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class UIScreen : MonoBehaviour, IMultilingual {
	[SerializeField] protected CanvasGroup canvasGroup;

	[SerializeField] protected bool isBlurred;

	[SerializeField] protected float showTime = 1.0f;
	[SerializeField] protected float showDelay = 0.2f;
	[SerializeField] protected float hideTime = 0.7f;

	[SerializeField] protected bool quitOnBackButton;
	[SerializeField] protected UIScreen fallbackScreen;

	[SerializeField] protected SoundEntity backgroundMusic;
	[SerializeField] protected SoundEntity showSound;

	[SerializeField] bool dimSound;

	public abstract void UpdateLanguage();
	public abstract void UpdateData();
	public abstract ScreenType GetScreenType();

	public virtual void HidePopups() {

	}

	public bool IsBlurred {
		get {
			return isBlurred;
		}
	}

	protected virtual void Update() {
		if (UIPopup.activePopupsNum == 0 && Input.GetButtonDown("Cancel") && fallbackScreen != null) {
			UIManager.Instance.SetScreen(fallbackScreen.GetScreenType());
		}
	}

	public virtual void Show(bool isFading = false) {
		if (backgroundMusic != null) {
			SoundManager.PlayBackgroundMusic(backgroundMusic);
		} else {
			GameManager.Instance.musicSource.Stop();
		}

		if (showSound != null) {
			SoundManager.Play(showSound);
		}

		UIManager.Instance.ToggleLowpass(dimSound);

		UpdateData();

		// Blur follows this screen's flag only when the global blur setting is on; otherwise the
		// camera's blur is left as it is.
		if (UIManager.Instance.IsSettingActive(SettingType.Blur)) {
			UIManager.Instance.levelCamera.ToggleBlur(isBlurred);
		}

		// With a hide time set, this runs even on an active screen, so that a hide fade still in
		// progress is stopped.
		if (!gameObject.activeSelf || hideTime > 0) {
			if (hideTime > 0) {
				// Stops any running tween on the object, including a fade-out whose completion
				// would otherwise deactivate the screen after it was shown.
				iTween.Stop(gameObject);
			}

			if (showTime > 0 && isFading) {
				// The fade starts from the current alpha, so an interrupted hide fades back up
				// from where it stopped; iTween calls UpdateAlpha by name on each step.
				iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", canvasGroup.alpha, "to", 1, "delay", showDelay, "time", showTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject));
			} else {
				canvasGroup.alpha = 1;
			}

			canvasGroup.interactable = true;
			gameObject.SetActive(true);
		}
	}

	public virtual void Hide(bool isFading = false) {
		// Mirrors Show: with a show time set, this runs even on an inactive object, so a show fade
		// still in progress is stopped.
		if (gameObject.activeSelf || showTime > 0) {
			canvasGroup.interactable = false;

			if (showTime > 0) {
				iTween.Stop(gameObject);
			}

			if (hideTime > 0 && isFading) {
				// The object stays active during the fade and is deactivated only when OnFadeOut
				// is called at the end.
				iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", canvasGroup.alpha, "to", 0, "time", hideTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject, "oncomplete", "OnFadeOut", "oncompletetarget", gameObject));
			} else {
				canvasGroup.alpha = 0;
				gameObject.SetActive(false);
			}
		}
	}

	protected void OnFadeOut() {
		gameObject.SetActive(false);
	}

	protected void UpdateAlpha(float alpha) {
		canvasGroup.alpha = alpha;
	}
}
