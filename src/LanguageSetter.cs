/*
 * Drives a language picker that cycles through the supported languages plus an automatic mode.
 * Each choice is shown in a text label, passed as a code to UIManager and saved to player prefs.
 * Index -1 stands for automatic mode, which follows the device's system language.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSetter : MonoBehaviour
{
	[SerializeField]
	private Text languageText;

	private SupportedLanguage selectedLanguage;
	private LanguageList supportedLanguages;
	private int languageIndex;

	private void Awake () {
		Init();
	}

	private void Init () {
		supportedLanguages = UIManager.Instance.supportedLanguages;
		// A saved code no longer in the list falls back to auto.
		string code = Utility.GetStringPlayerPrefs("LANGUAGE", "auto");
		SelectLanguage(supportedLanguages.GetLanguage(code) == null ? "auto" : code);
	}

	/// <summary>
	/// The last language wraps to -1 (auto); from auto, -1 + 1 gives index 0.
	/// </summary>
	public void NextLanguage () {
		if (languageIndex == supportedLanguages.LanguagesNum - 1)
			languageIndex = -1;
		else
			languageIndex = (languageIndex + 1) % supportedLanguages.LanguagesNum;

		SelectLanguage(languageIndex);
	}

	/// <summary>
	/// Index 0 goes to auto and auto goes to the last language, so with three languages the
	/// backward order is 0, auto, 2, 1, 0.
	/// </summary>
	public void PreviousLanguage () {
		if (languageIndex == 0)
			languageIndex = -1;
		else if (languageIndex == -1)
			languageIndex = supportedLanguages.LanguagesNum - 1;
		else
			languageIndex = (languageIndex - 1) % supportedLanguages.LanguagesNum;

		SelectLanguage(languageIndex);
	}

	private void SelectLanguage (int index) {
		if (index == -1)
		{
			SelectLanguage("auto");
			return;
		}

		SelectLanguage(supportedLanguages.GetLanguage(index).languageCode);
	}

	private void SelectLanguage (string code) {
		if (code == "auto")
		{
			selectedLanguage = null;
			languageText.text = "Auto - " + supportedLanguages.GetLanguageName(Application.systemLanguage);
			languageIndex = -1;
			UIManager.Instance.UpdateLanguage(supportedLanguages.GetLanguageCode(Application.systemLanguage));
		}
		else
		{
			selectedLanguage = supportedLanguages.GetLanguage(code);
			languageText.text = selectedLanguage.Name;
			languageIndex = supportedLanguages.GetLanguageIndex(selectedLanguage);
			UIManager.Instance.UpdateLanguage(code);
		}
		// Saves the literal "auto" rather than the resolved code, so the system language is read
		// again on the next start.
		Utility.SetStringPlayerPrefs("LANGUAGE", code);
	}
}
