/*
 * Converts a track list between JSON and an ApiList of track entries. Reading merges the metadata
 * from JsonListInfo into the list's info with MaxOf, then parses the required "tracks" array.
 * Writing emits the metadata first and then the array, with each track written as an id and a
 * location.
 */
using Newtonsoft.Json.Linq;
using Vitesse.Data.Tracks;
using Vitesse.Json;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Json
{
	///============================================================================
	class JsonTrackList
	{
		///========================================================================
		private const string keyJson_tracks = "tracks";
		private const string keyJson_id = "id";
		private const string keyJson_location = "location";

		///------------------------------------------------------------------------
		public static ApiList<TrackListEntry> FromJson(JObject o)
		{
			ApiList<TrackListEntry> tracks = new ApiList<TrackListEntry>();
			tracks.Info.MaxOf(JsonListInfo.FromJson(o));

			// A missing or non-array "tracks" key throws ParseError and fails the whole list.
			foreach (JToken token in JsonParser.GetArray(o, keyJson_tracks))
			{
				TrackListEntry track = TrackFromJson(token);
				tracks.Add(track);
			}
			return tracks;
		}
		///------------------------------------------------------------------------
		private static TrackListEntry TrackFromJson(JToken o)
		{
			// Both fields are required, so an entry lacking either one stops parsing with
			// ParseError and fails the whole list.
			ushort id = JsonParser.GetUShort(o, keyJson_id);
			string location = JsonParser.GetString(o, keyJson_location);
			return new TrackListEntry(id, location);
		}
		///------------------------------------------------------------------------
		public static JObject ToJson(ApiList<TrackListEntry> tracks)
		{
			JObject json = new JObject();
			JsonListInfo.ToJson(tracks.Info, json);
			JArray tracksArray = new JArray();
			foreach (TrackListEntry t in tracks)
			{
				tracksArray.Add(TrackToJson(t));
			}
			json.Add(new JProperty(keyJson_tracks, tracksArray));

			return json;
		}
		///------------------------------------------------------------------------
		private static JObject TrackToJson(TrackListEntry track)
		{
			JObject json = new JObject(
				new JProperty(keyJson_id, track.Id),
				new JProperty(keyJson_location, track.Location)
				);
			return json;
		}
	}
}
