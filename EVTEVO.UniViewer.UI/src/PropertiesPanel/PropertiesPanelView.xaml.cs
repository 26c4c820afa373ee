/*
 * Code-behind for the properties panel that replays data into the view model once the panel has
 * loaded and moves keyboard focus between the File, Session and Exhibits tab headers and their
 * content. Key-down records the focused element and sends Tab from a header into its content.
 * Key-up uses that record to send Tab from inside content to the next header. Got-focus advances
 * the selected tab when focus lands on a header from a list item or grid cell.
 */
using EVTEVO.WpfControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for PropertiesPanelView.xaml
    /// </summary>
    public partial class PropertiesPanelView : UserControl
    {
        /// <summary>
        /// Element focused before the last focus change; TabGotFocus uses it to tell whether focus
        /// came from inside tab content.
        /// </summary>
        private IInputElement _prevFocusedElement;
        /// <summary>
        /// Focus at the start of the latest key press, kept for TabPreviewKeyUp, where focus has
        /// already moved.
        /// </summary>
        private IInputElement _elementBeforeTab;
        public PropertiesPanelView()
        {
            InitializeComponent();
        }

        private async void Properties_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (PropertiesPanelViewModel)DataContext;
            // Stretches the panel to at least the main window's current height.
            MinHeight = System.Windows.Application.Current.MainWindow.ActualHeight;

            // Data can arrive before the view is attached; this pushes the latest session or file
            // data into the tabs.
            await viewModel.SetTabProperties();
        }
        private void TabPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TabItem tabItem = sender as TabItem;
            IInputElement focus = Keyboard.FocusedElement;
            _elementBeforeTab = focus;

            // Only Tab pressed on the header itself is taken over; focus then goes into that tab's
            // content instead of following normal Tab order.
            if (e.Key == Key.Tab && focus == tabItem)
            {
                e.Handled = true;

                if(tabItem.Name == "FileTabItem")
                {
                    FileTabVM.Focus();
                }
                if (tabItem.Name == "SessionTabItem")
                {
                    SessionTabVM.Focus();
                }
                if (tabItem.Name == "ExhibitsTabItem")
                {
                    ExhibitsTabVM.Focus();
                }
            }
        }

        private void TabGotFocus(object sender, RoutedEventArgs e)
        {
            var vm = (PropertiesPanelViewModel)DataContext;

            IInputElement focus = Keyboard.FocusedElement;

            if(focus == ExhibitsTabItem || focus == FileTabItem || focus == SessionTabItem)
            {
                // Focus reaching a header from a list item or grid cell counts as leaving content,
                // so the view model selects the next tab.
                if(_prevFocusedElement is ListBoxItem || _prevFocusedElement is DataGridCell)
                {
                    vm.TabItemPreviewKeyDown();
                    e.Handled = true;
                }
            }
            _prevFocusedElement = focus;
        }

        private void TabPreviewKeyUp(object sender, KeyEventArgs e)
        {
            IInputElement focus = Keyboard.FocusedElement;
            var vm = (PropertiesPanelViewModel)DataContext;


            if (e.Key == Key.Tab)
            {
                // Only Tab pressed inside content (list item, cell, button or VectorGraphic) moves
                // to another header; Tab pressed between headers is left alone.
                if(_elementBeforeTab is ListBoxItem || _elementBeforeTab is DataGridCell || _elementBeforeTab is Button || _elementBeforeTab is VectorGraphic)
                {
                    // `focus` was read before any Focus call, so only one of these branches runs
                    // per key-up. The order is File to Session, then Exhibits for JVL sessions or
                    // back to File otherwise, and Exhibits to File.
                    if (focus == FileTabItem)
                    {
                        SessionTabItem.Focus();
                    }
                    if(focus == SessionTabItem && vm.IsJvlFile == true)
                    {
                        ExhibitsTabItem.Focus();
                    }
                    if (focus == SessionTabItem && vm.IsJvlFile == false)
                    {
                        FileTabItem.Focus();
                    }
                    if (focus == ExhibitsTabItem)
                    {
                        FileTabItem.Focus();
                    }
                }
                
            }
        }
    }
}
