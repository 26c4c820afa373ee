/*
 * Three sort orders; Relevance is zero, so it is the default.
 */
namespace EVTEVO.UniViewer.Core.Entities
{
public enum SortFilter
{
    Relevance,
    Date,
    Location
}
}
