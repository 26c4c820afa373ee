/*
 * Eight kinds of control interaction; Invoke is zero, so it is the default.
 */
namespace EVTEVO.UniViewer.Core.UIAudit
{
    public enum ControlPatternType
    {
        Invoke,
        Value,
        Toggle,
        Select,
        Scroll,
        Expand,
        Collapse,
        RangeValue
    }
}
