/*
 * Pedal settings: three playback rates, and for each of the three pedal buttons one action taken
 * from Play, Rewind or FastForward.
 */
namespace EVTEVO.UniViewer.Core.Configuration
{
    public enum FootPedalAction
    {
        Play,
        Rewind,
        FastForward
    }

    public class FootPedalConfiguration
    {

        public double FootpedalStepBackRate { get; set; }

        public double FootpedalSkipForwardRate { get; set; }

        public double FootpedalSkipBackwardRate { get; set; }

        /// <summary>
        /// Nothing here stops two buttons from sharing the same action.
        /// </summary>
        public FootPedalAction MiddleButtonAction { get; set; }

        public FootPedalAction LeftButtonAction { get; set; }

        public FootPedalAction RightButtonAction { get; set; }
    }   
}
