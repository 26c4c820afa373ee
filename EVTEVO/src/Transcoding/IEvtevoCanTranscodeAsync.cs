using System;
using System.Threading.Tasks;

namespace EVTEVO.Transcoding
{
    /// <summary>
    /// IEvtevoCanTranscodeAsync interface.
    /// </summary>
    public interface IEvtevoCanTranscodeAsync : IDisposable
    {
        /// <summary>
        /// Async Start
        /// </summary>
        /// <returns></returns>
        Task<bool> StartAsync();
    }
}
