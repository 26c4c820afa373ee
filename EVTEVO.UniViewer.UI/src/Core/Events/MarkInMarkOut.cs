/*
 * A message carrying one of five options; the nested enum has no explicit values, so
 * MarkInSelected is 0 and ClearSelected is 4.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class MarkInMarkOut
{
    public enum MarkInMarkOutOptions
    {
        MarkInSelected,
        MarkOutSelected,
        SaveSelected,
        PlaySelected,
        ClearSelected
    }

    public MarkInMarkOut(MarkInMarkOutOptions selectedOption)
    {
        SelectedOption = selectedOption;
    }

    public MarkInMarkOutOptions SelectedOption { get; set; }
}
