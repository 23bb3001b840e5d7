/*
 * Requests one track's records, sent as "track=<id>". It returns a TRResult that adds the track id
 * read from the response's "track" field.
 */
using Vitesse.Json;
using Vitesse.Data.Records;

using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApi
{
    internal class TRRequest : RecordsRequest
    {
        private const string apiCall = "track_records.php";
        private const string keyJson_track = "track";

        public TRRequest(ApiRequestCompletedHandler completionHandler, ushort trackId)
            : base(apiCall, completionHandler, "track=" + trackId.ToString())
        { }

        protected override RecordsResult RecordsFromJson(JObject o)
        {
            Records records = GetRecords(o);
            // The track id is read from the response, not taken from the constructor argument.
            return new TRResult(JsonParser.GetUShort(o, keyJson_track, "track ID"), records);
        }
    }

    internal class TRResult : RecordsResult
    {
        public ushort TrackId { get; private set; }
        public TRResult(ushort trackId, Records records)
            : base(records)
        {
            TrackId = trackId;
        }
    }
}
