/*
 * Lists five theme names as enum values starting at zero.
 */
using System.Windows;

namespace EVTEVO.UniViewer.UI
{
    public enum Theme
    {
        Cyan, Lilac, Rose, Sky, Smoke
    }
}
