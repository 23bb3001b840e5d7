/*
 * Turns a successful records response into a RecordsResult before the base request reports it.
 * OnApiRequestCompleted parses the body as a JSON object and calls RecordsFromJson, which
 * subclasses override to add fields around GetRecords. Failed results pass through unchanged.
 */
using System;
using System.IO;

using Vitesse.Data.Records;
using Vitesse.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Vitesse.SsrcApi
{
    internal class RecordsRequest : ApiRequest
    {
        public RecordsRequest(string apiCall, ApiRequestCompletedHandler completionHandler, string parameters = "")
            :base(apiCall, completionHandler, parameters, 2000, ApiType.json)
        { }


        protected override void OnApiRequestCompleted(ApiResult result)
        {
            if (result.Success)
            {
                try
                {
                    // The cast fails if the top level of the body is not an object, which ends in
                    // the Parse error below.
                    JObject o = (JObject)JToken.ReadFrom
                        (new JsonTextReader(new StringReader(result.Data)));

                    result = RecordsFromJson(o);
                }
                catch (Exception e)
                {
                    // Any failure in parsing or in RecordsFromJson replaces the success with a
                    // Parse error.
                    result = new ApiResult(ApiError.ErrorType.Parse,
                        "Error parsing records - " + e.Message);
                }
            }
            base.OnApiRequestCompleted(result);
        }

        protected virtual RecordsResult RecordsFromJson(JObject o)
        {
            Records records = GetRecords(o);
            return new RecordsResult(records);
        }

        protected virtual Records GetRecords(JObject o)
        {
            Records records;

            JArray a = JsonParser.GetArray(o, "records", "records", false);
            // A missing records array yields an empty Records rather than null.
            if (a != null)
            {
                records = JsonRecords.FromJson(a);
            }
            else
            {
                records = new Records();
            }
            return records;
        }
    }

    internal class RecordsResult : ApiResult
    {
        public Records Records { get; private set; }
        public RecordsResult(Records records)
        {
            Records = records;
        }
    }
}
