using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Defines the interface of a action filter/result that wraps another result.
    /// </summary>
    public interface IActionFilter : IResult
    {
        /// <summary>
        /// Wraps the innerResult with the action filter.
        /// </summary>
        /// <param name="innerResult">The result being wrapped.</param>
        /// <returns>Result that performs an action before and after.</returns>
        IResult Wrap(IResult innerResult);
    }
}
