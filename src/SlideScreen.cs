/*
 * Shows a single localized text slide and can play a sound with it. On proceed, it stops that
 * sound, moves to a preset next screen and runs a stored callback. The Show overload stores the
 * target, fade flag and callback before calling the base Show, so OnProceed uses whatever the last
 * call stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlideScreen : UIScreen {
	[SerializeField] private Text slideText;

	ScreenType nextScreen;
	bool isFading;
	System.Action callback;

	SoundEntity sound;

	public void OnProceed() {
		if (sound != null) {
			SoundManager.Stop(sound);
		}
		UIManager.Instance.SetScreen(nextScreen, isFading);
		if (callback != null) {
			callback();
		}
	}

	protected override void Update() {
		base.Update();

		// PingPong over 1.5 seconds divided by 6 makes the line spacing swing between 1 and 1.25.
		slideText.lineSpacing = 1 + Mathf.PingPong(Time.time, 1.5f) / 6;
	}

	public void Show(string slideTextKey, ScreenType nextScreen, bool isFading, System.Action callback, SoundEntity sound = null) {
		if(sound != null) {
			// Only a non-null sound is stored, so a call without one keeps the sound from an
			// earlier call, and OnProceed stops that one.
			this.sound = sound;
			SoundManager.Play(sound);
		}

		slideText.text = I2.Loc.LocalizationManager.GetTranslation(slideTextKey);
		this.nextScreen = nextScreen;
		this.isFading = isFading;
		this.callback = callback;

		Show(isFading);
	}

	public override ScreenType GetScreenType() {
		return ScreenType.TextSlide;
	}

	public override void UpdateData() {

	}

	public override void UpdateLanguage() {

	}
}
