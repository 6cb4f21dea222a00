using System.Collections.Generic;

namespace TorriTia.Core.Services.Locale
{
	/// <summary>
	/// Texts by id for one language.
	/// </summary>
	public class TableLocaleSource
	{
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public void setLocaleMapping(string textID, string text)
		{
			texts[textID] = text;
		}

		public bool hasMapping(string textID)
		{
			return texts.ContainsKey(textID);
		}

		public string getText(string textID)
		{
			string t;
			return texts.TryGetValue(textID, out t) ? t : null;
		}
	}

	/// <summary>
	/// A form's translations: one text table per language and the language in use.
	/// </summary>
	public class Localizer
	{
		private readonly Dictionary<string, TableLocaleSource> locales = new Dictionary<string, TableLocaleSource>();
		private readonly List<string> order = new List<string>();
		private string current;
		private string defaultLocale;

		public void addAvailableLocale(string locale)
		{
			if (!locales.ContainsKey(locale))
			{
				locales[locale] = new TableLocaleSource();
				order.Add(locale);
			}
		}

		public TableLocaleSource getSource(string locale)
		{
			addAvailableLocale(locale);
			return locales[locale];
		}

		public void setDefaultLocale(string locale)
		{
			defaultLocale = locale;
			if (current == null)
				current = locale;
		}

		public string[] getLanguages()
		{
			return order.ToArray();
		}

		public string getLocale()
		{
			return current ?? defaultLocale ?? (order.Count > 0 ? order[0] : null);
		}

		public void setLocale(string locale)
		{
			if (!locales.ContainsKey(locale))
				throw new KeyNotFoundException("No language " + locale);
			current = locale;
		}

		/// <summary>
		/// Whether any language holds the text.
		/// </summary>
		public bool HasText(string textID)
		{
			foreach (TableLocaleSource s in locales.Values)
				if (s.hasMapping(textID)) return true;
			return false;
		}

		/// <summary>
		/// The text in the language in use, else in the default language; null when neither has it.
		/// </summary>
		public string getText(string textID)
		{
			string locale = getLocale();
			string t = locale != null && locales.ContainsKey(locale) ? locales[locale].getText(textID) : null;
			if (t == null && defaultLocale != null && locales.ContainsKey(defaultLocale))
				t = locales[defaultLocale].getText(textID);
			return t;
		}

		/// <summary>
		/// A text held by another localizer (root) is looked up there.
		/// </summary>
		public string getLocalizedText(object root, string textID)
		{
			Localizer owner = root as Localizer;
			return (owner ?? this).getText(textID);
		}
	}

	/// <summary>
	/// The program-wide localizer and its message texts.
	/// </summary>
	public static class Localization
	{
		private static readonly Localizer global = new Localizer();

		public static Localizer getGlobalLocalizerAdvanced()
		{
			return global;
		}

		/// <summary>
		/// A message by key with its argument; the key and argument when no text is known.
		/// </summary>
		public static string Get(string key, string arg)
		{
			string t = global.getText(key);
			return t != null ? t.Replace("${0}", arg) : key + " " + arg;
		}
	}
}
