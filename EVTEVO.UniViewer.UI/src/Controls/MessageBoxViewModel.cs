/*
 * Backs a message box whose visible buttons follow Options; each button records its response in
 * Selection and closes the screen, so the caller reads the choice once the box has closed.
 */
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// The program's message box: a message, the buttons Options asks for, and the one the user
    /// chose in Selection (DialogManager.ShowMessageBox reads it after the box closes).
    /// </summary>
    public class MessageBoxViewModel : Screen
    {
        /// <summary>
        /// Until Options is set, only the Ok button shows.
        /// </summary>
        private MessageBoxOptions _options = MessageBoxOptions.Ok;

        public string Message { get; set; }

        public MessageBoxOptions Options
        {
            get => _options;
            set
            {
                _options = value;
                NotifyOfPropertyChange(() => Options);
                // The visibility properties are computed from Options, so each must be announced
                // here, or the view keeps showing the old buttons.
                NotifyOfPropertyChange(() => IsOkVisible);
                NotifyOfPropertyChange(() => IsCancelVisible);
                NotifyOfPropertyChange(() => IsYesVisible);
                NotifyOfPropertyChange(() => IsNoVisible);
            }
        }

        public MessageBoxResponse Selection { get; private set; }

        public bool IsOkVisible => Options.HasFlag(MessageBoxOptions.Ok);
        public bool IsCancelVisible => Options.HasFlag(MessageBoxOptions.Cancel);
        public bool IsYesVisible => Options.HasFlag(MessageBoxOptions.Yes);
        public bool IsNoVisible => Options.HasFlag(MessageBoxOptions.No);

        public void Ok() => Select(MessageBoxResponse.Ok);

        public void Cancel() => Select(MessageBoxResponse.Cancel);

        public void Yes() => Select(MessageBoxResponse.Yes);

        public void No() => Select(MessageBoxResponse.No);

        private void Select(MessageBoxResponse response)
        {
            // Set before closing, so the choice is already in place when the code waiting on the
            // close reads it.
            Selection = response;
            TryClose();
        }
    }
}
