using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.Preferences
{
    /// <summary>
    /// Interaction logic for FootPedalPreferenceView.xaml
    /// </summary>
    public partial class FootPedalPreferenceView
    {
        public FootPedalPreferenceView()
		{
			InitializeComponent();
		}

		//Adjusts the scroll speed for the mouse wheel
		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Scrolls by the raw wheel delta, so one notch of 120 moves the view 120 pixels; a
			// positive delta scrolls up.
			if (sender != null)
			{
				(sender as ScrollViewer).ScrollToVerticalOffset((sender as ScrollViewer).VerticalOffset - e.Delta);
				e.Handled = true;
			}
		}
	}
}
