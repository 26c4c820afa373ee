using EVTEVO.UniViewer.Core.Entities.JVL;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace EVTEVO.UniViewer.Core.Utilities.JVL
{
    /// <summary>
    /// Cuts a log down to a time window and writes the result as a new .jvl file.
    /// </summary>
    public class JVLUtility
    {
        private readonly JVLReader _jvlReader;

        public JVLUtility(JVLReader jVLReader)
        {
            _jvlReader = jVLReader;
        }

        /// <summary>
        /// Assumes at least one session survives the trim and that its Media list is not null;
        /// otherwise indexing Sessions[0] or Media throws.
        /// </summary>
        public void CutJVL(JvlPublishSession masterInfo, string newFilePath, DateTime? startTime, DateTime? endTime)
        {
            AdjustSegmentedTimestamps(ref masterInfo, startTime, endTime);

            if (masterInfo.Sessions[0].Media.Count == 0)
                masterInfo.Sessions[0].Media.Add(new MediaInfo() { Path = @".\" + Path.GetFileName(newFilePath)   });
            else
                masterInfo.Sessions[0].Media[0].Path = @".\" + Path.GetFileName(newFilePath);

            JVLWriter.WriteFile(masterInfo, newFilePath + ".jvl");
        }

        public void CutJVL(string oldFilePath, string newFilePath, DateTime? startTime, DateTime? endTime)
        {
            JvlPublishSession jvl = null;
            // The extension comparison is case-sensitive, so ".JVL" files are skipped silently.
            if (Path.GetExtension(oldFilePath) == ".jvl")
            {
                jvl = _jvlReader.ReadFile(oldFilePath);
            }

            if (jvl != null)
            {
                CutJVL(jvl, newFilePath, startTime, endTime);
            }
        }

        /// <summary>
        /// Keeps sessions that overlap the padded window, clamps their start and end dates to it
        /// and drops events outside it. Media segments and exhibits are not trimmed.
        /// </summary>
        public void AdjustSegmentedTimestamps(ref JvlPublishSession masterInfo, DateTime? startTime, DateTime? endTime)
        {

            // A null or very early start means no lower bound.
            var backDateStart = DateTime.MinValue;
            var backDateEnd = endTime;
            var sessions = new List<SessionInfo>();

            //Pad the selection by one second on each side
            if (startTime > DateTime.MinValue.AddMilliseconds(1000))
            {
                backDateStart = startTime.Value.AddMilliseconds(-1000);
            }

            // A null endTime skips the padding, and backDateEnd then stays null, so the window
            // has no upper bound below.
            if (endTime < DateTime.MaxValue.AddMilliseconds(-1000))
            {
                backDateEnd = endTime.Value.AddMilliseconds(1000);
            }

            foreach (var session in masterInfo.Sessions)
            {
                //Determine if the session is completely outside of the selection, skip if it is
                if (session.EndDate < backDateStart) continue;
                // A null end bound leaves the session open-ended rather than excluding it.
                if (backDateEnd != null && session.StartDate > backDateEnd) continue;

                //Adjust session start and end time
                if (backDateStart > session.StartDate)
                {
                    session.StartDate = backDateStart;
                }
                if (backDateEnd != null && backDateEnd < session.EndDate)
                {
                    session.EndDate = backDateEnd.Value;
                }

                //Remove events outside selection
                var events = new List<EventInfo>();
                foreach (var evnt in session.Events)
                {
                    // Both bounds are inclusive: an event stamped exactly at the padded start or
                    // end is kept.
                    if (backDateStart > evnt.TimeStamp) continue;
                    if (backDateEnd != null && backDateEnd < evnt.TimeStamp) continue;
                    events.Add(evnt);
                }
                session.Events = events;

                //Add updated session
                sessions.Add(session);
            }

            // Clear empties the caller's original list object before the reference is replaced, so
            // anyone else holding that list sees it empty.
            masterInfo.Sessions.Clear();
            masterInfo.Sessions = sessions;
        }
    }
}
