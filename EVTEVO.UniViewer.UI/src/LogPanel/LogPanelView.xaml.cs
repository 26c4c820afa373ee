/*
 * Code-behind for the log panel view; when the zoom text popup opens, focus moves to its zoom-out
 * button.
 */
using System;
using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    /// <summary>
    ///     Interaction logic for LogPanelView.xaml
    /// </summary>
    public partial class LogPanelView : UserControl
    {
        public LogPanelView()
        {
            InitializeComponent();
        }

        #region Private Methods

        #region Event Handlers

        private void ZoomTextPopup_Opened(object sender, EventArgs e)
        {
            // Assumes the popup's child is a Grid containing an element named ZoomOutBtn; any
            // missing step throws a NullReferenceException.
            var popup = sender as System.Windows.Controls.Primitives.Popup;
            var grid = popup.Child as Grid;
            var btn = grid.FindName("ZoomOutBtn") as Button;
            btn.Focus();
        }

        #endregion Event Handlers

        #endregion Private Methods
    }
}
