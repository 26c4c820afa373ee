/*
 * Each of start, stop, pause and resume comes in two forms. One returns a bool and takes callbacks
 * for the start and the end of the change. The other returns a Task.
 */
using System;
using System.Threading.Tasks;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IGraphControls
    {
        bool Start(Action fnBegins, Action fnEnds);
        Task StartAsync();
        
        bool Stop(Action fnBegins, Action fnEnds);
        Task StopAsync();

        bool Pause(Action fnBegins, Action fnEnds);
        Task PauseAsync();

        bool Resume(Action fnBegins, Action fnEnds);
        Task ResumeAsync();
    }
}
