/*
 * Splits a point in time into separate text pieces for a time display control, plus screen-reader
 * labels for the hour, minute and second. Each constructor sets only one source: a DateTime or a
 * TimeSpan. The date parts and the AM/PM label exist only for a DateTime. Hour, Minute and Second
 * fall back to the TimeSpan and then to "00". When CurrentDateTime is set it wins, even if a
 * TimeSpan is also set.
 */
using EVTEVO.UniViewer.Core.Utilities;
using System;

namespace EVTEVO.UniViewer.UI.Models
{
    public class TimeControlModel : Caliburn.Micro.PropertyChangedBase
    {
        private DateTime? _currentDateTime;
        private TimeSpan? _currentTimeSpan;

        public TimeControlModel(TimeSpan timeSpan)
        {
            this._currentTimeSpan = timeSpan;
        }

        public TimeControlModel(DateTime dateTime)
        {
            this._currentDateTime = dateTime;
        }

        public DateTime? CurrentDateTime
        {
            get { return _currentDateTime; }
            set
            {
                _currentDateTime = value;
                // Refresh raises change notification for every property, which the derived text
                // properties below need because they have no setters.
                this.Refresh();
            }
        }

        public TimeSpan? CurrentTimeSpan
        {
            get { return _currentTimeSpan; }
            set
            {
                _currentTimeSpan = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// The slashes are built into Month and Year, so Month + Day + Year shows the full date,
        /// and each part is null when there is no DateTime.
        /// </summary>
        public string Month
        {
            get
            {
                if (CurrentDateTime.HasValue)
                    return CurrentDateTime.Value.Month.AddZero() + "/";
                else
                    return null;
            }
        }

        public string Day
        {
            get
            {
                if (CurrentDateTime.HasValue)
                    return CurrentDateTime.Value.Day.AddZero();
                else
                    return null;
            }
        }

        public string Year
        {
            get
            {
                if (CurrentDateTime.HasValue)
                    return "/" + CurrentDateTime.Value.Year;
                else
                    return null;
            }
        }

        /// <summary>
        /// For a DateTime, "hh" is the 12-hour clock, so 1:05:09 PM gives "01". For a TimeSpan,
        /// "hh" is the hours part without days, so 1 day 2 hours gives "02".
        /// </summary>
        public string Hour
        {
            get
            {
                if (CurrentDateTime.HasValue)
                    return this.CurrentDateTime.Value.ToString(@"hh\:mm\:ss tt").Substring(0, 2);
                else if (CurrentTimeSpan.HasValue)
                    return this.CurrentTimeSpan.Value.ToString(@"hh\:mm\:ss").Substring(0, 2);
                else
                    return "00";
            }
        }

        public string HourScreenReader
        {
            get
            {
                return "Hour " + Hour;
            }
        }

        public string MinuteScreenReader
        {
            get
            {
                return "Minute " + Minute;
            }
        }

        public string SecondScreenReader
        {
            get
            {
                return "Second " + Second;
            }
        }

        public string TimeLabel
        {
            get
            {
                // Invariant culture makes this always "AM" or "PM", whatever the user's locale.
                if (CurrentDateTime.HasValue)
                    return CurrentDateTime.Value.ToString("tt", System.Globalization.CultureInfo.InvariantCulture);
                else
                    return null;
            }
        }

        public string Minute
        {
            get
            {
                if (CurrentDateTime.HasValue)
                    return CurrentDateTime.Value.Minute.AddZero();
                else if (CurrentTimeSpan.HasValue)
                    return CurrentTimeSpan.Value.Minutes.AddZero();
                else
                    return "00";
            }
        }

        public string Second
        {
            get
            {
                if (CurrentDateTime.HasValue)
                    return CurrentDateTime.Value.Second.AddZero();
                else if (CurrentTimeSpan.HasValue)
                    return CurrentTimeSpan.Value.Seconds.AddZero();
                else
                    return "00";
            }
        }
    }
}
