/*
 * Reads the required omitted array of an object into an ApiList of unsigned ids, converting each
 * element with Newtonsoft's explicit uint cast.
 */
using Newtonsoft.Json.Linq;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Json
{
    class JsonSkatersOmitted
    {        
        const string   keyJson_omitted        = "omitted";
        
        public static ApiList<uint> FromJson(JObject o)
        {
            var omitted = new ApiList<uint>();
            var jomitted = JsonParser.GetArray(o, keyJson_omitted, null, true);
            foreach(JToken j in jomitted)
            {
                omitted.Add((uint)j);
            }
            return omitted;
        }
    }
}
