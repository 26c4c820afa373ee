using EVTEVO.Recording;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.Mixer
{
    /// <summary>
    /// Notes about other possible implementations
    /// <para />
    /// Global Mute = Mute All (Allen-Heath) | Mix Dim (Elgato, Yamaha)
    /// </summary>
    public interface IEvtevoCanMix
    {
        /// <summary>
        /// Starts the mixer
        /// </summary>
        /// <param name="recorder">Recording subsystem responsible for
        /// sampling the mixer</param>
        void BeginSession(IEvtevoCanRecord recorder);

        /// <summary>
        /// Check these flags before calling the matching members, since a mixer may lack a feature.
        /// </summary>
        bool IsGainSupported { get; }
        bool IsGlobalMuteSupported { get; }
        bool IsMicPatternSupported { get; }

        /// <summary>
        /// Changes are reported through GlobalMuteStateChange.
        /// </summary>
        bool GlobalMute { get; set; }

        event EventHandler GlobalMuteStateChange;
        /// <summary>
        /// Raised when the link to the hardware mixer drops and again when it is restored.
        /// </summary>
        event EventHandler ConnectionLost;
        event EventHandler ConnectionRestored;

        /// <summary>
        /// Get the channel gains in 0-100 percent gains where 50 is unity
        /// gain (0.0dB)
        /// </summary>
        Task<IEnumerable<int>> GetChannelGainsAsync();

        /// <summary>
        /// Get the channel enables in true/false
        /// </summary>
        Task<IEnumerable<bool>> GetChannelEnablesAsync();


        /// <summary>
        /// Sets the gain on input to to gain. 50 = 0db gain
        /// </summary>
        Task SetChannelGainAsync(int input, int gain);

        /// <summary>
        /// Sets the gains from a list of inputs/gains tuples. 50 = 0db gain
        /// </summary>
        Task SetChannelGainsAsync(IEnumerable<(int input, int gain)> gains);

        /// <summary>
        /// Only meaningful when IsMicPatternSupported is true.
        /// </summary>
        Task<IEnumerable<PickupPattern>> GetMicPickupPatternsAsync();
        Task SetMicPickupPatternAsync(int input, PickupPattern pattern);

        /// <summary>
        /// Persists the current mixer settings.
        /// </summary>
        Task SaveAsync();
    }
}
