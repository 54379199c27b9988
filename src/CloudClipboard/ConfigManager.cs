/*
 * Reads and writes Config as XML in config.xml under the local app data folder. Nothing is cached:
 * CurrentConfig loads the file on every access, so a change to the returned object persists only
 * once it is passed to SaveConfig. A missing file gives a new Config with default values.
 */
using RenleNo.Library;
using RenleNo.Utils;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CloudClipboard
{
    public class ConfigManager
    {
        public static readonly ConfigManager Instance = new ConfigManager();

        protected string ConfigFilePath
        {
            get
            {
                return AppPathManager.Instance.NavigateAppDataPath("config.xml");
            }
        }
        public Config CurrentConfig
        {
            get
            {
                // Each access returns a new object read from disk.
                return LoadConfig();
            }
        }
        public Config LoadConfig()
        {
            if (!File.Exists(ConfigFilePath))
            {
                return new Config();
            }
            using (var stream = File.OpenRead(ConfigFilePath))
            {
                var serializer = new XmlSerializer(typeof(Config));
                // DTDs are ignored and no resolver is set, so reading the file fetches no external
                // entities.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(stream, settings))
                {
                    return (Config)serializer.Deserialize(reader);
                }
            }
        }
        public void SaveConfig(Config config)
        {
            // File.Create truncates any existing file, so the whole config is rewritten each time.
            using (var stream = File.Create(ConfigFilePath))
            {
                var serializer = new XmlSerializer(typeof(Config));
                serializer.Serialize(stream, config);
            }
        }
    }
}
