/*
 * Reads and writes the metadata shared by the list payloads: a last-updated timestamp and a last
 * id, stored as top-level keys beside the list's own array.
 */
using Newtonsoft.Json.Linq;
using System;
using Vitesse.Lib;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Json
{
	///============================================================================
	class JsonListInfo
	{
		///========================================================================
		public const string keyJson_lastupdated = "lastupdated";
		public const string keyJson_lastid = "lastid";

		///========================================================================
		public static ApiListInfo FromJson(JObject o)
		{
			ApiListInfo info = new ApiListInfo();
			DateTime? lastupdated = JsonParser.GetDate(
				o,
				keyJson_lastupdated,
				required:false);
			// A missing timestamp leaves in place whatever value ApiListInfo's constructor set.
			if (lastupdated.HasValue)
			{
				info.LastUpdated = lastupdated.Value;
			}
			// When "lastid" is absent, the fallback is the value already held, so LastId stays
			// unchanged.
			info.LastId = JsonParser.GetUInt(
				o,
				keyJson_lastid,
				fallback: info.LastId);

			return info;
		}
		///------------------------------------------------------------------------
		public static void ToJson (ApiListInfo info, JObject o)
		{
			o.Add(new JProperty(keyJson_lastupdated, DateFormatter.DBDateAndTime(info.LastUpdated)));
			o.Add(new JProperty(keyJson_lastid, info.LastId));
		}
	}
}
