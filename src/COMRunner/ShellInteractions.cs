using System.ComponentModel;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views.Dialogs;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner
{
    /// <summary>
    /// Ties the main window to its view model: closing runs Exit (with true: the window is closing
    /// already), showing runs the style migration check, and each interaction request is answered
    /// with a modal dialog over the window.
    /// </summary>
    internal sealed class ShellInteractions
    {
        private Window _window;
        private MainWindowViewModel _viewModel;
        private bool _exitDone;

        /// <summary>
        /// Must be made before the main window subscribes to CloseEvent: a close that Exit asked for
        /// has had its save prompt, and closing must not prompt again.
        /// </summary>
        public ShellInteractions(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<CloseEvent>().Subscribe(OnCloseRequested);
        }

        public void Attach(MainWindow window)
        {
            _window = window;
            _viewModel = (MainWindowViewModel)window.DataContext;

            window.Closing += OnClosing;
            window.IsVisibleChanged += OnIsVisibleChanged;
            _viewModel.GlobalCommands.SaveOnCloseInteractionRequest.Raised += OnSaveOnClose;
            _viewModel.GlobalCommands.ExportStyleFragmentInteractionRequest.Raised += OnExportStyleFragment;
            _viewModel.EditOptionsInteractionRequest.Raised += OnEditOptions;
            _viewModel.StyleMigratedInteractionRequest.Raised += OnStyleMigrated;
        }

        private void OnCloseRequested(object payload)
        {
            _exitDone = true;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!_exitDone)
            {
                _exitDone = true;
                _viewModel.GlobalCommands.ExitCommand.Execute(true);
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel.CheckStyleMigrationCommand.Execute((bool)e.NewValue);
        }

        private void OnSaveOnClose(object sender, InteractionRequestedEventArgs e)
        {
            var confirmation = (IConfirmation)e.Context;
            confirmation.Confirmed = MessageBox.Show(_window, (string)confirmation.Content, confirmation.Title,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            e.Callback();
        }

        private void OnStyleMigrated(object sender, InteractionRequestedEventArgs e)
        {
            MessageBox.Show(_window, (string)e.Context.Content, e.Context.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            e.Callback();
        }

        private void OnExportStyleFragment(object sender, InteractionRequestedEventArgs e)
        {
            ShowDialog(new ExportFragmentDialog(), e);
        }

        private void OnEditOptions(object sender, InteractionRequestedEventArgs e)
        {
            ShowDialog(new SettingsDialog(), e);
        }

        /// <summary>
        /// Shows the dialog over the main window, bound to the request's view model.
        /// </summary>
        private void ShowDialog(Window dialog, InteractionRequestedEventArgs e)
        {
            dialog.Owner = _window;
            dialog.DataContext = e.Context.Content;
            dialog.ShowDialog();
            e.Callback();
        }
    }
}
