/*
 * One graph input: Class picks its builder, and Parameters holds string settings.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    public class JsonInput
    {
        public string Class { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }
}
