/*
 * Supplies a user name and a password together as one named tuple.
 */
namespace EVTEVO.UniViewer.Core
{
    public interface ICredentialProvider
    {
        (string UserName, string Password) GetCredentials();
    }
}
