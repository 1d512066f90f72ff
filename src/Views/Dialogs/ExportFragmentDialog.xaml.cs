/*
 * Code-behind of the fragment export dialog: captions come from the localized resources, and the
 * OK, browse and key handlers guard the view model's commands. OK warns and stays open on an empty
 * export set, asks for a file when no path is set, then exports and closes; Delete removes the
 * selected item and F1 shows the help topic.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.XamlUtilities;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views.Dialogs
{
    /// <summary>
    /// Picks the options of a style fragment (bound to an <see cref="ExportFragmentViewModel"/>).
    /// OK exports them to the view model's Path, which sets its ExportSucceeded; Cancel leaves it
    /// null.
    /// </summary>
    public partial class ExportFragmentDialog : Window
    {
        public ExportFragmentDialog()
        {
            InitializeComponent();
            Heading.Text = Properties.Resources.ExportFragmentDialog_ScreenTitle;
            OkButton.Content = Properties.Resources.ExportFragmentDialog_OK;
            CancelButton.Content = Properties.Resources.ExportFragmentDialog_Cancel;
        }

        private ExportFragmentViewModel ViewModel
        {
            // A null DataContext makes every handler throw NullReferenceException, and a
            // DataContext of another type makes this cast throw.
            get { return (ExportFragmentViewModel)DataContext; }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ExportRootItems.Count == 0)
            {
                MessageBox.Show(this, Properties.Resources.ExportFragment_InvalidExportSet, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The save dialog opens only for a blank path; cancelling it returns with nothing
            // exported and the dialog still open.
            if (string.IsNullOrWhiteSpace(ViewModel.Path) && !Browse())
            {
                return;
            }

            ViewModel.ExportCommand.Execute(null);
            // Set whatever the export's outcome, so a true dialog result is no sign that the
            // export worked.
            DialogResult = true;
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            Browse();
        }

        /// <summary>
        /// Asks for the file to export to; false if the user cancels.
        /// </summary>
        private bool Browse()
        {
            // Seeding FileName with the current path opens the dialog at the file already chosen.
            var dialog = new SaveFileDialog { Filter = Properties.Resources.AllFilesBrowseFilter, DefaultExt = ".xml", FileName = ViewModel.Path };
            if (dialog.ShowDialog(this) != true)
            {
                return false;
            }

            ViewModel.Path = dialog.FileName;
            return true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && Items.IsKeyboardFocusWithin && Items.SelectedItem != null)
            {
                ViewModel.DeleteCommand.Execute(new[] { Items.SelectedItem });
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                HelpProvider.ShowHelp(ViewModel.HelpKeyword, this);
                e.Handled = true;
            }
        }
    }
}
