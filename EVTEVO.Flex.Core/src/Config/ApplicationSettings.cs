/*
 * Carries settings values; FileConfigProvider reads ConfigPath as its JSON file location.
 */
namespace EVTEVO.Flex.Core.Config
{
    public class ApplicationSettings
    {
        public string ConfigPath { get; set; }

        public string WebServiceUrl { get; set; }
    }
}
