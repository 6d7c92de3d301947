/*
 * Defines the three languages, each with its own display name and string-file suffix.
 * LocaleManager holds the current language, starting at JP, and SetLocaleLanguage stores the
 * language it is given.
 */
using System;
using UnityEngine;

public enum eLocaleLanguage
{
	JP,
	EN,
	CN,
}

public static class LocaleLanguageExtension
{
	/// <summary>
	/// The language's own name.
	/// </summary>
	public static string GetName( this eLocaleLanguage _lang ) {
		switch( _lang ) {
			case eLocaleLanguage.EN:	return "English";
			case eLocaleLanguage.CN:	return "中文";
			// JP falls to the default, as does any value outside the enum.
			default:					return "日本語";
		}
	}

	/// <summary>
	/// The suffix of the language's string files.
	/// </summary>
	public static string GetEventName( this eLocaleLanguage _lang ) {
		switch( _lang ) {
			case eLocaleLanguage.EN:	return "_en";
			case eLocaleLanguage.CN:	return "_cn";
			// The empty suffix means Japanese file names carry no suffix.
			default:					return "";
		}
	}
}

public class LocaleSetting
{
	public int GetLocaleLanguageLength() {
		// Counts the enum's values, which is 3 here.
		return Enum.GetValues( typeof( eLocaleLanguage ) ).Length;
	}
}

public class LocaleManager : SingletonMonoBehaviour<LocaleManager>
{
	public eLocaleLanguage m_now_language = eLocaleLanguage.JP;
	public LocaleSetting LocaleSetting = new LocaleSetting();

	void Awake() {
		CheckInstance();
	}

	public void SetLocaleLanguage( eLocaleLanguage _lang, bool _isSave, bool _isUpdate ) {
		m_now_language = _lang;
	}
}
