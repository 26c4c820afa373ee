/*
 * Loads and saves a configuration object of type T as JSON at the path in
 * ApplicationSettings.ConfigPath. On read, a missing parent directory is created and a missing
 * file is seeded by copying Config.json from the application base directory, then the file is
 * deserialized. On save, the object is serialized with indentation and written over the file.
 * Directory, copy and write failures are logged rather than thrown, so the following steps still
 * run.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;

namespace EVTEVO.Flex.Core.Config
{
    public class FileConfigProvider<T> : IConfigProvider<T>
    {
        /// <summary>
        /// Seed file that GetConfig copies when ConfigPath does not exist yet; as a static field of
        /// a generic class it is resolved once per type argument.
        /// </summary>
        private static readonly string _localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.json");

        private readonly ILogger _logger;
        private readonly ApplicationSettings _configuration;

        public FileConfigProvider(ILogger<FileConfigProvider<T>> logger, ApplicationSettings configuration)
        {
            _logger = logger;
            _configuration = configuration;
        }

        public T GetConfig()
        {
            var configPath = _configuration.ConfigPath;
            // For a ConfigPath of data/settings.json this gives the full path of data, the folder
            // that must exist before the seed file can be copied in.
            var configDir = Directory.GetParent(configPath).FullName;

            if(!Directory.Exists(configDir))
                CreateDirectory(configDir);

            if(!File.Exists(configPath))
                CopyFile(_localPath, configPath);

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(configPath));
        }

        public void SaveConfig(T config)
        {
            var configPath = _configuration.ConfigPath;
            var json = JsonConvert.SerializeObject(config, Formatting.Indented);
            // Called unconditionally, because Directory.CreateDirectory does nothing when the
            // folder already exists.
            CreateDirectory(Path.GetDirectoryName(configPath));
            WriteFile(configPath, json);
        }

        private void CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, "Error creating config directory");
            }
        }

        private void CopyFile(string source, string dest)
        {
            try
            {
                File.Copy(source, dest);
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, "Error copying default config file");
            }
        }

        private void WriteFile(string path, string contents)
        {
            try
            {
                File.WriteAllText(path, contents);
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, "Error saving config file");
            }
        }
    }
}
