/*
 * Converts a country list between JSON and an ApiList of entries. Reading first takes the list
 * metadata through JsonListInfo and merges it into the new list's info with MaxOf, then parses
 * each element of the required "countries" array. Writing emits the metadata first and the array
 * after it, and both directions use the same keys.
 */
using Newtonsoft.Json.Linq;
using System.Text;
using Vitesse.Data.Countries;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Json
{
	///============================================================================
	class JsonCountryList
	{
		///------------------------------------------------------------------------
		private const string keyJson_countries = "countries";
		private const string keyJson_abbrev = "abbrev";
		private const string keyJson_id = "id";
		private const string keyJson_name = "name";
		private const string keyJson_native = "native";

		///------------------------------------------------------------------------
		public static ApiList<CountryListEntry> FromJson(JObject o)
		{
			ApiList<CountryListEntry> countries = new ApiList<CountryListEntry>();
			countries.Info.MaxOf(JsonListInfo.FromJson(o));

			// GetArray throws ParseError when "countries" is missing or is not an array, so such a
			// response fails as a whole instead of yielding an empty list.
			foreach (JToken token in JsonParser.GetArray(o, keyJson_countries))
			{
				CountryListEntry country = CountryFromJson(token);
				countries.Add(country);
			}
			return countries;
		}
		///------------------------------------------------------------------------
		private static CountryListEntry CountryFromJson(JToken o)
		{
			// Id, abbreviation and name are required and throw ParseError if absent; "native" may
			// be missing and then defaults to false.
			ushort id = JsonParser.GetUShort(o, keyJson_id);
			string abbrev = JsonParser.GetString(o, keyJson_abbrev);
			string name = JsonParser.GetString(o, keyJson_name);
			bool nat = JsonParser.GetBool(o, keyJson_native, fallback:false);
			return new CountryListEntry(id, abbrev, name, nat);
		}
		///------------------------------------------------------------------------
		public static JObject ToJson(ApiList<CountryListEntry> countries)
		{
			JObject json = new JObject();
			JsonListInfo.ToJson(countries.Info, json);
			JArray countriesArray = new JArray();
			foreach (CountryListEntry c in countries)
			{
				countriesArray.Add(CountryToJson(c));
			}
			json.Add(new JProperty(keyJson_countries, countriesArray));

			return json;
		}
		///------------------------------------------------------------------------
		private static JObject CountryToJson(CountryListEntry country)
		{
			JObject json = new JObject(
				new JProperty(keyJson_id, country.Id),
				new JProperty(keyJson_abbrev, country.Abbrev),
				new JProperty(keyJson_name, country.Name),
				new JProperty(keyJson_native, country.UseNative)
				);
			return json;
		}
	}
}
