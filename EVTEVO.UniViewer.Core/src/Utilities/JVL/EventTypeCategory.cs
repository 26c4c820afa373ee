using System;

namespace EVTEVO.UniViewer.Core.Utilities.JVL
{
    /// <summary>
    /// The categories an event's TypeCategoryId can name; the viewer shows or hides events by them.
    /// The recorder's own category IDs are not in these files: these values stand in until they are
    /// known, so a log that uses other IDs shows its events under none of these categories.
    /// </summary>
    public static class EventTypeCategory
    {
        public static readonly Guid Recording = new Guid("6c1e3f0a-0001-4a5e-9d1e-000000000001");
        public static readonly Guid SystemModes = new Guid("6c1e3f0a-0001-4a5e-9d1e-000000000002");
        public static readonly Guid PrivatePublic = new Guid("6c1e3f0a-0001-4a5e-9d1e-000000000003");
        public static readonly Guid Review = new Guid("6c1e3f0a-0001-4a5e-9d1e-000000000004");
        public static readonly Guid CameraLock = new Guid("6c1e3f0a-0001-4a5e-9d1e-000000000005");
        public static readonly Guid LogEvents = new Guid("6c1e3f0a-0001-4a5e-9d1e-000000000006");
    }
}
