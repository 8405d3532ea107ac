/*
 * Maps a Unity SystemLanguage to a code; display name and sort order both come from the enum name.
 */
using System;
using UnityEngine;

[Serializable]
public class SupportedLanguage : IComparable {
	public SystemLanguage language;
	public string languageCode;

	public string Name { get { return language.ToString(); } }

	public int CompareTo (object other) {
		return Name.CompareTo((other as SupportedLanguage).Name);
	}
}
