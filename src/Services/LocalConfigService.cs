/*
 * Loads and saves local settings as indented JSON in config.local.json under the user's local
 * application data folder, creating that folder on construction.
 */
using System.IO;
using Newtonsoft.Json;
using PrivaNo.Core.Models;

namespace PrivaNo.Services
{
    public class LocalConfigService
    {
        private readonly string _configPath;

        public LocalConfigService()
        {
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivaNo");
            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }
            _configPath = Path.Combine(appDataPath, "config.local.json");
        }

        public LocalConfig LoadConfig()
        {
            // A missing file is created with default settings, so the first load leaves a file on
            // disk.
            if (!File.Exists(_configPath))
            {
                var defaultConfig = new LocalConfig();
                SaveConfig(defaultConfig);
                return defaultConfig;
            }

            try
            {
                string json = File.ReadAllText(_configPath);
                // Unreadable or invalid JSON, or a literal null, yields defaults without rewriting
                // the file.
                return JsonConvert.DeserializeObject<LocalConfig>(json) ?? new LocalConfig();
            }
            catch
            {
                return new LocalConfig();
            }
        }

        public void SaveConfig(LocalConfig config)
        {
            string json = JsonConvert.SerializeObject(config, Formatting.Indented);
            // Overwrites the whole file each time.
            File.WriteAllText(_configPath, json);
        }
    }
}
