using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Runs every Caliburn action (ActionMessage.InvokeAction, set by the Bootstrapper): the
    /// action's method becomes an ExecuteActionResult, wrapped by each IActionFilter attribute on
    /// the method, the first attribute outermost.
    /// </summary>
    public static class ActionFilterManager
    {
        public static void Execute(ActionExecutionContext context)
        {
            var parameters = MessageBinder.DetermineParameters(context, context.Method.GetParameters());
            var executeAction = new ExecuteActionResult(context, parameters);

            IResult result = context.Method.GetCustomAttributes(true)
                .OfType<IActionFilter>()
                .Reverse()
                .Aggregate((IResult) executeAction, (inner, filter) => filter.Wrap(inner));

            result.Completed += (sender, e) =>
            {
                // A failed action is rethrown, as a plain Caliburn action would throw, so it
                // reaches Bootstrapper.OnUnhandledException.
                if (e.Error != null)
                {
                    var error = e.Error is TargetInvocationException invocation && invocation.InnerException != null
                        ? invocation.InnerException
                        : e.Error;
                    ExceptionDispatchInfo.Capture(error).Throw();
                }

                // An async action's task is handed to a context that asks for it.
                if (executeAction.ReturnValue is Task task && context is AsyncActionExecutionContext asyncContext)
                {
                    asyncContext.Task = task;
                }
            };

            result.Execute(new CoroutineExecutionContext
            {
                Source = context.Source,
                View = context.View,
                Target = context.Target
            });
        }
    }
}
