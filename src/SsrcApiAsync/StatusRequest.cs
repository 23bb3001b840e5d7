/*
 * Calls status.php with no parameters. It has no BuildResult override, so Execute returns null and
 * success means no exception was thrown.
 */
using System.Net.Http;

namespace Vitesse.SsrcApiAsync
{
    internal class StatusRequest : ApiRequest
    {
        private const string apiCall = "status.php";
        public StatusRequest()
            : base(apiCall)
        {               }
    }
}
