// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling): written from this project's callers.
using System;
using System.IO;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling
{
    /// <summary>
    /// Where the configuration files are: by default the Config folder beside this library
    /// (its original location, also when the library runs from a shadow copy).
    /// </summary>
    public class ConfigConnection
    {
        private StyleConfiguration _configuration;

        public ConfigConnection()
            : this(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ConfigConnection).Assembly.CodeBase).LocalPath), "Config"))
        {
        }

        public ConfigConnection(string configFolder)
        {
            ConfigFolder = configFolder;
        }

        public string ConfigFolder { get; private set; }

        public string SystemPODPath
        {
            get { return Path.Combine(ConfigFolder, "SystemPOD.xml"); }
        }

        public string SystemMaterialManagerPath
        {
            get { return Path.Combine(ConfigFolder, "MaterialManager.xml"); }
        }

        public string StyleConfigurationPath
        {
            get { return Path.Combine(ConfigFolder, "StyleConfiguration.xml"); }
        }

        /// <summary>The style configuration, read once per connection.</summary>
        public StyleConfiguration Configuration
        {
            get { return _configuration ?? (_configuration = new StyleConfiguration(StyleConfigurationPath)); }
        }
    }
}
