/*
 * A message carrying one single-file data model, assigned at construction and settable afterwards.
 */
using EVTEVO.UniViewer.UI.Models;


namespace EVTEVO.UniViewer.UI.Core.Events;

public class FileDataReady
{
    public FileDataReady(SingleFileDataModel model)
    {
        Model = model;
    }

    public SingleFileDataModel Model { get; set; }
}
