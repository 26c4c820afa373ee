/*
 * An AudioBlockPlayer that passes its two audio bar controls, session and player straight to the
 * base player. Its only override builds the channel visuals from the session's AudioChannels
 * through AudioBlockHelper.
 */
using System.Collections.Generic;
using EVTEVO.Playback;
using EVTEVO.WpfControls.AudioBar.Core;
using EVTEVO.WpfControls.AudioBar.Models;

namespace EVTEVO.UniViewer.UI.Core
{
    public class UniViewerBlockPlayer : AudioBlockPlayer
    {
        public UniViewerBlockPlayer(IAudioBarControl control,
                                    IAudioBarControl overviewControl,
                                    IEvtevoSession session,
                                    IEvtevoCanPlay player)
            :base(control, overviewControl, session, player)
        {
        }

        protected override IList<AudioBlockChannelVisual> InitializeChannels()
        {
            return AudioBlockHelper.InitializeChannels(Session.AudioChannels);
        }
    }
}
