/*
 * Code-behind of the settings dialog: it fills the title, subtitle, label and buttons from the
 * localized resources, and on OK runs the view model's UpdateSettingsCommand, then closes with a
 * true result.
 */
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views.Dialogs
{
    /// <summary>
    /// The program's options (bound to a <see cref="SettingsViewModel"/>); OK keeps them.
    /// </summary>
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
            Title = Properties.Resources.SettingsDialog_ScreenTitle;
            Subtitle.Text = Properties.Resources.SettingsDialog_ScreenSubtitle;
            DrawingUnitsLabel.Content = Properties.Resources.SettingsDialog_DrawingUnits;
            OkButton.Content = Properties.Resources.SettingsDialog_OK;
            CancelButton.Content = Properties.Resources.SettingsDialog_Cancel;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            ((SettingsViewModel)DataContext).UpdateSettingsCommand.Execute(null);
            // Set after the command, so the settings are already updated when ShowDialog returns
            // to the caller.
            DialogResult = true;
        }
    }
}
