/*
 * Supplies the app's display texts from a set of named translations, each a flat map from a text
 * key to its wording, with a built-in English default for every key. The translation map comes
 * either from the constructor or from LoadTranslations, which reads StoredTranslation records.
 * SetTranslation then picks the active translation and records its name in per-instance state that
 * GetLanguage reads. Each text property calls GetText, which looks its key up in the active
 * translation and returns the default when the entry is missing or empty. StoreTranslationJsv
 * turns ini-style key : "value" text into a JSON map and saves it as the Customize.ini record. A
 * shared instance is published with SetCurrent and read back through Current; lookups need both a
 * loaded map and an active language name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using ServiceStack;
using ServiceStack.Text;

namespace Synotec.Common
{
	/// <summary>
	/// Each text property below is a public virtual getter over GetText, so a subclass can override
	/// any wording without a translation entry.
	/// </summary>
	public class AppStrings
	{
		/// <summary>
		/// Shared slot behind Current and SetCurrent; it stays null until SetCurrent runs.
		/// </summary>
		private static AppStrings _instance;
		/// <summary>
		/// Per-instance state; only the CurrentLanguage key is used, written by SaveState and read
		/// by GetLanguage.
		/// </summary>
		private Dictionary<string, string> _state = new Dictionary<string, string>();
		/// <summary>
		/// Receives the chosen translation name in SetTranslation, alongside the copy written to
		/// _state.
		/// </summary>
		private string __ProviderName;
		/// <summary>
		/// Backing field for Translations; LoadTranslations checks it for null to decide whether to
		/// build the map from stored records.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> __Translations;

		/// <summary>
		/// Leaves the translation map null, so LoadTranslations must run before any text property
		/// or GetAllStrings is read; otherwise indexing the null map throws NullReferenceException.
		/// </summary>
		public AppStrings()
		{
		}
		/// <summary>
		/// Stores the given map as is, without copying it, so later changes the caller makes to it
		/// show through. Because the map is then non-null, a later LoadTranslations call leaves it
		/// in place.
		/// </summary>
		public AppStrings(Dictionary<string, Dictionary<string, string>> translations)
		{
			this.Translations = translations;
		}
		/// <summary>
		/// Returns whatever SetCurrent last stored, or null if SetCurrent has never run.
		/// </summary>
		public static AppStrings Current
        {
            get
            {
				return _instance;
            }
        }

		/// <summary>
		/// Replaces the shared instance, and passing null clears it. The instance still needs a
		/// loaded map and an active language before its properties return text.
		/// </summary>
		public static void SetCurrent(AppStrings instance)
		{
			_instance = instance;
		}
		/// <summary>
		/// The outer key is a translation name such as English.ini, and the inner map goes from
		/// text key to wording. Members read through this property throw NullReferenceException
		/// while it is null.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> Translations
		{
			get { return this.__Translations; }
			set { this.__Translations = value; }
		}

		/// <summary>
		/// Returns the active translation's text for key. For example, with language fr-FR.ini
		/// whose map holds Yes = Oui, GetText("Yes", "Yes") returns Oui; if the entry is absent,
		/// null or empty, the default comes back. The active language name itself must be a key of
		/// Translations, or the indexer throws KeyNotFoundException before any fallback applies.
		/// </summary>
		protected string GetText(string key, string defaultText)
		{
			// Each test calls GetLanguage and indexes the outer map again. All of them see the
			// same name as long as nothing rewrites _state in between.
			if (!this.Translations[this.GetLanguage()].ContainsKey(key) || this.Translations[this.GetLanguage()][key] == null || String.IsNullOrEmpty(this.Translations[this.GetLanguage()][key]))
			{
				return defaultText;
			}
			return this.Translations[this.GetLanguage()][key];
		}

		/// <summary>
		/// Returns the active translation's own dictionary, not a copy, so edits made through it
		/// change what GetText returns afterwards. It throws KeyNotFoundException when no language
		/// is set or the set one is not loaded.
		/// </summary>
		public Dictionary<string, string> GetAllStrings()
		{
			return this.Translations[this.GetLanguage()];
		}

		/// <summary>
		/// Lists the names in the order the dictionary enumerates its keys, and an empty map gives
		/// an empty list. SetTranslation(int) and GetLanguageIndex both index this same list, so a
		/// position from one matches the other while the map is unchanged.
		/// </summary>
		public List<string> GetTranslationNames()
		{
			var result = new List<string>();
			foreach (var translation in this.Translations)
			{
				result.Add(translation.Key);
			}
			return result;
		}

		/// <summary>
		/// Reads the name last written by SaveState. Before any SaveState call the key is absent
		/// and this throws KeyNotFoundException.
		/// </summary>
		public string GetLanguage()
		{
			return _state["CurrentLanguage"];
		}

		/// <summary>
		/// Gives the position of the active name in GetTranslationNames, or -1 when that name is
		/// not a key of the map, for example after SetTranslation fell back to English.ini without
		/// such a translation being loaded.
		/// </summary>
		public int GetLanguageIndex()
		{
			return this.GetTranslationNames().IndexOf(this.GetLanguage());
		}


		/// <summary>
		/// Picks a translation by its position in GetTranslationNames. An index outside 0 to
		/// count-1 throws ArgumentOutOfRangeException from the list indexer before anything
		/// changes.
		/// </summary>
		public void SetTranslation(int index)
        {
			var translationName = this.GetTranslationNames()[index];
			// Dictionary keys are never null, so this test only skips an empty name, and for that
			// name the active language stays as it was.
			if (!String.IsNullOrEmpty(translationName))
			{
				this.SetTranslation(language: translationName);
			}
		}
		/// <summary>
		/// Chooses the active translation. With no argument it uses the device UI culture name plus
		/// .ini, for example fr-FR.ini. An unknown name falls back to the device name when that is
		/// loaded, and otherwise to English.ini.
		/// </summary>
		public void SetTranslation(string language = null)
		{
			if (language == null)
			{
				language = AppStrings.GetCI();
			}
			// Example: asked for de-DE.ini with English.ini and fr-FR.ini loaded on an fr-FR
			// device, de-DE.ini is not a key but fr-FR.ini is, so fr-FR.ini is chosen. On a de-CH
			// device neither name matches and English.ini is used.
			if (!this.Translations.ContainsKey(language))
			{
				// Stored translation not present in the Translations list (might have been stored in a previous version of the code)
				// Default to the device language instead, and use English.ini if not supported.
				var deviceLanguage = AppStrings.GetCI();
				if (this.Translations.ContainsKey(deviceLanguage))
				{
					language = deviceLanguage;
				}
				else
				{
					// English.ini is assigned without checking the map. For lookups to work in
					// this branch, Translations must hold an English.ini entry; otherwise GetText
					// throws KeyNotFoundException.
					language = "English.ini";
				}
			}
			// Logs the name finally chosen, the device name and the loaded names joined with " and
			// ", for example English.ini and fr-FR.ini, so the log shows which fallback was taken.
			Services.Log(LogLevel.Info, "Setting language.", new Dictionary<string, string>() {
				{"language",language},
				{"device language",AppStrings.GetCI() },
				{"available translations",string.Join(" and ",this.Translations.Keys) }
			});
			// GetLanguage reads only _state, so the SaveState call that follows is what makes the
			// choice take effect for lookups.
			this.__ProviderName = language;
			this.SaveState(language);
		}

		/// <summary>
		/// Turns the current UI culture into a translation name, for example en-GB into en-GB.ini.
		/// The result is compared directly with the map's keys.
		/// </summary>
		private static string GetCI()
		{
			return CultureInfo.CurrentUICulture.Name + ".ini";
		}

		/// <summary>
		/// Parses ini-style text into a flat key-to-text map and saves it as JSON in the record
		/// named Customize.ini, creating that record or overwriting its text. Errors inside the try
		/// block are caught and logged; the map already loaded in this instance is not updated. A
		/// null argument fails in Regex.Replace before the try block.
		/// </summary>
		public void StoreTranslationJsv(string translationJsv)
		{
			// Logs the whole raw text before any cleaning.
			Services.Log(LogLevel.Info, "Storing translation", new Dictionary<string, string>()
			{
			   { "translation file", translationJsv }
			});
			// Removes bracketed parts such as [General] section headers. The pattern runs over the
			// whole text, values included, so a bracketed word inside a value is removed too.
			var cleaning = Regex.Replace(translationJsv, @"\[(.*?)\]+", string.Empty);
			// Every ; is dropped, including any inside quoted values.
			cleaning = cleaning.Replace(";", string.Empty);
			// Each = becomes :, so the loop below can find the key-value separator as a standalone
			// ":" token. An = inside a value becomes : as well.
			cleaning = cleaning.Replace("=", ":").Trim();
			// Looks up the stored custom translation by its stored name before parsing. The result
			// is null when no stored record is named "Customize.ini".
			var translationExists = StoredTranslation.GetAll().FirstOrDefault(t => t.Name == "Customize.ini");
			try
			{
				// Regex.Split keeps the text of capturing groups, so the result holds quoted
				// strings and runs of characters other than whitespace, commas and quotes as
				// separate items. Blank items are dropped and the rest trimmed. Example: AppName :
				// "My App" yields the tokens AppName, : and "My App".
				var parsedTranslation = Regex.Split(cleaning, @"^\""\s*\""$|((?<!\\)""(?:[^""\n]|(?<=\\)"")*?(?<!\\)"")|((?:[^\s,""]|""""|\""\n)+)", RegexOptions.Multiline)
					.Where(x => x != null && x.Trim().Length > 0)
					.Select(m => m.Trim()).ToList();
				// Stays false while key tokens are collected, and turns true when the next token
				// is the value.
				var isKey = false;
				Dictionary<string, string> result = new Dictionary<string, string>();
				// Key tokens are appended with no separator between them. For example, First Name
				// : "x" gives the tokens First, Name and :, and stores the key FirstName.
				string builtKey = "";
				foreach (var line in parsedTranslation)
				{
					if (isKey == false)
					{
						builtKey = builtKey + line;
						// Only a token that is exactly ":" ends the key. A colon written against
						// the key, as in AppName:"x", is part of a longer token, so keys need
						// whitespace before the separator to be recognised.
						if (line == ":")
						{
							isKey = true;
							// Drops the trailing ":" that was just appended, so AppName: becomes
							// AppName.
							builtKey = builtKey.Substring(0, builtKey.Length - 1);
							// Records the key with an empty value first, so a key with no value
							// after it at the end of the text is still present. GetText treats
							// that empty text as missing and returns the default.
							result[builtKey] = "";
						}
					}
					else
					{
						// Cuts the first and last character, the surrounding quotes, so "My App"
						// becomes My App. Values are expected in quotes: unquoted Oui would become
						// u. A one-character token makes Substring throw, the catch logs it, and
						// nothing is saved.
						result[builtKey] = line.Substring(1, line.Length - 2);
						isKey = false;
						// Resets for the next entry. A key repeated later in the text overwrites
						// the earlier value in result.
						builtKey = "";
					}
				}

				// The dictionary is stored as JSON text. LoadTranslations reads stored records
				// back with FromJson into a flat string-to-string map.
				var finalResult = JsonSerializer.SerializeToString(result);
				// translationExists comes from the lookup made before parsing. With no
				// Customize.ini record a new one is saved; otherwise the existing record's
				// Translation text is replaced and saved again.
				if (translationExists == null)
				{
					StoredTranslation.Save(finalResult, "Customize.ini");
				}
				else
				{
					translationExists.Translation = finalResult;
					StoredTranslation.Save(translationExists);
				}
			}
			catch (Exception ex)
			{
				// Logged at Info level with the exception message only; the caller gets no sign
				// that the text was not stored.
				Services.Log(LogLevel.Info, ex.Message, new Dictionary<string, string>()
				{
					{ "action","hello, welcome to customize provider"}
				});
			}
			return;
		}

		/// <summary>
		/// Builds the translation map from every StoredTranslation record, but only while no map is
		/// present. Once a map is built or passed to the constructor, later calls do nothing, so
		/// records saved afterwards, such as a new Customize.ini, are not seen by this instance.
		/// </summary>
		public void LoadTranslations()
		{
			if (this.__Translations == null)
			{
				var translations = new Dictionary<string, Dictionary<string, string>>();
				var list = StoredTranslation.GetAll().ToList();
				foreach (var translation in list)
				{
					// The outer key is the name returned for the record's Id. When two records
					// yield the same name, only the later record's map is kept.
					var name = StoredTranslation.GetNameForTranslation(translation.Id);
					// Parses the record's JSON text into a flat string map, the same shape
					// StoreTranslationJsv writes.
					var trans = translation.Translation.FromJson<Dictionary<string, string>>();
					translations[name] = trans;
				}
				// The map is assigned only after every record has been read, so an exception
				// mid-loop leaves it null and the next call tries again from scratch.
				this.Translations = translations;
			}
		}

		/// <summary>
		/// Sets the name that GetLanguage returns without checking it against the map; a name that
		/// is not loaded makes later lookups throw KeyNotFoundException. SetTranslation checks the
		/// name before calling this.
		/// </summary>
		public void SaveState(string currentLang)
		{
			_state["CurrentLanguage"] = currentLang;
		}

        /// <summary>
        /// Its default is the literal ${AppName} token; GetText does no expansion, so without a
        /// translated AppName entry that token is shown as is.
        /// </summary>
        public virtual string AppName
        {
            get
            {
                return GetText("AppName", "${AppName}");
            }
        }
        /// <summary>
        /// The default is a composite format with one slot; string.Format(text, "First name") gives
        /// First name is required. A translation should keep {0} so the same call still works.
        /// </summary>
        public virtual string IsRequiredFormat
        {
            get
            {
                return GetText("IsRequiredFormat", "{0} is required");
            }
        }
        /// <summary>
        /// The key equals the property name here, as for most properties; translation files
        /// override wording by that key string, not by the English default.
        /// </summary>
        public virtual string FirstName
        {
            get
            {
                return GetText("FirstName", "First name");
            }
        }
        public virtual string LastName
        {
            get
            {
                return GetText("LastName", "Last name");
            }
        }
        public virtual string Password
        {
            get
            {
                return GetText("Password", "Password");
            }
        }
        public virtual string LastSynced
        {
            get
            {
                return GetText("LastSynced", "Last synced");
            }
        }
        /// <summary>
        /// One {0} slot holds the error text; the rest of the wording stays fixed.
        /// </summary>
        public virtual string CouldNotLogin
        {
            get
            {
                return GetText("CouldNotLogin", "Could not login, error is {0}");
            }
        }
        public virtual string SigningIn
        {
            get
            {
                return GetText("SigningIn", "Signing in");
            }
        }
        public virtual string FirstTimeSetup
        {
            get
            {
                return GetText("FirstTimeSetup", "First time setup");
            }
        }
        /// <summary>
        /// Its key is separate from ConfirmPassword further down, so each needs its own translation
        /// entry even though the defaults differ by one word.
        /// </summary>
        public virtual string ConfirmationPassword
        {
            get
            {
                return GetText("ConfirmationPassword", "Confirmation Password");
            }
        }
        public virtual string PasswordsMustMatch
        {
            get
            {
                return GetText("PasswordsMustMatch", "Passwords must match");
            }
        }
        /// <summary>
        /// The 6 appears only in the wording; nothing in this class checks a password's length.
        /// </summary>
        public virtual string PasswordMustBe6Long
        {
            get
            {
                return GetText("PasswordMustBe6Long", "Password must be at least 6 characters");
            }
        }
        public virtual string SignIn
        {
            get
            {
                return GetText("SignIn", "Sign in");
            }
        }
        public virtual string Context
        {
            get
            {
                return GetText("Context", "Context");
            }
        }
        public virtual string SeeDemo
        {
            get
            {
                return GetText("SeeDemo", "See a demo");
            }
        }
        public virtual string Exit
        {
            get
            {
                return GetText("Exit", "Exit");
            }
        }
        public virtual string Screens
        {
            get
            {
                return GetText("Screens", "Screens");
            }
        }
        public virtual string Library
        {
            get
            {
                return GetText("Library", "Library");
            }
        }
        /// <summary>
        /// The key is Docs, but the default reads Documentation; translations must use the key
        /// Docs.
        /// </summary>
        public virtual string Docs
        {
            get
            {
                return GetText("Docs", "Documentation");
            }
        }
        public virtual string Loading
        {
            get
            {
                return GetText("Loading", "Loading");
            }
        }
        /// <summary>
        /// {0} takes the number, so string.Format with 42 gives Loading (42%). The percent sign is
        /// plain text in the default.
        /// </summary>
        public virtual string LoadingPercentage
        {
            get
            {
                return GetText("LoadingPercentage", "Loading ({0}%)");
            }
        }
        public virtual string ScreenCouldNotBeFound
        {
            get
            {
                return GetText("ScreenCouldNotBeFound", "Screen could not be found");
            }
        }
        public virtual string Upload
        {
            get
            {
                return GetText("Upload", "Upload");
            }
        }
        public virtual string UploadAndPrint
        {
            get
            {
                return GetText("UploadAndPrint", "Upload and Print");
            }
        }
        public virtual string AudioFileError
        {
            get
            {
                return GetText("AudioFileError", "ERROR - audio file could not be obtained");
            }
        }
        /// <summary>
        /// The key CaptureAudio defaults to Record rather than Capture, unlike CaptureImage and
        /// CaptureVideo.
        /// </summary>
        public virtual string CaptureAudio
        {
            get
            {
                return GetText("CaptureAudio", "Record");
            }
        }
        /// <summary>
        /// Choose is also the default of ChooseImage and ChooseVideo, each under its own key, so a
        /// translation can word them differently.
        /// </summary>
        public virtual string ChooseSound
        {
            get
            {
                return GetText("ChooseSound", "Choose");
            }
        }
        public virtual string PlayAudio
        {
            get
            {
                return GetText("PlayAudio", "Play");
            }
        }
        public virtual string CouldNotCaptureAudio
        {
            get
            {
                return GetText("CouldNotCaptureAudio", "Could not capture audio");
            }
        }
        public virtual string CouldNotChooseAudio
        {
            get
            {
                return GetText("CouldNotChooseAudio", "Could not choose audio");
            }
        }
        public virtual string CouldNotPlayAudio
        {
            get
            {
                return GetText("CouldNotPlayAudio", "Could not play audio");
            }
        }
        /// <summary>
        /// The key name and the English default differ in meaning; translators go by the key
        /// WarnNoAnswerRecorded.
        /// </summary>
        public virtual string WarnNoAnswerRecorded
        {
            get
            {
                return GetText("WarnNoAnswerRecorded", "Submitted form with no answer");
            }
        }
        public virtual string ReplaceBarcode
        {
            get
            {
                return GetText("ReplaceBarcode", "Replace barcode");
            }
        }
        public virtual string ScanBarcode
        {
            get
            {
                return GetText("ScanBarcode", "Scan Barcode");
            }
        }
        public virtual string BarcodeScannerError
        {
            get
            {
                return GetText("BarcodeScannerError", "Barcode Scanner Error");
            }
        }
        /// <summary>
        /// Returns only wording; the getter does no location lookup.
        /// </summary>
        public virtual string GetLocation
        {
            get
            {
                return GetText("GetLocation", "Get location");
            }
        }
        public virtual string ReplaceLocation
        {
            get
            {
                return GetText("ReplaceLocation", "Replace location");
            }
        }
        public virtual string ShowLocation
        {
            get
            {
                return GetText("ShowLocation", "Show location");
            }
        }
        public virtual string Latitude
        {
            get
            {
                return GetText("Latitude", "Latitude");
            }
        }
        public virtual string Longitude
        {
            get
            {
                return GetText("Longitude", "Longitude");
            }
        }
        public virtual string Altitude
        {
            get
            {
                return GetText("Altitude", "Altitude");
            }
        }
        public virtual string Accuracy
        {
            get
            {
                return GetText("Accuracy", "Accuracy");
            }
        }
        public virtual string CouldNotCaptureImage
        {
            get
            {
                return GetText("CouldNotCaptureImage", "Could not capture image");
            }
        }
        public virtual string CouldNotChooseImage
        {
            get
            {
                return GetText("CouldNotChooseImage", "Could not choose image");
            }
        }
        public virtual string CouldNotDisplayImage
        {
            get
            {
                return GetText("CouldNotDisplayImage", "Could not display image");
            }
        }
        public virtual string CaptureImage
        {
            get
            {
                return GetText("CaptureImage", "Capture");
            }
        }
        public virtual string ChooseImage
        {
            get
            {
                return GetText("ChooseImage", "Choose");
            }
        }
        /// <summary>
        /// The key Images defaults to Photos.
        /// </summary>
        public virtual string Images
        {
            get
            {
                return GetText("Images", "Photos");
            }
        }
        public virtual string Videos
        {
            get
            {
                return GetText("Videos", "Videos");
            }
        }
        public virtual string CaptureVideo
        {
            get
            {
                return GetText("CaptureVideo", "Capture");
            }
        }
        public virtual string ChooseVideo
        {
            get
            {
                return GetText("ChooseVideo", "Choose");
            }
        }
        public virtual string PlayVideo
        {
            get
            {
                return GetText("PlayVideo", "Play");
            }
        }
        public virtual string CouldNotCaptureVideo
        {
            get
            {
                return GetText("CouldNotCaptureVideo", "Could not capture video");
            }
        }
        public virtual string CouldNotChooseVideo
        {
            get
            {
                return GetText("CouldNotChooseVideo", "Could not choose video");
            }
        }
        public virtual string CouldNotPlayVideo
        {
            get
            {
                return GetText("CouldNotPlayVideo", "Could not play video");
            }
        }
        /// <summary>
        /// With Age in {0}, string.Format gives Answer is invalid : Age, keeping the space before
        /// the colon.
        /// </summary>
        public virtual string AnswerInvalid
        {
            get
            {
                return GetText("AnswerInvalid", "Answer is invalid : {0}");
            }
        }
        public virtual string AnswerRequired
        {
            get
            {
                return GetText("AnswerRequired", "Answer required for : {0}");
            }
        }
        public virtual string AddGroup
        {
            get
            {
                return GetText("AddGroup", "Add Group?");
            }
        }
        public virtual string AddAnother
        {
            get
            {
                return GetText("AddAnother", "Add another ?");
            }
        }
        /// <summary>
        /// It holds {{GroupContext}} in double braces, which GetText returns unexpanded. Passed to
        /// string.Format, each double brace would become a single literal brace rather than a slot.
        /// </summary>
        public virtual string AddGroupMessage
        {
            get
            {
                return GetText("AddGroupMessage", "Do you want to add another group, {{GroupContext}}?");
            }
        }
        /// <summary>
        /// It carries two double-brace tokens, {{GroupContext}} and {{Context}}, handled the same
        /// way as in AddGroupMessage.
        /// </summary>
        public virtual string AddAnotherMessage
        {
            get
            {
                return GetText("AddAnotherMessage", "Do you want to add another {{GroupContext}}, {{Context}}?");
            }
        }
        public virtual string AddGroupTitle
        {
            get
            {
                return GetText("AddGroupTitle", "Add another Group");
            }
        }
        public virtual string Yes
        {
            get
            {
                return GetText("Yes", "Yes");
            }
        }
        public virtual string No
        {
            get
            {
                return GetText("No", "No");
            }
        }
        public virtual string ErrorOccurred
        {
            get
            {
                return GetText("ErrorOccurred", "Error Occurred");
            }
        }
        public virtual string Ok
        {
            get
            {
                return GetText("Ok", "Ok");
            }
        }
        public virtual string InvalidImage
        {
            get
            {
                return GetText("InvalidImage", "Image not valid for WebGL Processing. Please scan again");
            }
        }
        public virtual string WebNavigationFailed
        {
            get
            {
                return GetText("WebNavigationFailed", "Web navigation was cancelled");
            }
        }
        public virtual string SelectAnswer
        {
            get
            {
                return GetText("SelectAnswer", "Select an answer");
            }
        }
        public virtual string FileMissing
        {
            get
            {
                return GetText("FileMissing", "Choose a file");
            }
        }
        public virtual string Languages
        {
            get
            {
                return GetText("Languages", "Languages");
            }
        }
        /// <summary>
        /// The key Overview defaults to Information.
        /// </summary>
        public virtual string Overview
        {
            get
            {
                return GetText("Overview", "Information");
            }
        }
        /// <summary>
        /// The key Save defaults to Save for later; Saving and Saved have their own keys.
        /// </summary>
        public virtual string Save
        {
            get
            {
                return GetText("Save", "Save for later");
            }
        }
        public virtual string Cancel
        {
            get
            {
                return GetText("Cancel", "Cancel");
            }
        }
        public virtual string ChangeLanguage
        {
            get
            {
                return GetText("ChangeLanguage", "Change language");
            }
        }
        public virtual string Language
        {
            get
            {
                return GetText("Language", "Language");
            }
        }
        public virtual string SaveError
        {
            get
            {
                return GetText("SaveError", "Save Error");
            }
        }
        public virtual string Saving
        {
            get
            {
                return GetText("Saving", "Saving");
            }
        }
        public virtual string Saved
        {
            get
            {
                return GetText("Saved", "Saved");
            }
        }
        public virtual string Quit
        {
            get
            {
                return GetText("Quit", "Quit");
            }
        }
        public virtual string SaveAndExit
        {
            get
            {
                return GetText("SaveAndExit", "Save & Exit");
            }
        }
        /// <summary>
        /// The key DeleteAndExit defaults to Quit and Delete, with the words in the opposite order
        /// to the key.
        /// </summary>
        public virtual string DeleteAndExit
        {
            get
            {
                return GetText("DeleteAndExit", "Quit and Delete");
            }
        }
        public virtual string ExitWithoutSaving
        {
            get
            {
                return GetText("ExitWithoutSaving", "Exit without Saving?");
            }
        }
        public virtual string ClearAnswer
        {
            get
            {
                return GetText("ClearAnswer", "Clear answer");
            }
        }
        public virtual string DeleteRepeat
        {
            get
            {
                return GetText("DeleteRepeat", "Delete");
            }
        }
        public virtual string RepeatLimitHit
        {
            get
            {
                return GetText("RepeatLimitHit", "You have reached the limit");
            }
        }
        public virtual string GPSError
        {
            get
            {
                return GetText("GPSError", "GPS Access Error");
            }
        }
        public virtual string NFCError
        {
            get
            {
                return GetText("NFCError", "NFC Access Error");
            }
        }
        public virtual string WirelessSettings
        {
            get
            {
                return GetText("WirelessSettings", "Wireless configurations");
            }
        }
        public virtual string NFCWriteSuccess
        {
            get
            {
                return GetText("NFCWriteSuccess", "Write Successful");
            }
        }
        public virtual string NFCTimeout
        {
            get
            {
                return GetText("NFCTimeout", "Timeout while trying read tag");
            }
        }
        public virtual string FormulaError
        {
            get
            {
                return GetText("FormulaError", "Formula Error");
            }
        }
        public virtual string OpenOrDelete
        {
            get
            {
                return GetText("OpenOrDelete", "Open or delete");
            }
        }
        public virtual string Open
        {
            get
            {
                return GetText("Open", "Open");
            }
        }
        /// <summary>
        /// Its default differs from OpenSavedForms only in capitalisation, and the two keys are
        /// looked up separately.
        /// </summary>
        public virtual string OpenSaved
        {
            get
            {
                return GetText("OpenSaved", "Open saved Forms");
            }
        }
        /// <summary>
        /// {0} takes the file name.
        /// </summary>
        public virtual string FileCouldNotBeRetrieved
        {
            get
            {
                return GetText("FileCouldNotBeRetrieved", "File with name {0} could not be retrieved");
            }
        }
        public virtual string EnableGPS
        {
            get
            {
                return GetText("EnableGPS", "Enable GPS access in your privacy settings");
            }
        }
        public virtual string Search
        {
            get
            {
                return GetText("Search", "Search");
            }
        }
        public virtual string SearchTextRequired
        {
            get
            {
                return GetText("SearchTextRequired", "Please enter text to search");
            }
        }
        public virtual string KeywordHint
        {
            get
            {
                return GetText("KeywordHint", "Keyword");
            }
        }
        public virtual string Searching
        {
            get
            {
                return GetText("Searching", "Searching");
            }
        }
        /// <summary>
        /// Two slots joined by a hyphen: with 1 and 20, string.Format gives 1-20.
        /// </summary>
        public virtual string LeftRight
        {
            get
            {
                return GetText("LeftRight", "{0}-{1}");
            }
        }
        public virtual string NoResults
        {
            get
            {
                return GetText("NoResults", "No results found");
            }
        }
        public virtual string SearchFailed
        {
            get
            {
                return GetText("SearchFailed", "Search failed");
            }
        }
        public virtual string DownloadAll
        {
            get
            {
                return GetText("DownloadAll", "Download all");
            }
        }
        public virtual string Provider
        {
            get
            {
                return GetText("Provider", "Provider");
            }
        }
        public virtual string Version
        {
            get
            {
                return GetText("Version", "Version");
            }
        }
        public virtual string DownloadStarted
        {
            get
            {
                return GetText("DownloadStarted", "Download started, this may take a few minutes");
            }
        }
        public virtual string Installed
        {
            get
            {
                return GetText("Installed", "Installed");
            }
        }
        public virtual string AvailableForDownload
        {
            get
            {
                return GetText("AvailableForDownload", "Available for download");
            }
        }
        public virtual string Status
        {
            get
            {
                return GetText("Status", "Status");
            }
        }
        public virtual string NewUser
        {
            get
            {
                return GetText("NewUser", "New user");
            }
        }
        /// <summary>
        /// With the user's name in {0}, the text asks whether the current user is someone else.
        /// </summary>
        public virtual string ExistingUser
        {
            get
            {
                return GetText("ExistingUser", "Not {0}?");
            }
        }
        public virtual string NoFormsSaved
        {
            get
            {
                return GetText("NoFormsSaved", "You do not have any Forms saved");
            }
        }
        public virtual string EndForm
        {
            get
            {
                return GetText("EndForm", "End");
            }
        }
        /// <summary>
        /// The key HistoryViewEndForm defaults to Exit, the same word as the Exit key; a
        /// translation may word them differently.
        /// </summary>
        public virtual string HistoryViewEndForm
        {
            get
            {
                return GetText("HistoryViewEndForm", "Exit");
            }
        }
        public virtual string Downloading
        {
            get
            {
                return GetText("Downloading", "Downloading");
            }
        }
        public virtual string DownloadFailed
        {
            get
            {
                // {0} takes the error message text.
                return GetText("DownloadFailed", "Could not download, error message is {0}");
            }
        }
        public virtual string DownloadSuccessful
        {
            get
            {
                // {0} takes the saved path.
                return GetText("DownloadSuccessful", "Successfully downloaded at path: {0}");
            }
        }
        public virtual string GoToLocation
        {
            get
            {
                // The key GoToLocation defaults to Current location.
                return GetText("GoToLocation", "Current location");
            }
        }
        public virtual string SaveLocation
        {
            get
            {
                // The key SaveLocation defaults to This location, not to a verb phrase.
                return GetText("SaveLocation", "This location");
            }
        }
        public virtual string GeolocationDisabled
        {
            get
            {
                return GetText("GeolocationDisabled", "In your handset Settings go to Geolocation and make sure it is switched on");
            }
        }
        public virtual string CannotOpenFile
        {
            get
            {
                return GetText("CannotOpenFile", "Cannot open file : {0}");
            }
        }
        public virtual string FileNotDownloaded
        {
            get
            {
                return GetText("FileNotDownloaded", "File {0} has not been downloaded");
            }
        }
        public virtual string Recording
        {
            get
            {
                return GetText("Recording", "Recording");
            }
        }
        public virtual string RecordingName
        {
            get
            {
                // {0} takes the recording's name.
                return GetText("RecordingName", "Recording: {0}");
            }
        }
        public virtual string Playing
        {
            get
            {
                return GetText("Playing", "Playing");
            }
        }
        public virtual string Files
        {
            get
            {
                return GetText("Files", "Files");
            }
        }
        public virtual string Stop
        {
            get
            {
                return GetText("Stop", "Stop");
            }
        }
        public virtual string StopRecording
        {
            get
            {
                return GetText("StopRecording", "Stop recording");
            }
        }
        public virtual string StopPlaying
        {
            get
            {
                return GetText("StopPlaying", "Stop playing");
            }
        }
        public virtual string SavedForms
        {
            get
            {
                return GetText("SavedForms", "Saved Forms");
            }
        }
        public virtual string OpenSavedForms
        {
            get
            {
                return GetText("OpenSavedForms", "Open Saved Forms");
            }
        }
        /// <summary>
        /// Shown while a fix is awaited; GPSSearching further down has its own key and wording.
        /// </summary>
        public virtual string CapturingGPS
        {
            get
            {
                return GetText("CapturingGPS", "Capturing GPS location");
            }
        }
        public virtual string AccessingNFC
        {
            get
            {
                return GetText("AccessingNFC", "Opening NFC connection");
            }
        }
        public virtual string GetGPSLocation
        {
            get
            {
                return GetText("GetGPSLocation", "Get GPS location");
            }
        }
        public virtual string ReplaceGPSLocation
        {
            get
            {
                return GetText("ReplaceGPSLocation", "Replace GPS location");
            }
        }
        public virtual string GetMapLocation
        {
            get
            {
                return GetText("GetMapLocation", "Get map location");
            }
        }
        public virtual string ReplaceMapLocation
        {
            get
            {
                return GetText("ReplaceMapLocation", "Replace map location");
            }
        }
        public virtual string MoreMatches
        {
            get
            {
                return GetText("MoreMatches", "More matches");
            }
        }
        public virtual string AutoCompleteHint
        {
            get
            {
                return GetText("AutoCompleteHint", "Type name to auto-complete");
            }
        }
        public virtual string Back
        {
            get
            {
                return GetText("Back", "Back");
            }
        }
        public virtual string MapPointHint
        {
            get
            {
                return GetText("MapPointHint", "Tap Locations List to see previously saved locations");
            }
        }
        public virtual string DataWillUpload
        {
            get
            {
                return GetText("DataWillUpload", "Form will be uploaded");
            }
        }
        /// <summary>
        /// It pairs with CheckUpdatesFailed and CheckUpdatesSuccess. CheckForUpdates defaults to
        /// the single word Updates.
        /// </summary>
        public virtual string CheckingForUpdates
        {
            get
            {
                return GetText("CheckingForUpdates", "Checking for updates");
            }
        }
        public virtual string CheckUpdatesFailed
        {
            get
            {
                return GetText("CheckUpdatesFailed", "Failed to Check for Updates");
            }
        }
        public virtual string CheckUpdatesSuccess
        {
            get
            {
                return GetText("CheckUpdatesSuccess", "Successfully Updated");
            }
        }
        public virtual string CheckForUpdates
        {
            get
            {
                return GetText("CheckForUpdates", "Updates");
            }
        }
        public virtual string DocNoLongerAvailable
        {
            get
            {
                // It, TaskNoLongerAvailable and FormEntryNoLongerAvailable each take one {0} slot
                // after a colon.
                return GetText("DocNoLongerAvailable", "Document no longer available: {0}");
            }
        }
        public virtual string TaskNoLongerAvailable
        {
            get
            {
                return GetText("TaskNoLongerAvailable", "Task no longer available: {0}");
            }
        }
        public virtual string FormEntryNoLongerAvailable
        {
            get
            {
                return GetText("FormEntryNoLongerAvailable", "Form entry no longer available: {0}");
            }
        }
        public virtual string IntegerHint
        {
            get
            {
                return GetText("IntegerHint", "Whole numbers only");
            }
        }
        public virtual string DecimalHint
        {
            get
            {
                return GetText("DecimalHint", "Can be decimal number");
            }
        }
        public virtual string Map
        {
            get
            {
                return GetText("Map", "Map");
            }
        }
        public virtual string GPS
        {
            get
            {
                return GetText("GPS", "GPS");
            }
        }
        public virtual string MapRegionError
        {
            get
            {
                return GetText("MapRegionError", "This location is not available in offline mode");
            }
        }
        public virtual string MapLocation
        {
            get
            {
                return GetText("MapLocation", "Map Location");
            }
        }
        public virtual string MapLocations
        {
            get
            {
                return GetText("MapLocations", "Map Locations");
            }
        }
        /// <summary>
        /// With 51.5 and -0.12 it gives 51.5, -0.12. GPSDisplay1 keeps a single slot, and
        /// GPSDisplay2 wraps the same pair in parentheses.
        /// </summary>
        public virtual string GPSDisplay
        {
            get
            {
                return GetText("GPSDisplay", "{0}, {1}");
            }
        }
        public virtual string GPSDisplay1
        {
            get
            {
                return GetText("GPSDisplay1", "{0}");
            }
        }
        public virtual string GPSDisplay2
        {
            get
            {
                return GetText("GPSDisplay2", "({0}, {1})");
            }
        }
        public virtual string Read
        {
            get
            {
                return GetText("Read", "Read");
            }
        }
        public virtual string Write
        {
            get
            {
                return GetText("Write", "Write");
            }
        }
        public virtual string ReadTag
        {
            get
            {
                return GetText("ReadTag", "Read tag");
            }
        }
        public virtual string WriteTag
        {
            get
            {
                return GetText("WriteTag", "Write tag");
            }
        }
        public virtual string Providers
        {
            get
            {
                return GetText("Providers", "Providers");
            }
        }
        public virtual string Tasks
        {
            get
            {
                return GetText("Tasks", "Tasks");
            }
        }
        public virtual string ProviderPrompt
        {
            get
            {
                return GetText("ProviderPrompt", "Provider ID");
            }
        }
        /// <summary>
        /// Separate from ConfirmationPassword; each key is translated on its own.
        /// </summary>
        public virtual string ConfirmPassword
        {
            get
            {
                return GetText("ConfirmPassword", "Confirm Password");
            }
        }
        public virtual string SaveChanges
        {
            get
            {
                return GetText("SaveChanges", "Save changes?");
            }
        }
        /// <summary>
        /// The key SaveChangesAndPrint defaults to Upload and Print form?, matching the wording of
        /// UploadAndPrint rather than SaveChanges.
        /// </summary>
        public virtual string SaveChangesAndPrint
        {
            get
            {
                return GetText("SaveChangesAndPrint", "Upload and Print form?");
            }
        }
        public virtual string NewPassword
        {
            get
            {
                return GetText("NewPassword", "New password");
            }
        }
        public virtual string SavedChanges
        {
            get
            {
                return GetText("SavedChanges", "Saved Changes");
            }
        }
        public virtual string ChangePassword
        {
            get
            {
                return GetText("ChangePassword", "Change Password");
            }
        }
        public virtual string SavedChangePassword
        {
            get
            {
                return GetText("SavedChangePassword", "Saved new password.");
            }
        }
        public virtual string YourDetails
        {
            get
            {
                return GetText("YourDetails", "Your Profile");
            }
        }
        public virtual string Settings
        {
            get
            {
                return GetText("Settings", "Settings");
            }
        }
        /// <summary>
        /// The key Capture defaults to Camera.
        /// </summary>
        public virtual string Capture
        {
            get
            {
                return GetText("Capture", "Camera");
            }
        }
        public virtual string CaptureNew
        {
            get
            {
                return GetText("CaptureNew", "Take New");
            }
        }
        /// <summary>
        /// The key Choose defaults to Choose Existing, while ChooseImage and the other media keys
        /// default to Choose.
        /// </summary>
        public virtual string Choose
        {
            get
            {
                return GetText("Choose", "Choose Existing");
            }
        }
        public virtual string Play
        {
            get
            {
                return GetText("Play", "Play");
            }
        }
        public virtual string Clear
        {
            get
            {
                return GetText("Clear", "Clear");
            }
        }
        public virtual string SketchHint
        {
            get
            {
                return GetText("SketchHint", "Sketch an image here");
            }
        }
        public virtual string CaptureDrawing
        {
            get
            {
                return GetText("CaptureDrawing", "Save and Capture photo");
            }
        }
        public virtual string DrawOnImage
        {
            get
            {
                return GetText("DrawOnImage", "Draw on the image");
            }
        }
        public virtual string TasksNotFound
        {
            get
            {
                return GetText("TasksNotFound", "No Tasks were available for you in the current context. Please select New Work to download the latest task options.");
            }
        }
        public virtual string EmailAddress
        {
            get
            {
                return GetText("EmailAddress", "Email");
            }
        }
        public virtual string EmailInvalid
        {
            get
            {
                return GetText("EmailInvalid", "Your professional Email must be in a format 'name@company.com'.");
            }
        }
        public virtual string BarcodeHint
        {
            get
            {
                return GetText("BarcodeHint", "Tap to open the barcode scanner");
            }
        }
        public virtual string BarcodeMacroHint
        {
            get
            {
                return GetText("BarcodeMacroHint", "Automatically scans barcode");
            }
        }
        public virtual string Color
        {
            get
            {
                return GetText("Color", "Color");
            }
        }
        public virtual string EmailHint
        {
            get
            {
                // The default is a sample address format and is returned as is when no translation
                // exists.
                return GetText("EmailHint", "email@domain.com");
            }
        }
        public virtual string LocalPhoneHint
        {
            get
            {
                return GetText("LocalPhoneHint", "Do not use International code or Country code");
            }
        }
        public virtual string IntlPhoneHint
        {
            get
            {
                return GetText("IntlPhoneHint", "Type code numbers prefixed by a '+'");
            }
        }
        public virtual string WebAddressHint
        {
            get
            {
                return GetText("WebAddressHint", "http://www.domain.com");
            }
        }
        /// <summary>
        /// The key ReceivingData defaults to a device check message; the key name does not describe
        /// the wording.
        /// </summary>
        public virtual string ReceivingData
        {
            get
            {
                return GetText("ReceivingData", "Checking for a certified device ...");
            }
        }
        public virtual string EnterFirstName
        {
            get
            {
                return GetText("EnterFirstName", "Please enter your First name to Continue.");
            }
        }
        public virtual string EnterLastName
        {
            get
            {
                return GetText("EnterLastName", "Please enter your Last name to Continue.");
            }
        }
        public virtual string AccessCodeRequired
        {
            get
            {
                return GetText("AccessCodeRequired", "Please enter a Connect Access Code to Continue.");
            }
        }
        public virtual string Verifying
        {
            get
            {
                return GetText("Verifying", "Verifying ...");
            }
        }
        public virtual string VerificationFailed
        {
            get
            {
                return GetText("VerificationFailed", "Sorry, this device has not been verified.");
            }
        }
        public virtual string VerifySuccess
        {
            get
            {
                return GetText("VerifySuccess", "Access OK.");
            }
        }
        /// <summary>
        /// It holds the named token {DueDate} in single braces. GetText does not replace it, and
        /// string.Format would reject a non-numeric slot with FormatException, so this text cannot
        /// go straight to string.Format.
        /// </summary>
        public virtual string DueBy
        {
            get
            {
                return GetText("DueBy", "Due by {DueDate}");
            }
        }
        /// <summary>
        /// Same pattern as DueBy, with the named token {StartDate}.
        /// </summary>
        public virtual string StartBy
        {
            get
            {
                return GetText("StartBy", "Start by {StartDate}");
            }
        }
        public virtual string TaskDetails
        {
            get
            {
                return GetText("TaskDetails", "Details");
            }
        }
        public virtual string CompleteAt
        {
            get
            {
                return GetText("CompleteAt", "Complete At");
            }
        }
        /// <summary>
        /// Two named tokens, {Distance} and {Units}, are left for the caller to replace, as in
        /// DueBy.
        /// </summary>
        public virtual string MustBeWithin
        {
            get
            {
                return GetText("MustBeWithin", "Must be within {Distance} {Units} to complete task");
            }
        }
        public virtual string SeeMap
        {
            get
            {
                return GetText("SeeMap", "See Map");
            }
        }
        public virtual string AdditionalInfo
        {
            get
            {
                return GetText("AdditionalInfo", "Additional Info");
            }
        }
        public virtual string FillOutForm
        {
            get
            {
                return GetText("FillOutForm", "Fill out form");
            }
        }
        public virtual string ReadDoc
        {
            get
            {
                return GetText("ReadDoc", "Read");
            }
        }
        /// <summary>
        /// {0} sits mid-sentence, so a translation has to keep one slot where its grammar fits.
        /// </summary>
        public virtual string WelcomeChangePassword
        {
            get
            {
                return GetText("WelcomeChangePassword", "Welcome, please type in your personal password {0} signing in for first time.");
            }
        }
        public virtual string CompleteTask
        {
            get
            {
                return GetText("CompleteTask", "Complete Task");
            }
        }
        public virtual string TaskUpdates
        {
            get
            {
                return GetText("TaskUpdates", "Task Updates");
            }
        }
        public virtual string Done
        {
            get
            {
                return GetText("Done", "Done");
            }
        }
        public virtual string CheckingLocation
        {
            get
            {
                return GetText("CheckingLocation", "Checking Location ...");
            }
        }
        /// <summary>
        /// Four numeric slots plus the named {DocumentKind}; the named token has to be replaced
        /// before any string.Format call. Its default is identical to PerformWithinMetric's, so the
        /// two differ only by key.
        /// </summary>
        public virtual string PerformWithinImperial
        {
            get
            {
                return GetText("PerformWithinImperial", "You must be in the loaction {0} {1} of {2}, {3} to perform this {DocumentKind}. Move closer, or if it's close by, try to refresh your data.");
            }
        }
        public virtual string PerformWithinMetric
        {
            get
            {
                return GetText("PerformWithinMetric", "You must be in the loaction {0} {1} of {2}, {3} to perform this {DocumentKind}. Move closer, or if it's close by, try to refresh your data.");
            }
        }
        public virtual string UpdatesReceived
        {
            get
            {
                return GetText("UpdatesReceived", "Found update.");
            }
        }
        public virtual string AppUpdated
        {
            get
            {
                return GetText("AppUpdated", "You must restart the application to see the updates");
            }
        }
        public virtual string SearchEmailAddresses
        {
            get
            {
                return GetText("SearchEmailAddresses", "To:");
            }
        }
        public virtual string Lists
        {
            get
            {
                return GetText("Lists", "Lists");
            }
        }
        public virtual string AllScreens
        {
            get
            {
                return GetText("AllScreens", "All Screens");
            }
        }
        public virtual string AllDocs
        {
            get
            {
                return GetText("AllDocs", "All Docs");
            }
        }
        public virtual string NextDue
        {
            get
            {
                return GetText("NextDue", "Next Due");
            }
        }
        public virtual string Overdues
        {
            get
            {
                return GetText("Overdues", "Overdues");
            }
        }
        public virtual string TaskOutstanding
        {
            get
            {
                return GetText("TaskOutstanding", "Task Outstanding");
            }
        }
        public virtual string TasksOutstanding
        {
            get
            {
                return GetText("TasksOutstanding", "Tasks Outstanding");
            }
        }
        public virtual string ScreenNotAvailable
        {
            get
            {
                return GetText("ScreenNotAvailable", "Screen no longer available");
            }
        }
        public virtual string ScreenIsEmpty
        {
            get
            {
                return GetText("ScreenIsEmpty", "Screen is empty");
            }
        }
        public virtual string ItemNotFound
        {
            get
            {
                return GetText("ItemNotFound", "This item does not exist!");
            }
        }
        public virtual string Details
        {
            get
            {
                return GetText("Details", "Details");
            }
        }
        public virtual string RememberAnswers
        {
            get
            {
                return GetText("RememberAnswers", "Remember my answers");
            }
        }
        public virtual string Options
        {
            get
            {
                // The default is upper case, like ChooseContact, Address and the FindAddress texts
                // further down.
                return GetText("Options", "OPTIONS");
            }
        }
        public virtual string ChooseContact
        {
            get
            {
                return GetText("ChooseContact", "CHOOSE CONTACT");
            }
        }
        public virtual string SavedCopiesAvail
        {
            get
            {
                return GetText("SavedCopiesAvail", "You have saved copies of this form available to Edit or Resubmit");
            }
        }
        public virtual string SavedCopiedMsg
        {
            get
            {
                return GetText("SavedCopiedMsg", "Saved copies of Forms that you submit, or save for later, can be finished or resubmitted to add new information.");
            }
        }
        /// <summary>
        /// VIEW_TITLE in the default is plain text, not a brace slot, so GetText leaves it as is.
        /// </summary>
        public virtual string ViewSaved
        {
            get
            {
                return GetText("ViewSaved", "View saved copies for VIEW_TITLE ()");
            }
        }
        public virtual string CreateNew
        {
            get
            {
                return GetText("CreateNew", "Create New Form");
            }
        }
        public virtual string Delete
        {
            get
            {
                return GetText("Delete", "Delete");
            }
        }
        public virtual string History
        {
            get
            {
                return GetText("History", "History");
            }
        }
        public virtual string ClearAll
        {
            get
            {
                return GetText("ClearAll", "Clear All");
            }
        }
        public virtual string Print
        {
            get
            {
                return GetText("Print", "Print");
            }
        }
        public virtual string ClearHistory
        {
            get
            {
                return GetText("ClearHistory", "CLEAR HISTORY");
            }
        }
        public virtual string StartedAt
        {
            get
            {
                return GetText("StartedAt", "Started at");
            }
        }
        public virtual string CompletedAt
        {
            get
            {
                return GetText("CompletedAt", "Completed at");
            }
        }
        public virtual string CompletedBy
        {
            get
            {
                return GetText("CompletedBy", "Completed by");
            }
        }
        public virtual string UpdatingPasswordOnServer
        {
            get
            {
                return GetText("UpdatingPasswordOnServer", "Updating Password on Server");
            }
        }
        public virtual string CouldNotChangePassword
        {
            get
            {
                return GetText("CouldNotChangePassword", "Cannot change password while offline");
            }
        }
        public virtual string LogOut
        {
            get
            {
                return GetText("LogOut", "Log out");
            }
        }
        public virtual string Scan
        {
            get
            {
                return GetText("Scan", "Scan");
            }
        }
        public virtual string Replace
        {
            get
            {
                return GetText("Replace", "Replace");
            }
        }
        public virtual string LogOutRequired
        {
            get
            {
                return GetText("LogOutRequired", "Different Account Detected");
            }
        }
        public virtual string LogOutRequiredMessage
        {
            get
            {
                return GetText("LogOutRequiredMessage", "This device is activated for use by another account. If you would like to activate it for use by this account, please select 'Log out'. You will be sent to the login screen.");
            }
        }
        /// <summary>
        /// It shares the default Tap to enter text with NotesHint, but each key is translated
        /// separately.
        /// </summary>
        public virtual string TextHint
        {
            get
            {
                return GetText("TextHint", "Tap to enter text");
            }
        }
        public virtual string DeviceLimitsMessage
        {
            get
            {
                // The default wraps the {0} slot in HTML span and strong tags, which GetText
                // returns as literal text; a translation should keep them.
                return GetText("DeviceLimitsMessage", "This device has reached the maximum <span><strong>{0} Devices</strong></span>. Please return to a Manager and ask for your device to be reset before trying again.");
            }
        }
        public virtual string DemoNotAvailable
        {
            get
            {
                return GetText("DemoNotAvailable", "Please ensure this device is connected to the Internet to use the demo version.");
            }
        }
        /// <summary>
        /// Two slots, {0} and {1}, sit inside the same HTML tags as in DeviceLimitsMessage.
        /// </summary>
        public virtual string UserLimitsMessage
        {
            get
            {
                return GetText("UserLimitsMessage", "You have reached the allowed maximum of <span><strong>{0} {1}</strong></span>. Please check with a Manager that your account is correct, then contact support@helpdesk.example to register your additional users, or to upgrade you to a larger user account.");
            }
        }
        public virtual string AccountSuspendedMessage
        {
            get
            {
                return GetText("AccountSuspendedMessage", "Your account has been suspended, please contact support@helpdesk.example to resolve the issue.");
            }
        }
        public virtual string AccessDenied
        {
            get
            {
                return GetText("AccessDenied", "Access Denied");
            }
        }
        /// <summary>
        /// Double-brace {{GroupContext}} again, as in AddGroupMessage; DeleteGroup below uses the
        /// same token.
        /// </summary>
        public virtual string DeleteGroupTitle
        {
            get
            {
                return GetText("DeleteGroupTitle", "Remove {{GroupContext}}");
            }
        }
        public virtual string DeleteGroup
        {
            get
            {
                return GetText("DeleteGroup", "Remove selected {{GroupContext}}?");
            }
        }
        public virtual string ChooseOption
        {
            get
            {
                return GetText("ChooseOption", "Choose an Option");
            }
        }
        public virtual string Edit
        {
            get
            {
                return GetText("Edit", "Edit");
            }
        }
        public virtual string ViewPrevious
        {
            get
            {
                return GetText("ViewPrevious", "Previous");
            }
        }
        public virtual string ViewNext
        {
            get
            {
                return GetText("ViewNext", "Next");
            }
        }
        public virtual string New
        {
            get
            {
                return GetText("New", "New");
            }
        }
        public virtual string Add
        {
            get
            {
                return GetText("Add", "Add");
            }
        }
        public virtual string Accept
        {
            get
            {
                return GetText("Accept", "Accept");
            }
        }
        public virtual string Reject
        {
            get
            {
                return GetText("Reject", "Reject");
            }
        }
        public virtual string RejectReasonHint
        {
            get
            {
                return GetText("RejectReasonHint", "Type rejection reason");
            }
        }
        public virtual string RejectReasonFirst
        {
            get
            {
                return GetText("RejectReasonFirst", "You must enter a reason for rejecting");
            }
        }
        public virtual string AcceptFirst
        {
            get
            {
                return GetText("AcceptFirst", "Please accept or reject the task first");
            }
        }
        public virtual string CoordsInvalid
        {
            get
            {
                return GetText("CoordsInvalid", "Invalid coordinates");
            }
        }
        public virtual string LocationCouldNotBeFound
        {
            get
            {
                return GetText("LocationCouldNotBeFound", "Location Could not be found");
            }
        }
        public virtual string NotAvailable
        {
            get
            {
                return GetText("NotAvailable", "Destination not available: {0}");
            }
        }
        public virtual string CouldNotFindARoute
        {
            get
            {
                return GetText("CouldNotFindARoute", "Could not retrieve route to location");
            }
        }
        public virtual string FindingRoute
        {
            get
            {
                return GetText("FindingRoute", "Finding route ...");
            }
        }
        public virtual string Route
        {
            get
            {
                return GetText("Route", "Route");
            }
        }
        public virtual string Distance
        {
            get
            {
                return GetText("Distance", "Distance");
            }
        }
        public virtual string SelectDestination
        {
            get
            {
                return GetText("SelectDestination", "Please select a destination");
            }
        }
        /// <summary>
        /// Longer wording for a similar prompt to SelectDestination, under its own key.
        /// </summary>
        public virtual string PleaseSelectDestination
        {
            get
            {
                return GetText("PleaseSelectDestination", "Unable to get the grid tile, please select your destination point");
            }
        }
        public virtual string Navigate
        {
            get
            {
                return GetText("Navigate", "Navigate");
            }
        }
        public virtual string FailedToOpenSMS
        {
            get
            {
                return GetText("FailedToOpenSMS", "Could not find an application on your device to compose SMS");
            }
        }
        public virtual string FailedToOpenEmail
        {
            get
            {
                return GetText("FailedToOpenEmail", "Could not find an application on your device to compose Email");
            }
        }
        public virtual string FailedToOpenWeb
        {
            get
            {
                return GetText("FailedToOpenWeb", "Could not find an application on your device to navigate the web");
            }
        }
        public virtual string WebDisplayInvalidUrl
        {
            get
            {
                return GetText("WebDisplayInvalidUrl", "Invalid Url");
            }
        }
        public virtual string FailedToOpenDialer
        {
            get
            {
                return GetText("FailedToOpenDialer", "Could not find an application on your device to dial numbers");
            }
        }
        public virtual string MissingOrInvalidPhoneNumber
        {
            get
            {
                return GetText("MissingOrInvalidPhoneNumber", "Please select a valid phone number");
            }
        }
        public virtual string Upgrading
        {
            get
            {
                return GetText("Upgrading", "Upgrading local database");
            }
        }
        public virtual string MissingDataSourceMessage
        {
            get
            {
                return GetText("MissingDataSourceMessage", "Sorry, the screen you are trying to access requires a data source");
            }
        }
        public virtual string MissingDataMessage
        {
            get
            {
                return GetText("MissingDataMessage", "Sorry, no data is available for this screen");
            }
        }
        /// <summary>
        /// {0} takes the name of the item that was saved.
        /// </summary>
        public virtual string AutoSaved
        {
            get
            {
                return GetText("AutoSaved", "{0} was auto saved");
            }
        }
        public virtual string Synchronising
        {
            get
            {
                return GetText("Synchronising", "Synchronising ...");
            }
        }
        public virtual string SynchronisationCompleted
        {
            get
            {
                return GetText("SynchronisationCompleted", "Synchronisation Complete");
            }
        }
        /// <summary>
        /// One slot for the failure detail; SynchronisationFailedNoConn adds a connection hint
        /// before its own {0}.
        /// </summary>
        public virtual string SynchronisationFailed
        {
            get
            {
                return GetText("SynchronisationFailed", "Synchronisation Failed: {0}");
            }
        }
        public virtual string SynchronisationFailedNoConn
        {
            get
            {
                return GetText("SynchronisationFailedNoConn", "Synchronisation Failed, Ensure you are connected to the internet: {0}");
            }
        }
        public virtual string TapOnImageHint
        {
            get
            {
                return GetText("TapOnImageHint", "Tap on image to get location point");
            }
        }
        public virtual string TapOnImageHintViewOnly
        {
            get
            {
                return GetText("TapOnImageHintViewOnly", "Location tapped is shown by the green marker");
            }
        }
        public virtual string Default
        {
            get
            {
                return GetText("Default", "Default");
            }
        }
        public virtual string ChooseDate
        {
            get
            {
                return GetText("ChooseDate", "Tap to select date");
            }
        }
        public virtual string ChooseTime
        {
            get
            {
                return GetText("ChooseTime", "Tap to select time");
            }
        }
        public virtual string NotesHint
        {
            get
            {
                return GetText("NotesHint", "Tap to enter text");
            }
        }
        public virtual string NotesAndComments
        {
            get
            {
                return GetText("NotesAndComments", "Notes and Comments");
            }
        }
        public virtual string Go
        {
            get
            {
                return GetText("Go", "Go");
            }
        }
        public virtual string ActionError
        {
            get
            {
                return GetText("ActionError", "An error occurred while performing the action. Please try again later, or contact us to resolve the issue.");
            }
        }
        /// <summary>
        /// The key Errors defaults to Notes, and ErrorsHint follows that wording.
        /// </summary>
        public virtual string Errors
        {
            get
            {
                return GetText("Errors", "Notes");
            }
        }
        public virtual string ErrorsHint
        {
            get
            {
                return GetText("ErrorsHint", "Tap to add a note for us");
            }
        }
        public virtual string AdditionalInfoHint
        {
            get
            {
                return GetText("AdditionalInfoHint", "Tap to enter information");
            }
        }
        public virtual string View
        {
            get
            {
                return GetText("View", "View");
            }
        }
        public virtual string ConfirmDelete
        {
            get
            {
                return GetText("ConfirmDelete", "Confirm Delete");
            }
        }
        /// <summary>
        /// Two slots: with 3 and forms, string.Format gives Are you sure you want to delete 3 saved
        /// forms ? with a space before the question mark.
        /// </summary>
        public virtual string ConfirmDeleteMessage
        {
            get
            {
                return GetText("ConfirmDeleteMessage", "Are you sure you want to delete {0} saved {1} ?");
            }
        }
        public virtual string YesDeleteIt
        {
            get
            {
                return GetText("YesDeleteIt", "Yes, delete it");
            }
        }
        public virtual string ConfirmExit
        {
            get
            {
                return GetText("ConfirmExit", "Are you sure?");
            }
        }
        /// <summary>
        /// The key HistoryEntry defaults to Done, the same default as the Done key.
        /// </summary>
        public virtual string HistoryEntry
        {
            get
            {
                return GetText("HistoryEntry", "Done");
            }
        }
        public virtual string ConfirmExitMessage
        {
            get
            {
                return GetText("ConfirmExitMessage", "If you quit this form, your responses will be deleted.");
            }
        }
        public virtual string ConfirmHistoryExit
        {
            get
            {
                return GetText("ConfirmHistoryExit", "Done with this submission?");
            }
        }
        /// <summary>
        /// The \n\n in this regular string literal gives two real line breaks between the
        /// sentences.
        /// </summary>
        public virtual string ConfirmExitHistoryMessage
        {
            get
            {
                return GetText("ConfirmExitHistoryMessage", "Are you finished reviewing this submission? \n\nYou can open your saved forms to edit and resubmit.");
            }
        }
        public virtual string YesExit
        {
            get
            {
                return GetText("YesExit", "Yes, done");
            }
        }
        public virtual string UploadStatus
        {
            get
            {
                return GetText("UploadStatus", "This form is {0}");
            }
        }
        public virtual string NFCNoNDEF
        {
            get
            {
                return GetText("NFCNoNDEF", "Failed to read any NDEF messages from tag");
            }
        }
        /// <summary>
        /// Two slots, the condition and then the error text.
        /// </summary>
        public virtual string WriteFailed
        {
            get
            {
                return GetText("WriteFailed", "Write failed. Condition: {0}; error: {1}");
            }
        }
        public virtual string NFCFormatFail
        {
            get
            {
                return GetText("NFCFormatFail", "Failed write tag. Unable to mask as NDEF formatted tag.");
            }
        }
        public virtual string NFCReadOnly
        {
            get
            {
                return GetText("NFCReadOnly", "Failed to write tag. Tag is in read-only mode");
            }
        }
        public virtual string NFCNoSpace
        {
            get
            {
                return GetText("NFCNoSpace", "No space on tag to store the message");
            }
        }
        public virtual string Annotate
        {
            get
            {
                return GetText("Annotate", "Annotate");
            }
        }
        public virtual string PickAColor
        {
            get
            {
                return GetText("PickAColor", "Pick a color");
            }
        }
        public virtual string RequiredFieldsError
        {
            get
            {
                return GetText("RequiredFieldsError", "Please fill out required fields");
            }
        }
        public virtual string FilterOptions
        {
            get
            {
                return GetText("FilterOptions", "Filter Options");
            }
        }
        public virtual string Filter
        {
            get
            {
                return GetText("Filter", "Filter");
            }
        }
        public virtual string FilterBy
        {
            get
            {
                return GetText("FilterBy", "Filter by");
            }
        }
        /// <summary>
        /// FilterEq through FilterNcn each default to a short comparison word, from is here to does
        /// not contain at FilterNcn.
        /// </summary>
        public virtual string FilterEq
        {
            get
            {
                return GetText("FilterEq", "is");
            }
        }
        public virtual string FilterNe
        {
            get
            {
                return GetText("FilterNe", "not");
            }
        }
        public virtual string FilterLt
        {
            get
            {
                return GetText("FilterLt", "less than");
            }
        }
        public virtual string FilterLte
        {
            get
            {
                return GetText("FilterLte", "less or equal");
            }
        }
        public virtual string FilterGt
        {
            get
            {
                return GetText("FilterGt", "greater than");
            }
        }
        public virtual string FilterGte
        {
            get
            {
                return GetText("FilterGte", "greater or equal");
            }
        }
        public virtual string FilterCn
        {
            get
            {
                return GetText("FilterCn", "contains");
            }
        }
        public virtual string FilterNcn
        {
            get
            {
                return GetText("FilterNcn", "does not contain");
            }
        }
        public virtual string TapToSelect
        {
            get
            {
                return GetText("TapToSelect", "Tap to select filter column");
            }
        }
        public virtual string FilterAdd
        {
            get
            {
                return GetText("FilterAdd", "Add Filter");
            }
        }
        public virtual string FilterApply
        {
            get
            {
                return GetText("FilterApply", "Accept Filters");
            }
        }
        public virtual string FilterClear
        {
            get
            {
                return GetText("FilterClear", "Clear Filters");
            }
        }
        public virtual string ChooseHint
        {
            get
            {
                return GetText("ChooseHint", "Tap to see datasource rows");
            }
        }
        public virtual string AddNewRow
        {
            get
            {
                return GetText("AddNewRow", "New row");
            }
        }
        /// <summary>
        /// It holds the named tokens {Context} and {Process} in single braces, so, as with DueBy,
        /// string.Format cannot fill it directly.
        /// </summary>
        public virtual string NewTaskAssigned
        {
            get
            {
                return GetText("NewTaskAssigned", "New {Context} assigned to you by {Process}");
            }
        }
        public virtual string Address
        {
            get
            {
                return GetText("Address", "ADDRESS");
            }
        }
        public virtual string FindAddress
        {
            get
            {
                return GetText("FindAddress", "FIND ADDRESS");
            }
        }
        public virtual string FindingAddress
        {
            get
            {
                return GetText("FindingAddress", "FINDING ADDRESS ...");
            }
        }
        public virtual string FindAddressFail
        {
            get
            {
                return GetText("FindAddressFail", "Could not find the address");
            }
        }
        /// <summary>
        /// Five slots: the first two are separated by a space and the rest by commas.
        /// </summary>
        public virtual string AddressDisplay
        {
            get
            {
                return GetText("AddressDisplay", "{0} {1}, {2}, {3}, {4}");
            }
        }
        public virtual string Unknown
        {
            get
            {
                return GetText("Unknown", "Unknown");
            }
        }
        public virtual string NoUserPassLinks
        {
            get
            {
                return GetText("NoUserPassLinks", "Please enter valid Username and Password");
            }
        }
        public virtual string CalibrationNeeded
        {
            get
            {
                return GetText("CalibrationNeeded", "Your device may need calibration, try a different region or go outside");
            }
        }
        public virtual string GPSSearching
        {
            get
            {
                return GetText("GPSSearching", "Searching for GPS fix");
            }
        }
        public virtual string Company
        {
            get
            {
                return GetText("Company", "Company");
            }
        }
        public virtual string DataSourceUpdateError
        {
            get
            {
                return GetText("DataSourceUpdateError", "Failed to update {0}");
            }
        }
        public virtual string FindAddressCoords
        {
            get
            {
                return GetText("FindAddressCoords", "FIND COORDS");
            }
        }
        public virtual string FindAddressCoordsFail
        {
            get
            {
                return GetText("FindAddressCoordsFail", "Could not find the coords");
            }
        }
        public virtual string PleaseWait
        {
            get
            {
                return GetText("PleaseWait", "Please wait");
            }
        }
        /// <summary>
        /// The touch wording pairs with AnnotationMouseHint, which gives the double-click wording
        /// for mouse input.
        /// </summary>
        public virtual string AnnotationTouchHint
        {
            get
            {
                return GetText("AnnotationTouchHint", "Tap an area to add an annotation");
            }
        }
        public virtual string AnnotationMouseHint
        {
            get
            {
                return GetText("AnnotationMouseHint", "Double-click an area to add an annotation");
            }
        }
        public virtual string YourLocation
        {
            get
            {
                return GetText("YourLocation", "Your Location");
            }
        }
        public virtual string FormEntryNotComplete
        {
            get
            {
                return GetText("FormEntryNotComplete", "Oops, it looks like this form is not completed yet.");
            }
        }
        public virtual string FormEntryPrintingCanceled
        {
            get
            {
                return GetText("FormEntryPrintingCanceled", "Printing canceled.");
            }
        }
        public virtual string FormEntryPrintingSuccess
        {
            get
            {
                return GetText("FormEntryPrintingSuccess", "Printing successful.");
            }
        }
        public virtual string FormEntryPrintingError
        {
            get
            {
                return GetText("FormEntryPrintingError", "Printing could not be completed.");
            }
        }
        public virtual string CantPrintNoHtmlTemplate
        {
            get
            {
                return GetText("CantPrintNoHtmlTemplate", "Can't print, no HTML template");
            }
        }
        public virtual string Next
        {
            get
            {
                return GetText("Next", "Next");
            }
        }
        public virtual string ChangeUser
        {
            get
            {
                return GetText("ChangeUser", "Change user");
            }
        }
        public virtual string LoginFailed
        {
            get
            {
                return GetText("LoginFailed", "Login failed");
            }
        }
        public virtual string SSOLoginFailed
        {
            get
            {
                return GetText("SSOLoginFailed", "Could not complete log in. Please ensure you are using a browser that's fully supported - Chrome or Edge.");
            }
        }
        public virtual string Scale
        {
            get
            {
                return GetText("Scale", "Scale");
            }
        }
        public virtual string Stretch
        {
            get
            {
                return GetText("Stretch", "Stretch");
            }
        }
        public virtual string ChooseFile
        {
            get
            {
                return GetText("ChooseFile", "Select file");
            }
        }
        public virtual string ViewFile
        {
            get
            {
                return GetText("ViewFile", "View file");
            }
        }
        public virtual string PermissionsRequired
        {
            get
            {
                return GetText("PermissionsRequired", "Permissions Required");
            }
        }
        public virtual string PermissionsNotGranted
        {
            get
            {
                return GetText("PermissionsNotGranted", "Your device requires access to these feature for this app to work, please allow these permissions.");
            }
        }
        public virtual string UpgradeUserType
        {
            get
            {
                return GetText("UpgradeUserType", "Please upgrade your licensing to use this feature.");
            }
        }
        public virtual string Other
        {
            get
            {
                return GetText("Other", "Other");
            }
        }
        /// <summary>
        /// {0} takes the maximum count.
        /// </summary>
        public virtual string RestMaxLengthError
        {
            get
            {
                return GetText("RestMaxLengthError", "You Have Exceeded The Allowed Child Data Input, Maximum Number of Child Data is {0}");
            }
        }
        public virtual string SyncStatus
        {
            get
            {
                return GetText("SyncStatus", "Latest download");
            }
        }
        public virtual string LastSyncedAt
        {
            get
            {
                return GetText("LastSyncedAt", "Last Connected to Server at");
            }
        }
        public virtual string SyncPending
        {
            get
            {
                return GetText("SyncPending", "Ready to upload");
            }
        }
        public virtual string SyncNoPending
        {
            get
            {
                return GetText("SyncNoPending", "No forms saved");
            }
        }
        /// <summary>
        /// ClaimTask through ClaimRequired form one group of texts; only ClaimedAlready and
        /// ClaimFail take a {0} slot.
        /// </summary>
        public virtual string ClaimTask
        {
            get
            {
                return GetText("ClaimTask", "Claim Task");
            }
        }
        public virtual string ClaimBusy
        {
            get
            {
                return GetText("ClaimBusy", "Checking task claim");
            }
        }
        public virtual string ClaimSuccess
        {
            get
            {
                return GetText("ClaimSuccess", "Successfully claimed task");
            }
        }
        public virtual string ClaimedAlready
        {
            get
            {
                return GetText("ClaimedAlready", "Task has already been claimed by {0}");
            }
        }
        public virtual string ClaimFail
        {
            get
            {
                return GetText("ClaimFail", "Could not claim the task: {0}");
            }
        }
        public virtual string ClaimRequired
        {
            get
            {
                return GetText("ClaimRequired", "Task must be claimed before completing");
            }
        }
        /// <summary>
        /// FilesToDownloadConfirm repeats this sentence and adds a question, so both keys need
        /// matching translations.
        /// </summary>
        public virtual string FilesToDownload
        {
            get
            {
                return GetText("FilesToDownload", "File resources required for {0} to operate are not present on the device.");
            }
        }
        public virtual string FilesToDownloadConfirm
        {
            get
            {
                return GetText("FilesToDownloadConfirm", "File resources required for {0} to operate are not present on the device. Would you like to download these resources now?");
            }
        }
        public virtual string FilesToDownloadTitle
        {
            get
            {
                return GetText("FilesToDownloadTitle", "Downloading Files");
            }
        }
        public virtual string InvalidTimeForInterval
        {
            get
            {
                return GetText("InvalidTimeForInterval", "Pick a time that makes sense.");
            }
        }
        /// <summary>
        /// ReassignFail and ReassignSuccess below each carry one {0} slot.
        /// </summary>
        public virtual string ReassignTask
        {
            get
            {
                return GetText("ReassignTask", "Reassigning task ...");
            }
        }
        public virtual string ReassignTo
        {
            get
            {
                return GetText("ReassignTo", "Reassign to");
            }
        }
        public virtual string UserListBusy
        {
            get
            {
                return GetText("UserListBusy", "Still loading user list from server");
            }
        }
        public virtual string ReassignFail
        {
            get
            {
                return GetText("ReassignFail", "Could not reassign task {0}");
            }
        }
        public virtual string ReassignSuccess
        {
            get
            {
                return GetText("ReassignSuccess", "Successfully reassigned task to {0}");
            }
        }
        public virtual string ApplyingChanges
        {
            get
            {
                return GetText("ApplyingChanges", "Applying changes...");
            }
        }
        public virtual string ForgotPassword
        {
            get
            {
                return GetText("ForgotPassword", "Forgot Password");
            }
        }
        /// <summary>
        /// The default is a full paragraph returned as one string with no slots.
        /// </summary>
        public virtual string RecoveryMessage
        {
            get
            {
                return GetText("RecoveryMessage", "To reset your password, enter your username in the box below then submit. If your email is registered, and you are connected to the internet, you will receive an email with a new password.");
            }
        }
        public virtual string Send
        {
            get
            {
                return GetText("Send", "Send");
            }
        }
        public virtual string RecoverySuccess
        {
            get
            {
                return GetText("RecoverySuccess", "Recovery email sent to {0}");
            }
        }
        public virtual string RecoveryFail
        {
            get
            {
                return GetText("RecoveryFail", "Recovery failed: {0}");
            }
        }
        public virtual string FailedToLoadColumn
        {
            get
            {
                return GetText("FailedToLoadColumn", "Failed to load column {0}");
            }
        }
        public virtual string ShowScrollbars
        {
            get
            {
                return GetText("ShowScrollbars", "Show Scrollbar");
            }
        }
        /// <summary>
        /// Two slots: with 10 and MB, the text reads A maximum file size of 10 MB, and so on.
        /// </summary>
        public virtual string MaximumFileSize
        {
            get
            {
                return GetText("MaximumFileSize", "A maximum file size of {0} {1} is imposed on file upload fields in this form. Please either select a different file or reduce the size of the selected file.");
            }
        }
        public virtual string GalleryMaxImages
        {
            get
            {
                return GetText("GalleryMaxImages", "You cannot select more than {0} images for this gallery.");
            }
        }
        public virtual string GalleryImagesLeft
        {
            get
            {
                return GetText("GalleryImagesLeft", "{0} images left");
            }
        }
        public virtual string PleaseNote
        {
            get
            {
                return GetText("PleaseNote", "Please note");
            }
        }
        public virtual string Caption
        {
            get
            {
                return GetText("Caption", "Caption");
            }
        }
        public virtual string UploadingFiles
        {
            get
            {
                return GetText("UploadingFiles", "Uploading form files");
            }
        }
        /// <summary>
        /// The singular form. GetText does not choose between it and FilesRemaining; with {0} = 1
        /// this one reads There is 1 file remaining.
        /// </summary>
        public virtual string FileRemaining
        {
            get
            {
                return GetText("FileRemaining", "There is {0} file remaining");
            }
        }
        public virtual string FilesRemaining
        {
            get
            {
                return GetText("FilesRemaining", "There are {0} files remaining");
            }
        }
        public virtual string EnterCaption
        {
            get
            {
                return GetText("EnterCaption", "Please enter a caption");
            }
        }
        /// <summary>
        /// The last text property; like the rest it returns the English default whenever the active
        /// translation has no non-empty MediaFilesExcluded entry.
        /// </summary>
        public virtual string MediaFilesExcluded
        {
            get
            {
                return GetText("MediaFilesExcluded", "The prints will not contain images or videos that were captured with the camera.");
            }
        }
    }
}
