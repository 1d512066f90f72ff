/*
 * Resolves the file paths the control panel reads. These are the base navigation hierarchy XML
 * beside the running assembly, an optional customization file, and help files, the last two taken
 * from a Configuration object supplied through a MEF import. GetLocalisedPath turns any of these
 * paths into a culture-specific sibling file: it tries the full culture name, then the language
 * part, then English, and returns null when none exists. Configuration defaults place help files
 * under a resdlls folder beside the assembly. The constructor copies the values once, and only the
 * customization file can be changed afterwards through its public setter.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    [Export]
    class FileLocatorService
    {

        private string _navigationHierarchyCustomizationFile;
        public string NavigationHierarchyPath
        {
            get
            {
                // Resolved on every read from the executing assembly's location, so the base
                // hierarchy file must sit in the same folder as this assembly.
                var currentAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return Path.Combine(currentAssemblyPath, "NavigationHierarchy.xml");
            }
        }

        public string NavigationHierarchyLocalisedPath
        {
            // May be null when no localized copy exists on disk; ApplyLocalization treats null as
            // nothing to apply.
            get { return GetLocalisedPath(NavigationHierarchyPath); }
        }

        public String NavigationHierarchyCustomizationFile
        {
            get
            {
                return _navigationHierarchyCustomizationFile;
            }
            set
            {
                _navigationHierarchyCustomizationFile = value;
            }
        }

        public String NavigationHierarchyCustomizationLocalizationFile
        {
            // The customization's localized strings are looked up beside it under the same name
            // with an .xml extension. For example, custom.xsl under culture de-DE is tried as
            // custom.de-DE.xml, then custom.de.xml, then custom.en.xml. A null customization file
            // gives null.
            get { return GetLocalisedPath(Path.ChangeExtension(_navigationHierarchyCustomizationFile, ".xml")); }
        }

        public String HelpFileBasePath { get; private set; }

        public String HelpFile { get; private set; }

        public String PrintGuidesFile { get; private set; }

        /// <summary>
        /// MEF calls this constructor and must find a Configuration exported under the contract
        /// name FileLocatorService.Configuration.
        /// </summary>
        [ImportingConstructor]
        public FileLocatorService([Import("FileLocatorService.Configuration")] Configuration configuration)
        {
            NavigationHierarchyCustomizationFile = configuration.NavigationHierarchyCustomizationFile;
            HelpFileBasePath = configuration.HelpFileBasePath;
            HelpFile = configuration.HelpFile;
            PrintGuidesFile = configuration.PrintGuidesFile;
        }

        private static string GetLocalisedPath(string unlocalisedPath)
        {
            // Null or empty input returns null, so callers can pass an unset customization path
            // without checking first.
            if (string.IsNullOrEmpty(unlocalisedPath))
            {
                return null;
            }
            var CurrentLanguageLocalisedPath = Path.Combine(Path.GetDirectoryName(unlocalisedPath), 
                Path.GetFileNameWithoutExtension(unlocalisedPath) + "." + System.Globalization.CultureInfo.CurrentCulture.Name + Path.GetExtension(unlocalisedPath));
            // Split('-')[0] keeps only the language part, so en-GB becomes en; for a culture name
            // without a hyphen this equals the full-name candidate.
            var NeutralLanguageLocalisedPath = Path.Combine(Path.GetDirectoryName(unlocalisedPath), 
                Path.GetFileNameWithoutExtension(unlocalisedPath) + "." + System.Globalization.CultureInfo.CurrentCulture.Name.Split('-')[0] + Path.GetExtension(unlocalisedPath));
            var DefaultLanguageLocalisedPath = Path.Combine(Path.GetDirectoryName(unlocalisedPath), 
                Path.GetFileNameWithoutExtension(unlocalisedPath) + ".en" + Path.GetExtension(unlocalisedPath));
            // The checks run from most to least specific, which is what gives the full culture
            // precedence over the language and over English.
            if (File.Exists(CurrentLanguageLocalisedPath))
            {
                return CurrentLanguageLocalisedPath;
            }
            if (File.Exists(NeutralLanguageLocalisedPath))
            {
                return NeutralLanguageLocalisedPath;
            }
            if (File.Exists(DefaultLanguageLocalisedPath))
            {
                return DefaultLanguageLocalisedPath;
            }
            // None of the three candidates exists.
            return null;
        }

        /// <summary>
        /// Service configuration
        /// </summary>
        public class Configuration
        {
            /// <summary>
            /// Gets or sets the navigation hierarchy file
            /// </summary>
            public String NavigationHierarchyCustomizationFile { get; set; }

            /// <summary>
            /// Gets or sets the help file base path.
            /// </summary>
            public String HelpFileBasePath { get; set; }

            /// <summary>
            /// Gets or sets the help file.
            /// </summary>
            public String HelpFile { get; set; }

            /// <summary>
            /// Gets or sets the print guides file.
            /// </summary>
            public String PrintGuidesFile { get; set; }

            /// <summary>
            /// Initializes a new instance of <see cref="T:Configuration"/> object.
            /// </summary>
            public Configuration()
            {
                String executingDirectoryName = GetExecutingDirectoryName();

                // Only the base folder is built from the assembly location; HelpFile and
                // PrintGuidesFile stay bare file names, presumably combined with this folder by
                // their users.
                HelpFileBasePath = Path.Combine(executingDirectoryName, "resdlls");

                HelpFile = @"ISOGENConfiguration.chm";
                PrintGuidesFile = @"ISOGENConfigurationPrintableGuides.htm";
            }

            /// <summary>
            /// Gets the executing assembly directory
            /// </summary>
            /// <returns>Executing assembly directory name</returns>
            private static String GetExecutingDirectoryName()
            {
                // return installed project directory
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
    }
}
