/*
 * Gets credentials by showing the login dialog modally through DialogManager. It returns the
 * entered user name and password, or throws LoginCancelledException when the dialog's Result is
 * false.
 */
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.UI.Controls;

namespace EVTEVO.UniViewer.UI.Core
{
    public class LoginCredentialProvider : ICredentialProvider
    {
        private readonly DialogManager _dialogManager;

        public LoginCredentialProvider(DialogManager dialogManager)
        {
            _dialogManager = dialogManager;
        }
        
        public (string UserName, string Password) GetCredentials()
        {
            var loginViewModel = _dialogManager.ShowDialog<LoginViewModel>();

            if (!loginViewModel.Result)
                throw new LoginCancelledException();

            return (loginViewModel.Username, loginViewModel.Password);
        }
    }
}
