/*
 * Holds the serialized list of supported languages and answers lookups by system language, code or
 * index, each a linear scan over the list. Lookups returning a code or name fall back to English
 * values when nothing matches, while lookups returning a SupportedLanguage or an index give null
 * or -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LanguageList {
	[SerializeField]
	private List<SupportedLanguage> languages	= new List<SupportedLanguage>();

	public int LanguagesNum { get { return languages.Count; } }

	public string GetLanguageCode(SystemLanguage language) {
		foreach (var lang in languages)
		{
			if (lang.language == language)
				return lang.languageCode;
		}

		// default fallback
		return "en";
	}

	public string GetLanguageName(string languageCode) {
		foreach (var lang in languages)
		{
			if (lang.languageCode == languageCode)
				return lang.Name;
		}

		// default fallback
		return "English";
	}

	public string GetLanguageName(SystemLanguage language) {
		foreach (var lang in languages)
		{
			if (lang.language == language)
				return lang.Name;
		}

		// default fallback
		return "English";
	}

	/// <summary>
	/// Sorts in place by display name through SupportedLanguage.CompareTo, so indices from
	/// GetLanguageIndex change afterwards.
	/// </summary>
	public void Sort () {
		languages.Sort();
	}

	public SupportedLanguage GetLanguage (string code) {
		foreach (var lang in languages)
		{
			if (lang.languageCode == code)
				return lang;
		}

		return null;
	}

	public SupportedLanguage GetLanguage (int index) {
		if (index < 0 || index >= languages.Count)
			return null;

		return languages[index];
	}

	/// <summary>
	/// Compares by reference, so only objects taken from this list are found.
	/// </summary>
	public int GetLanguageIndex (SupportedLanguage language) {
		int i = 0;
		foreach (var lang in languages)
		{
			if (lang == language)
				return i;
			else
				i++;
		}

		return -1;
	}
}
