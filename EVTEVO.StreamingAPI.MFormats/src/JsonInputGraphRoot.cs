/*
 * Top-level JSON graph document: a configuration block plus the ordered list of inputs to build.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    public class JsonInputGraphRoot
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public JsonInputConfiguration Configuration { get; set; }
        public List<JsonInput> Inputs { get; set; }
    }
}
