using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Path option: the path text and a Browse button that opens the dialog the view model's
    /// BrowseDialogType names ("OpenFile", "SaveFile" or "Folder"). Its view model comes from MEF
    /// and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class PathOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public PathOptionEditProviderView(PathOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            var viewModel = (PathOptionEditProviderViewModel)DataContext;
            if (viewModel.Property == null)
            {
                return;
            }

            // The dialog starts from the expanded current path, so $(NAME) macros are resolved.
            string current = viewModel.Property.ExpandedValue ?? "";
            string chosen = viewModel.BrowseDialogType == "Folder" ? BrowseFolder(current) : BrowseFile(viewModel.BrowseDialogType, current);
            if (!string.IsNullOrEmpty(chosen))
            {
                viewModel.Property.Value = chosen;
            }
        }

        private string BrowseFile(string dialogType, string current)
        {
            FileDialog dialog = dialogType == "OpenFile" ? (FileDialog)new OpenFileDialog() : new SaveFileDialog();
            dialog.Title = ((PathOptionEditProviderViewModel)DataContext).DisplayName;
            dialog.Filter = Properties.Resources.AllFilesBrowseFilter;
            try
            {
                dialog.FileName = Path.GetFileName(current);
                string folder = Path.GetDirectoryName(current);
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    dialog.InitialDirectory = folder;
                }
            }
            catch (System.ArgumentException)
            {
                // Not a usable path: the dialog starts empty.
            }

            return dialog.ShowDialog(Window.GetWindow(this)) == true ? dialog.FileName : null;
        }

        private static string BrowseFolder(string current)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (Directory.Exists(current))
                {
                    dialog.SelectedPath = current;
                }

                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
