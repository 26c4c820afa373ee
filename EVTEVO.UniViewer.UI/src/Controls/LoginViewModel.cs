using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// Asks for the user name and password of a media server (LoginCredentialProvider). Result is
    /// true only when the user pressed Login.
    /// </summary>
    public class LoginViewModel : Screen
    {
        public LoginViewModel()
        {
            DisplayName = "Login";
        }

        public bool Result { get; private set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public void Login()
        {
            Result = true;
            TryClose();
        }

        public void Cancel()
        {
            Result = false;
            TryClose();
        }
    }
}
