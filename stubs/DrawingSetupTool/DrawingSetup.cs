// Stand-in for the host's Drawing Setup Tool (a COM tool that edits a style's drawing frame): written
// from this project's callers (src/ViewModels/SettingsViewModel.cs). The real tool opens its own modal
// window on the style; this stand-in has no window on these machines, so Execute returns at once,
// leaving the style unchanged.
namespace DrawingSetupTool
{
    public enum DrawingUnits
    {
        Inches,
        Millimeters
    }

    public class DrawingSetup
    {
        public DrawingUnits LengthUnits { get; set; }

        public AliasProjectManager.ProjectManager ProjectManager { get; set; }

        public string Project { get; set; }

        public string HelpFile { get; set; }

        public AliasProjectManager.Style Style { get; set; }

        /// <summary>
        /// Runs the tool modally on Style; returns when the tool is closed (here: at once).
        /// </summary>
        public void Execute()
        {
        }
    }
}
