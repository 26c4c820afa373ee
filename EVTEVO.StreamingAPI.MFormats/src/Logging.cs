namespace EVTEVO.StreamingAPI.Logging
{
    // Named by the usings of the input and wrapper classes; their loggers come from LogManager.
}
