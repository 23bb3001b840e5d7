/*
 * Saves the current language choice, its translations and the list of countries shown with native
 * names to a JSON file the user picks, and loads them back. Export builds one JSON object holding
 * the current language and merges the language and native-name JSON into it. Import hands that
 * object to Language and NativeNames, then brings the country list's UseNative flags in line with
 * the loaded names. Both go through a file dialog owned by the given window and do nothing if it
 * is cancelled.
 */
using Newtonsoft.Json.Linq;
using Vitesse.Data.Countries;
using Vitesse.Json;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Vitesse.Options
{
	internal class ImportExport
	{
		/// <summary>
		/// Suggested file name for both dialogs; with AddExtension set, DefaultExt is appended when
		/// the user types a name without one.
		/// </summary>
		private const string optionsFileName = "vitesse_options";
		private const string optionsExtension = ".json";
		private const string optionsFilter = "Vitesse Options (*.json)|*.json|All files (*.*)|*.*";
		private const string KeyJson_current = "language";

		public static void Export(Window owner)
		{
			SaveFileDialog d = new SaveFileDialog();
			d.FileName = optionsFileName;
			d.AddExtension = true;
			d.DefaultExt = optionsExtension;
			d.Filter = optionsFilter;
			d.FilterIndex = 1;
			d.CheckPathExists = true;

			// ShowDialog returns null or false when the dialog is closed without choosing a file,
			// and then nothing is written.
			bool? result = d.ShowDialog(owner);
			if (result == true)
			{
				Language l = Language.GetInstance();
				// The current language goes in first under KeyJson_current. The translations and
				// the native-name list are then merged into the same top-level object, so Import
				// can read all three from one file.
				JObject o = new JObject(
					new JProperty(KeyJson_current, l.Current));
				o.Merge(l.ToJson());
				o.Merge(NativeNames.ToJson(NativeNames.Get()));

				// FileMode.Create overwrites an existing file with the same name.
				using (FileStream stream = new FileStream(d.FileName, FileMode.Create))
				using (StreamWriter sw = new StreamWriter(stream))
				using (JsonWriter w = new JsonTextWriter(sw))
				{
					w.Formatting = Newtonsoft.Json.Formatting.Indented;
					o.WriteTo(w);
				}

			}
		}

		public static void Import(Window owner)
		{
			OpenFileDialog d = new OpenFileDialog();
			d.AddExtension = true;
			d.FileName = optionsFileName;
			d.DefaultExt = optionsExtension;
			d.Filter = optionsFilter;
			d.FilterIndex = 1;
			d.CheckPathExists = true;

			bool? result = d.ShowDialog(owner);
			if (result == true)
			{
				// FileShare.ReadWrite allows opening a file that another process still has open
				// for writing.
				using (FileStream stream = new FileStream(d.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (StreamReader sr = new StreamReader(stream))
				using (JsonReader r = new JsonTextReader(sr))
				{
					JObject o = (JObject)JObject.ReadFrom(r);
					// Everything after the parse runs in this try. An exception in any step is
					// caught and discarded, and steps already finished stay in effect.
					try
					{
						Language l = Language.GetInstance();
						l.FromJson(o);
						// Written to the settings, which setting the current language saves.
						l.SaveTranslations();
						l.Current =JsonParser.GetString(o, KeyJson_current);

						UpdateNativeNames(NativeNames.FromJson(o));
						return;
					}
					catch
					{

					}
				}
			}
		}
		/// <summary>
		/// Set the native names based on data loaded from file
		/// </summary>
		private static void UpdateNativeNames(List<string> nativeNames)
		{
			// Given that we're just loading files, set everything back to normal
			CountryList countryList = CountryList.GetInstance();

			// First pass: only entries currently marked native and absent from the loaded list are
			// reset, so entries found in both keep their flag.
			foreach (CountryListEntry entry in countryList.Where((c) => c.UseNative == true))
			{
				if (!nativeNames.Contains(entry.Abbrev))
				{
					entry.UseNative = false;
				}
			}

			// Now set the true values
			foreach (string name in nativeNames)
			{
				// The indexer can return null for an abbreviation not in the country list; such
				// names are skipped here but are still saved below.
				CountryListEntry entry = countryList[name];
				if (entry != null)
				{
					entry.UseNative = true;
				}
			}
			NativeNames.Save(nativeNames);
		}
	}
}
