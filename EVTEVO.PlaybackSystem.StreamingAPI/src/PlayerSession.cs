/*
 * Maps between session markers (seconds after the session start time) and the media items that
 * make up a session whose recordings may have gaps between them. The constructor selects the first
 * media and precomputes cumulative gap totals, which AdjustMarker and AdjustedMarkerToMarker use
 * to convert between session time and gap-free playback time. Marker lookups pick the first media
 * ending after the marker's time, so a marker in a gap resolves to the following media and one
 * past the end resolves to the last. CurrentMedia is mutable state, set by the constructor and the
 * SetCurrentMedia methods and read by the media-seconds conversions.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using EVTEVO.Playback;

using Microsoft.Extensions.Logging;

using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Helper class which adds helper methods for working
    /// with disjoint sessions
    /// </summary>
    class PlayerSession
    {
        IEvtevoSession _session;
        /// <summary>
        /// Per media index, the total seconds of gaps from session start up to that media's start.
        /// </summary>
        Double[] _pauseTime;

        public PlayerSession( IEvtevoSession session )
        {
            _session = session;
            // Indexes element 0 directly, so an empty Media array throws here rather than in the
            // later lookups.
            CurrentMedia = session.Media[0];
            _pauseTime = InitializePauseTime();

            Log.LogInformation( ToString() );
        }

        Double[] InitializePauseTime()
        {
            Double[] result = new Double[_session.Media.Length];

            result[0] = 0;

            // Example: session starts 10:00:00, media0 runs 10:00:05–10:01:00, media1 runs
            // 10:01:30–10:02:00; gaps are 5 s then 30 s, giving totals [5, 35].
            double total = 0;
            var prev = _session.StartTime;
            for( int ii = 0; ii < _session.Media.Length; ii++ )
            {
                var gap = _session.Media[ii].StartTime - prev;
                total += gap.TotalSeconds;
                result[ii] = total;

                // The next gap is measured from the end of this media, not from its start.
                prev = _session.Media[ii].EndTime;
            }

            return result;
        }

        public override String ToString()
        {
            // Only the file name part of each media path is logged, without its directory.
            var sb = $" Has video: {_session.HasVideo}" + Environment.NewLine;
            sb += $"Start time: {_session.StartTime}" + Environment.NewLine;
            sb += $"  End time: {_session.EndTime}" + Environment.NewLine;

            foreach( var media in _session.Media )
            {
                sb += "filename: " + Path.GetFileName( media.Filename ) + Environment.NewLine;
                sb += $"   start: {media.StartTime}" + Environment.NewLine;
                sb += $"     end: {media.EndTime}" + Environment.NewLine;
            }

            return sb;
        }

        public String MarkerLog( Double marker )
        {
            var dt = DateTimeFromMarker( marker );
            return $"  Marker: {marker}\n" +
                    $"DateTime: {dt}";
        }

        /// <summary>
        /// Give access for non-wrapped code
        /// </summary>
        public IEvtevoSession EvtevoSession { get { return _session; } }

        /// <summary>
        /// The media that is currently being played by the graph.
        /// </summary>
        public IEvtevoMedia CurrentMedia { get; private set; }

        /// <summary>
        /// Adjusts the marker based on the pause introduced by any gap in media
        /// </summary>
        public double AdjustMarker( double marker )
        {
            // Negative markers map to 0 before any lookup.
            if( marker < 0 )
                return 0;

            var index = MediaIndexFromMarker( marker );

            var pause = _pauseTime[index];

            // Subtracts all gaps before the marker's media. With the totals above, marker 100
            // (10:01:40) falls in media1 and gives 100 − 35 = 65, which equals 55 s of media0 plus
            // 10 s into media1.
            return marker - pause;
        }

        /// <summary>
        /// Recreate the real media time from an adjusted time.
        /// </summary>
        public double AdjustedMarkerToMarker( double adjustedMarker )
        {
            // Inverse of AdjustMarker. It tries each media in order and returns the first
            // candidate that lies before that media's end, measured from the session start.
            if( adjustedMarker < 0 )
                return 0;

            var media = _session.Media;
            for( int ii = 0; ii < media.Length; ii++ )
            {
                var session_media_end = media[ii].EndTime - _session.StartTime;
                // Tracing 65 through the example: media0 gives 65 + 5 = 70, which is not below 60
                // (10:01:00 − 10:00:00), so the loop moves on; media1 gives 65 + 35 = 100, below
                // 120, so the result is 100.
                var adjusted = adjustedMarker + _pauseTime[ii];
                if( adjusted < session_media_end.TotalSeconds )
                {
                    return adjusted;
                }
            }

            // Adjusted times past every media clamp to the full session length in seconds.
            var result = _session.EndTime - _session.StartTime;
            return result.TotalSeconds;
        }

        /// <summary>
        /// True when marker is within the current media segment, otherwise false.
        /// </summary>
        public bool IsMarkerWithinCurrentMedia( Double marker )
        {
            // Compares with Equals, so it depends on how the media type defines equality.
            return MediaFromMarker( marker ).Equals( CurrentMedia );
        }

        public void SetCurrentMedia( IEvtevoMedia media )
        {
            CurrentMedia = media;
        }

        /// <summary>
        /// Adjust marker so that we end one second from the end of
        /// the current video.
        /// </summary>
        public double EnsureMinimumRemainingTime( Double marker, Double minimum = 1 )
        {
            // Offset into the media found at the marker, while the duration and the conversion
            // back use CurrentMedia.
            var differenceInSec = MediaSecondsFromMarker( marker );

            var previousEndTime = (CurrentMedia.EndTime - CurrentMedia.StartTime).TotalSeconds;

            // Example: CurrentMedia 30 s long, offset 29.5 s leaves 0.5 s, under the default 1 s,
            // so the offset becomes 29 and the returned marker lands 1 s before that media ends.
            if( previousEndTime - differenceInSec < minimum )
                differenceInSec = previousEndTime - minimum;

            return MarkerFromMediaSeconds( differenceInSec );
        }

        /// <summary>
        /// Sets the current media from the marker (seconds relative to the
        /// beginning of the session) and returns it.
        /// </summary>
        public IEvtevoMedia SetCurrentMediaFromMarker( Double marker )
        {
            CurrentMedia = MediaFromMarker( marker );
            return CurrentMedia;
        }

        /// <summary>
        /// MediaIndexFromMedia returns the array length for a media it does not find, so such a
        /// media reports no further media.
        /// </summary>
        public Boolean HasMoreMedia
        { get { return (MediaIndexFromMedia( CurrentMedia ) + 1) < _session.Media.GetLength( 0 ); } }

        public Boolean SetCurrentMediaToNextMedia()
        {
            // For an unknown CurrentMedia this index is past the end, so the method returns false
            // and CurrentMedia is left unchanged.
            Int32 index = MediaIndexFromMedia( CurrentMedia ) + 1;
            if( index < _session.Media.GetLength( 0 ) )
            {
                CurrentMedia = _session.Media[index];
                return true;
            }

            return false;
        }

        public Double MarkerFromMediaSeconds( Double seconds )
        {
            // Converts an offset within CurrentMedia into seconds since the session start.
            var span = TimeSpan.FromSeconds( seconds );

            var dateTime = CurrentMedia.StartTime + span;
            var markerSpan = dateTime - EvtevoSession.StartTime;

            var result = markerSpan.TotalSeconds;

            // Results before the session start clamp to 0.
            return (result < 0) ? 0 : result;
        }

        public Double MediaSecondsFromMarker( Double marker )
        {
            if( marker < 0 )
                marker = 0;

            // A marker in a gap resolves to the following media, so the time difference is
            // negative and the method returns 0.
            var media = MediaFromMarker( marker );
            var dateTime = DateTimeFromMarker( marker );
            var span = dateTime - media.StartTime;

            var result = span.TotalSeconds;

            return (result < 0) ? 0 : result;
        }

        /// <summary>
        /// Returns filenames of every media from the one at markin through the one at markout,
        /// inclusive. It returns an empty array if markin resolves to a later media than markout.
        /// </summary>
        public String[] BuildFileListForSegment( Double markin, Double markout )
        {
            var mediastart = MediaIndexFromMarker( markin );
            var mediaend = MediaIndexFromMarker( markout );

            var rc = new List<String>();
            for( var ii = mediastart; ii <= mediaend; ii++ )
            {
                rc.Add( EvtevoSession.Media[ii].Filename );
            }

            return rc.ToArray();
        }

        public IEvtevoMedia MediaFromIndex( int index )
        {
            return _session.Media[index];
        }

        /// <summary>
        /// Uses string ==, an exact, case-sensitive match on the full stored path; returns null
        /// when nothing matches.
        /// </summary>
        public IEvtevoMedia MediaFromFilename( string filename )
        {
            foreach( var media in _session.Media )
            {
                if( media.Filename == filename )
                {
                    return media;
                }
            }

            return null;
        }


        #region Translation methods

        public IEvtevoMedia MediaFromMarker( Double marker )
        {
            // Guards the loop below, which would otherwise return null for an empty session.
            if( EvtevoSession.Media.GetLength( 0 ) == 0 )
                throw new RankException( "Media array in session is empty" );

            IEvtevoMedia result = null;

            var dateTime = DateTimeFromMarker( marker );

            for( int ii = 0; ii < EvtevoSession.Media.GetLength( 0 ); ii++ )
            {
                result = EvtevoSession.Media[ii];
                // Ends are exclusive: a marker exactly at a media's EndTime moves to the next
                // media.
                if( dateTime < result.EndTime )
                    break;
            }

            // If no media ends after the marker, the loop leaves result on the last media.
            return result;
        }

        /// <param name="marker">
        /// Time within session as measured in seconds.
        /// </param>
        int MediaIndexFromMarker( Double marker )
        {
            if( EvtevoSession.Media.GetLength( 0 ) == 0 )
                throw new RankException( "Media array in session is empty" );

            Int32 index = 0;
            IEvtevoMedia result = null;
            var dateTime = DateTimeFromMarker( marker );

            Int32 length = EvtevoSession.Media.GetLength( 0 );
            for( ; index < length; index++ )
            {
                result = EvtevoSession.Media[index];
                if( dateTime < result.EndTime )
                    break;
            }

            // A full loop without a break leaves index equal to length, which clamps to the last
            // media; index cannot be negative here.
            return (index < 0) ? 0 :
                (index < length) ? index :
                (length - 1);
        }

        DateTime DateTimeFromMarker( Double marker )
        {
            var span = TimeSpan.FromSeconds( marker );
            return EvtevoSession.StartTime + span;
        }

        Int32 MediaIndexFromMedia( IEvtevoMedia media )
        {
            Int32 index = 0;
            for( ; index < EvtevoSession.Media.GetLength( 0 ); index++ )
            {
                // Reference equality, unlike the Equals call in IsMarkerWithinCurrentMedia.
                if( EvtevoSession.Media[index] == media )
                    break;
            }

            return index;
        }
        #endregion

        /// <summary>
        /// Logging
        /// </summary>
        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
