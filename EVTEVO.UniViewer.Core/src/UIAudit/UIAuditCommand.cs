/*
 * Holds one recorded UI control action (time, control IDs and name, pattern, value) and renders it
 * as a single pipe-separated log line.
 */
using System;

namespace EVTEVO.UniViewer.Core.UIAudit
{
    public class UIAuditCommand
    {
        public DateTime Executed { get; set; }
        public string ControlAutoID { get; set; }
        public string ControlName { get; set; }

        public ControlPatternType ControlPattern { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            // Seven fractional digits keep the full tick precision of Executed; null strings
            // render as empty fields between the separators.
            return
                Executed.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + " | " +
                ControlPattern.ToString() + " | " +
                ControlAutoID + " | " +
                ControlName + " | " +
                Value
                ;
        }
    }
}
