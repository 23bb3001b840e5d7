/*
 * Requests the records for one country and wraps them in an NRResult, which also carries the
 * country the response reports.
 */
using Vitesse.Data.Records;
using Vitesse.Json;
using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApi
{
    internal class NRRequest : RecordsRequest
    {
        private const string apiCall = "country_records.php";
        private const string keyJson_country = "country";

        /// <summary>
        /// Sends e.g. "country=NED", with the value appended as given.
        /// </summary>
        public NRRequest(ApiRequestCompletedHandler completionHandler, string country)
            : base(apiCall, completionHandler, "country=" + country)
        { }

        protected override RecordsResult RecordsFromJson(JObject o)
        {
            Vitesse.Data.Records.Records records = GetRecords(o);
            // Country comes from the response's "country" field, not from the constructor
            // argument.
            return new NRResult(JsonParser.GetString(o, keyJson_country, "IOC code"), records);
        }
    }

    internal class NRResult : RecordsResult
    {
        public string Country { get; private set; }
        public NRResult(string country, Data.Records.Records records)
            : base(records)
        {
            Country = country;
        }
    }
}
