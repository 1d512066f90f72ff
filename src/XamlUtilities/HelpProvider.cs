namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.XamlUtilities
{
    using System.Diagnostics;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Opens the help file (a .chm) and the documents beside it. The start code sets where they are:
    /// <see cref="HelpFileBasePath"/> (the folder) and <see cref="HelpFile"/> (the .chm's name).
    /// The context of each call is the element asking for help, or null; its window owns the
    /// message shown when a file is missing.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>Folder of the help file and of the documents.</summary>
        public static string HelpFileBasePath { get; set; }

        /// <summary>Name of the help file, relative to <see cref="HelpFileBasePath"/>.</summary>
        public static string HelpFile { get; set; }

        /// <summary>
        /// Full path of the help file: <see cref="HelpFile"/> under <see cref="HelpFileBasePath"/>.
        /// </summary>
        public static string GetHelpFileFullPath(DependencyObject context)
        {
            return Path.Combine(HelpFileBasePath ?? "", HelpFile ?? "");
        }

        /// <summary>
        /// Opens the help file at <paramref name="topic"/>, a page inside it; an empty topic opens
        /// it at its start.
        /// </summary>
        public static void ShowHelp(string topic, DependencyObject context)
        {
            string path = GetHelpFileFullPath(context);
            if (!File.Exists(path))
            {
                ReportMissing(path, context);
                return;
            }
            // hh.exe opens "file.chm::/page.htm" at that page.
            string target = string.IsNullOrEmpty(topic) ? path : path + "::/" + topic;
            Process.Start("hh.exe", "\"" + target + "\"");
        }

        /// <summary>
        /// Opens <paramref name="document"/>, relative to <see cref="HelpFileBasePath"/>, with the
        /// program Windows has for it.
        /// </summary>
        public static void ShowDocument(string document, DependencyObject context)
        {
            string path = Path.Combine(HelpFileBasePath ?? "", document ?? "");
            if (!File.Exists(path))
            {
                ReportMissing(path, context);
                return;
            }
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        private static void ReportMissing(string path, DependencyObject context)
        {
            string text = "The help file \"" + path + "\" was not found.";
            Window owner = context == null ? null : Window.GetWindow(context);
            if (owner != null)
                MessageBox.Show(owner, text, "Help", MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                MessageBox.Show(text, "Help", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
