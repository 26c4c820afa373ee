/*
 * Holds the options for foot pedal preferences and the current choices: a label for each pedal
 * action, a fixed list of skip rates, one chosen action per pedal and three chosen rates, all
 * plain properties that raise no change notification.
 */
using System.Collections.Generic;
using EVTEVO.UniViewer.Core.Configuration;

namespace EVTEVO.UniViewer.UI.Preferences
{
    public class FootPedalPreferenceViewModel
    {
	    public FootPedalPreferenceViewModel()
	    {
		    FootPedalActions = new Dictionary<FootPedalAction, string>
		    {
			    {FootPedalAction.FastForward, "Fast Forward"},
			    {FootPedalAction.Play, "Play"},
			    {FootPedalAction.Rewind, "Rewind"}
		    };
		    // Rates run from 1 to 5 in steps of 1; nothing here ties the selected rates to this
		    // list.
		    SkipRates = new List<double> {1,2,3,4,5};
	    }

		public Dictionary<FootPedalAction, string> FootPedalActions { get; set; }
		public List<double> SkipRates { get; set; }

		public FootPedalAction LeftPedalActionSelected { get; set; }
		public FootPedalAction RightPedalActionSelected { get; set; }
		public FootPedalAction MiddlePedalActionSelected { get; set; }
		public double StepBackRateSelected { get; set; }
		public double SkipForwardRateSelected { get; set; }
		public double SkipBackwardRateSelected { get; set; }
    }
}
