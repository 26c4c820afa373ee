using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// A Notewise 3 session log (*.ntwslog), kept as JSON: the session's fields, its media files,
    /// notes, audio channels with their audio blocks, and custom fields.
    /// </summary>
    public class Notewise3PublishSession
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<SessionMediaItem> Media { get; set; } = new List<SessionMediaItem>();
        public List<SessionEvent> Events { get; set; } = new List<SessionEvent>();
        public List<SessionAudioChannel> AudioChannels { get; set; } = new List<SessionAudioChannel>();
        public List<SessionCustomField> CustomFields { get; set; } = new List<SessionCustomField>();

        public static async Task<Notewise3PublishSession> LoadFromFileAsync(string path)
        {
            using (var reader = new StreamReader(path))
            {
                var json = await reader.ReadToEndAsync();
                return JsonConvert.DeserializeObject<Notewise3PublishSession>(json);
            }
        }

        /// <summary>
        /// The JSON text as it reads in the given encoding; the caller writes it to the file.
        /// </summary>
        public string Serialize(Encoding encoding)
        {
            var json = JsonConvert.SerializeObject(this, Formatting.Indented);
            return encoding.GetString(encoding.GetBytes(json));
        }

        /// <summary>
        /// A deep copy, so a segment can be cut from it without changing the loaded session.
        /// </summary>
        public Notewise3PublishSession Clone()
        {
            return JsonConvert.DeserializeObject<Notewise3PublishSession>(JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// A note taken during the session.
    /// </summary>
    public class SessionEvent
    {
        public DateTime TimeStamp { get; set; }
        public string Speaker { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// SessionChannelIndex is zero based.
    /// </summary>
    public class SessionAudioChannel
    {
        public string Name { get; set; }
        public uint SessionChannelIndex { get; set; }
        public List<SessionAudioChannelAudioBlock> AudioBlocks { get; set; } = new List<SessionAudioChannelAudioBlock>();
    }

    public class SessionCustomField
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
