using System.Threading.Tasks;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// A Caliburn Action Execution Context that supports async methods.
    /// </summary>
    /// <remarks>
    /// The default Caliburn impl is hardcoded to execute methods that return Coroutines, 
    /// there's no possibility that a method that returns a Task will work with it.
    /// </remarks>
    public class AsyncActionExecutionContext : ActionExecutionContext
    {
        /// <summary>
        /// Holds the task of an async action so the caller can await it; the base context only
        /// tracks coroutine results.
        /// </summary>
        public Task Task { get; set; }
    }
}
