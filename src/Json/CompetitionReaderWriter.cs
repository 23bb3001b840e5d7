/*
 * Loads a Competition from a JSON stream and saves one back, handing the mapping itself to
 * JsonCompetition. A reader needs Input set before Read is called. A writer falls back to standard
 * output when it is given no stream. Both wrap the stream inside using blocks, so the stream is
 * closed once Read or Write returns.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Vitesse.Json
{
    class CompetitionReader
    {
        public Stream Input { get; set; }

        public CompetitionReader(Stream input = null)
        {
            Input = input;
        }

        public Competition.Competition Read()
        {
            if (Input != null)
            {
                using (var streamReader = new StreamReader(Input))
                using (var jsonReader = new JsonTextReader(streamReader))
                {
                    // The whole stream is read as one token and cast to JObject, so a document
                    // whose root is an array or a plain value fails with InvalidCastException
                    // before any mapping starts.
                    return JsonCompetition.FromJson((JObject)JToken.ReadFrom(jsonReader));
                }
            }
            else
            {
                throw new InvalidOperationException("Input stream is null");
            }
        }
    }

    class CompetitionWriter
    {
        private Stream output;
        public Stream Output
        {
            get { return output; }
            set
            {
                if (value is null)
                {
                    output = System.Console.OpenStandardOutput();
                }
                else
                {
                    output = value;
                }
            }
        }

        public CompetitionWriter(Stream output = null)
        {
            Output = output;
        }

        public void Write(Competition.Competition competition)
        {
            var o = JsonCompetition.ToJson(competition);
            // Output is closed when these using blocks end, so each Write needs a fresh stream.
            using (var streamWriter = new StreamWriter(Output))
            using (var jsonWriter = new JsonTextWriter(streamWriter))
            {
                o.WriteTo(jsonWriter);
            }
        }
    }
}
