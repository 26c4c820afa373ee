using System.Threading.Tasks;

using SelraVan.Shared;

using Microsoft.Extensions.Logging;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Wraps one graph control so its failures are logged here instead of reaching the caller.
    /// </summary>
    class GraphControl
    {
        ControlDependencies Deps { get; }

        /// <summary>
        /// Encapsulation of control clicked events.  Designed
        /// so that exceptions thrown in the graph will not send
        /// a microsoft type exception to the interop UI.
        /// </summary>
        /// <param name="deps">
        /// name and control function of the wrapped control
        /// </param>
        public static System.Func<Task> Create( ControlDependencies deps )
        {
            return new GraphControl( deps ).Control;
        }

        private GraphControl( ControlDependencies deps )
        {
            Deps = deps;
        }

        /// <summary>
        /// Wrapped control.  Exceptions thrown by the control are
        /// logged and not passed on to the caller.
        /// </summary>
        async Task Control()
        {
            // The start and completion lines are both logged, even when the control throws.
            Log.LogInformation( $"UniViewer player: {Deps.Name}" );

            try
            {
                // ConfigureAwait(false): nothing after the await needs the caller's context.
                await Deps.Control().ConfigureAwait( false );
            }
            catch( System.Exception ex )
            {
                // Every exception is swallowed, so the returned task always completes
                // successfully.
                Log.LogWarning( ex, "Error on control" );
            }

            Log.LogInformation( $"{Deps.Name} complete" );
        }

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
