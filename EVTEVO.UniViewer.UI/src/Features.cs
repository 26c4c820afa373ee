/*
 * Compile-time feature switches; because they are const, callers compile in the values, so
 * changing one needs a rebuild.
 */
namespace EVTEVO.UniViewer.UI
{
    public static class Features
    {
        private const bool IsDebug = false;
        private const bool IsSSA = false;

        public const bool IsBackgroundUpdateEnabled = true;
        public const bool MaximizeByDefault = false;
        public const bool CreateReportEnabled = true;
        public const bool MarkFunctionalityEnabled = true;
    }
}
