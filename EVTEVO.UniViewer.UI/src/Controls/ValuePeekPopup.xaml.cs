/*
 * A popup that subscribes to cursor queries on its placement target while it is open, and nudges
 * its own offset on each query so its placement is recalculated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.Controls
{
    public class ValuePeekPopup : Popup
    {
        protected override void OnOpened(System.EventArgs e)
        {
            // see this - http://stackoverflow.com/questions/17766269/how-to-prevent-wpf-popup-from-closing-on-outside-clicks
            PlacementTarget.QueryCursor += Friend_QueryCursor;

            base.OnOpened(e);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Removes the handler added in OnOpened, so the target stops calling into a closed
            // popup.
            PlacementTarget.QueryCursor -= Friend_QueryCursor;

            base.OnClosed(e);
        }

        private void Friend_QueryCursor(object sender, QueryCursorEventArgs e)
        {
            // see this - http://stackoverflow.com/questions/1359569/wpf-popup-does-not-recalculate-its-position-when-parent-window-moves
            HorizontalOffset += 0.1;
            // Adding and then removing 0.1 leaves the offset unchanged while still forcing a
            // position recompute.
            HorizontalOffset -= 0.1;
        }
    }
}
