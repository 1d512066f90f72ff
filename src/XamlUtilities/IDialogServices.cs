namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.XamlUtilities
{
    /// <summary>
    /// File dialogs shown on behalf of view models.
    /// </summary>
    public interface IDialogServices
    {
        /// <summary>
        /// Asks for one existing file to open. <paramref name="filterName"/> names the files of
        /// <paramref name="defaultExtension"/> (e.g. ".XML") in the type list, which also offers
        /// all files. Returns the chosen path, or an empty string when cancelled.
        /// </summary>
        string FileLoadDialog(string title, string defaultExtension, string filterName, string initialDirectory);
    }
}
