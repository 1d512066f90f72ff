/*
 * Implements IDialogServices with the Win32 OpenFileDialog, exported as one shared instance per
 * container. FileLoadDialog builds a filter from the extension and returns the chosen path, or an
 * empty string on cancel.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.XamlUtilities
{
    using System.ComponentModel.Composition;
    using Microsoft.Win32;

    /// <summary>
    /// The file dialogs of Windows; each is owned by the active window.
    /// </summary>
    [Export(typeof(IDialogServices))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DialogServices : IDialogServices
    {
        public string FileLoadDialog(string title, string defaultExtension, string filterName, string initialDirectory)
        {
            // Example: defaultExtension ".xml" and filterName "Styles" give the pattern "*.xml"
            // and the filter "Styles (*.xml)|*.xml|All files (*.*)|*.*".
            string pattern = "*" + defaultExtension;
            var dialog = new OpenFileDialog
            {
                Title = title,
                DefaultExt = defaultExtension,
                Filter = string.Format("{0} ({1})|{1}|All files (*.*)|*.*", filterName, pattern),
                InitialDirectory = initialDirectory,
                CheckFileExists = true,
                Multiselect = false,
            };
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }
    }
}
