/*
 * A message carrying a file path string, exactly as passed in.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class FileDialogFileSelected
{
    public FileDialogFileSelected(string filePath)
    {
        FilePath = filePath;
    }

    public string FilePath { get; set; }
}
