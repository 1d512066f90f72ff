using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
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
            Title = Resources.SettingsDialog_ScreenTitle;
            Subtitle.Text = Resources.SettingsDialog_ScreenSubtitle;
            DrawingUnitsLabel.Content = Resources.SettingsDialog_DrawingUnits;
            OkButton.Content = Resources.SettingsDialog_OK;
            CancelButton.Content = Resources.SettingsDialog_Cancel;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            ((SettingsViewModel)DataContext).UpdateSettingsCommand.Execute(null);
            DialogResult = true;
        }
    }
}
