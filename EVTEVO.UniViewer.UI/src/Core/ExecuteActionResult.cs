/*
 * Wraps one reflective method call as a Caliburn IResult. Execute invokes the context's Method on
 * its Target with the stored parameters and keeps the return value. It then raises Completed,
 * passing any thrown exception as the completion Error instead of letting it escape.
 */
using System;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Based on Caliburn.Micro MethodInvocationResult (made public)
    /// </summary>
    public class ExecuteActionResult : IResult
    {
        private readonly ActionExecutionContext _actionExecutionContext;
        private readonly object[] _parameters;

        public ExecuteActionResult(ActionExecutionContext actionExecutionContext, object[] parameters)
        {
            _actionExecutionContext = actionExecutionContext;
            _parameters = parameters;
        }

        public object ReturnValue { get; set; }

        public event EventHandler<ResultCompletionEventArgs> Completed;

        public void Execute(CoroutineExecutionContext context)
        {
            try
            {
                // Reflection wraps exceptions thrown by the invoked method in
                // TargetInvocationException, so Error holds that wrapper and the method's own
                // exception is its inner exception.
                ReturnValue = _actionExecutionContext.Method.Invoke(_actionExecutionContext.Target, _parameters);
                Completed?.Invoke(this, new ResultCompletionEventArgs());
            }
            catch (Exception e)
            {
                Completed?.Invoke(this, new ResultCompletionEventArgs {Error = e});
            }
        }
    }
}
