/*
 * A message carrying a file path string, supplied at construction.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class OpenWith
{

    public OpenWith(string filePath)
    {
        FilePath = filePath;
    }

    public string FilePath { get; set; }
}
