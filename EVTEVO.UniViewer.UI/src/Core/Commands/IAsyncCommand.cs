using System.Windows.Input;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.UI.Core.Commands
{
    /// <summary>
    /// An <see cref="ICommand"/> whose invocation may be awaited.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Executes the command with the provided parameter by invoking the 
        /// <see cref="ICommand.Execute"/> method.
        /// </summary>
        /// <param name="parameter">The command parameter to be passed.</param>
        /// <remarks>
        /// This method is required so that command invokers have the ability 
        /// to be able to await commands. Unit tests also invoke this method 
        /// instead of <see cref="ICommand.Execute"/> to support test 
        /// asynchronous unit tests.
        /// </remarks>
        Task ExecuteAsync(object parameter);
    }
}
