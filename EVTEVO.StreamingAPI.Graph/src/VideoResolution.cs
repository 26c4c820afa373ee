/*
 * Undefined is 0, the default value. HD2160 is 1 and each later name counts up by one, so HD1080
 * is 3.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public enum VideoResolution
    {
        Undefined = 0,
        HD2160 = 1,
        HD1440,
        HD1080,
        HD720,
        HD540,
        HD360,
        SD480,
        SD360,
        SD240
    }
}
