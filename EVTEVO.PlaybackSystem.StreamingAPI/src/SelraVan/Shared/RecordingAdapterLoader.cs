/*
 * Creates a recording engine by reflection. The adapter name selects an assembly and a class name,
 * Activator loads that assembly and instantiates the class, and the unwrapped object is cast to
 * IRecordingEngine. A name other than the two known adapters throws ArgumentException, and a class
 * that does not implement the interface fails at the cast.
 */
namespace SelraVan.Shared
{
    using EVTEVO.StreamingAPI.Graph;

    internal class RecordingAdapterLoader
    {
        public static IRecordingEngine LoadBackendAdapter(BackendAdapterName name)
        {
            string assemblyName = GetAssemblyName(name);
            string adapterClass = GetClassName(name);

            // This overload needs a public parameterless constructor and returns a handle, so
            // Unwrap yields the created object itself.
            object adapter = System.Activator.CreateInstance(assemblyName, adapterClass).Unwrap();

            return (IRecordingEngine)adapter;
        }

        private static string GetAssemblyName(BackendAdapterName name)
        {
            switch (name)
            {
                case BackendAdapterName.DirectShow:
                    return "EVTEVO.Adapter.DirectShow.Recording";
                case BackendAdapterName.MFormats:
                    return "EVTEVO.StreamingAPI.MFormats";
                default:
                    throw new System.ArgumentException($"Invalid backend adapter: {name}");
            }
        }

        private static string GetClassName(BackendAdapterName name)
        {
            switch (name)
            {
                case BackendAdapterName.DirectShow:
                    return "EVTEVO.Adapter.DirectShow.Recording.Configuration";
                case BackendAdapterName.MFormats:
                    return "EVTEVO.StreamingAPI.MFormats.Configuration";
                default:
                    throw new System.ArgumentException($"Invalid backend adapter: {name}");
            }
        }
    }
}
