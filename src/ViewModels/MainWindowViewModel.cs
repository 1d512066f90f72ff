/*
 * Supplies the main window's commands and dialog requests. The Options command raises
 * EditOptionsInteractionRequest with a fresh SettingsViewModel. The Home command clears the
 * selected category in the shared navigation state, and the style-migration check raises
 * StyleMigratedInteractionRequest when the current style was migrated. Help file paths are read
 * through from FileLocatorService on each access, and some handlers resolve their services from
 * the ServiceLocator at call time rather than through the constructor.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
    using Pelrenor.UX.WPF.Toolkit;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.ServiceLocation;

    [Export]
    internal class MainWindowViewModel : BindableBase
    {
        private UxtHomeMenuItems _homeMenuItems;
        private readonly FileLocatorService _fileLocator;

        public ICommand OptionsCommand { get; private set; }
        public ICommand HomeCommand { get; private set; }
        public ICommand CheckStyleMigrationCommand { get; private set; }
        public GlobalCommands GlobalCommands { get; private set; }

        public UxtHomeMenuItems UxtHomeMenuItems
        {
            get
            {
                return _homeMenuItems;
            }
            set
            {
                _homeMenuItems = value;
            }
        }

        public InteractionRequest<Notification> EditOptionsInteractionRequest { get; private set; }
        public InteractionRequest<Notification> StyleMigratedInteractionRequest { get; private set; }

        public String HelpFileBasePath
        {
            get { return _fileLocator.HelpFileBasePath; }
        }

        public String HelpFileName
        {
            get { return _fileLocator.HelpFile; }
        }

        /// <summary>
        /// Used by MainWindow.xaml, which creates the view model itself.
        /// </summary>
        public MainWindowViewModel()
            : this(ServiceLocator.Current.GetInstance<GlobalCommands>(), ServiceLocator.Current.GetInstance<FileLocatorService>())
        {
        }

        /// <summary>
        /// Used by MEF and by the parameterless constructor; the interaction requests are created
        /// here so that they exist before any command handler raises them.
        /// </summary>
        [ImportingConstructor]
        public MainWindowViewModel(
            GlobalCommands globalCommands,
            FileLocatorService fileLocator)
        {
            _fileLocator = fileLocator;

            this.GlobalCommands = globalCommands;
            SetupOptionsCommand();
            HomeCommand = new DelegateCommand(DoHome);
            CheckStyleMigrationCommand = new DelegateCommand<bool?>(CheckStyleMigration);
            
            EditOptionsInteractionRequest = new InteractionRequest<Notification>();
            StyleMigratedInteractionRequest = new InteractionRequest<Notification>();
        }

        private void CheckStyleMigration(bool? isVisible)
        {
            // The parameter is a visibility flag from the view; only true triggers the check, and
            // the style is read from ICurrentStyleService at that moment rather than cached.
            if(isVisible.Value)
            {
                IStyleModel currentStyle = ServiceLocator.Current.GetInstance<ICurrentStyleService>().Current;
                if (currentStyle.StyleWasMigrated)
                {
                    // A Confirmation is raised through a request typed for Notification, which
                    // Confirmation derives from; the title and text come from the resource file.
                    Confirmation notify = new Confirmation();
                    notify.Title = Resources.StyleMigration_Title;
                    notify.Content = Resources.StyleMigration_Message;
                    StyleMigratedInteractionRequest.Raise(notify);
                }
            }
        }

        private void SetupOptionsCommand()
        {
            OptionsCommand = new DelegateCommand<object>(OnOptionsClicked);
        }

        private void OnOptionsClicked(object obj)
        {
            // A new SettingsViewModel is created on every click, so each opening of the dialog
            // gets its own settings view model.
            var notify = new Notification();
            notify.Title = "Edit Options";
            notify.Content = new SettingsViewModel();

            EditOptionsInteractionRequest.Raise(notify);
        }

        private void DoHome()
        {
            // Resolved on each call; clearing SelectedCategory is observed by view models that
            // listen to the navigation state, such as HeaderViewModel and NavigationViewModel.
            INavigationStateService navigationStateService = ServiceLocator.Current.GetInstance<INavigationStateService>();
            navigationStateService.SelectedCategory = null;
        }
    }
}
