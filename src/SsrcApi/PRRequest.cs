/*
 * Asks for one skater's personal records, sent as "skater=<id>", and reads them from the
 * response's "records" array.
 */
namespace Vitesse.SsrcApi
{
    internal class PRRequest : SkaterBestsRequest
    {
        private const string apiCall = "personal_records.php";
        private const string arrayKey = "records";
        public PRRequest(ApiRequestCompletedHandler completionHandler, uint skaterId)
            :base(apiCall, arrayKey, completionHandler, "skater=" + skaterId.ToString())
        { }
    }
}
