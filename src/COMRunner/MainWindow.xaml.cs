/*
 * Hosts the control panel's main window: the constructor subscribes the window to the shared close
 * event, loads its XAML, then builds the toolkit home menu from commands on the window's view
 * model. Menu building depends on InitializeComponent having run, because it reads DataContext as
 * a MainWindowViewModel. Closing runs the base close with the application's main window cleared
 * and then sets this window back as the main window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Pelrenor.UX.WPF.Toolkit;
using System.ComponentModel.Composition;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner
{
    // Should not be unit tested since it dictates UI layout
    [ExcludeFromCodeCoverage]
    [Export]
    public partial class MainWindow
    {
        public MainWindow()
        {
            // Any publish of CloseEvent through the aggregator closes this window, whatever the
            // event payload.
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<CloseEvent>()
                .Subscribe(x => Close());
            CanMinimize = false;
#pragma warning disable 612,618
            InitializeComponent();
#pragma warning restore 612,618
            // By this point DataContext must be a MainWindowViewModel: any other type makes the
            // cast throw, and null fails at the first command read in BuildHomeMenu.
            BuildHomeMenu((MainWindowViewModel)DataContext);
        }

        private void BuildHomeMenu(MainWindowViewModel vm)
        {
            //Added Icons.xaml to make sure menu open properly since its dependent on Icons.xaml
            ResourceDictionary resDictionary = new ResourceDictionary();
            // Each constructed window merges another copy of this dictionary into the application
            // resources.
            resDictionary.Source = new System.Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Icons.xaml", System.UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(resDictionary);

            var items = new UxtHomeMenuItems();

            AddSeparator(items);
            AddHomeMenuItem(items, Properties.Resources.HomeMenuOptions, vm.OptionsCommand);
            AddSeparator(items);
            AddHomeMenuItem(items, Properties.Resources.HomeMenuSave, vm.GlobalCommands.SaveCommand);
            AddSeparator(items);
            // The flag is read once at construction, so changing it later does not add or remove
            // Save As.
            if (vm.GlobalCommands.ShowSaveAsMenuItem)
                AddHomeMenuItem(items, Properties.Resources.HomeMenuSaveAs, vm.GlobalCommands.SaveAsCommand);
            AddHomeMenuItem(items, Properties.Resources.HomeMenuExportStyleFragment, vm.GlobalCommands.ExportStyleFragmentCommand);
            AddHomeMenuItem(items, Properties.Resources.HomeMenuImport, vm.GlobalCommands.ImportCommand);
            AddSeparator(items);
            // Help gets no command; it serves as a parent whose Items collection receives the four
            // help entries below.
            var miHelp = AddHomeMenuItem(items, Properties.Resources.HomeMenuHelp);
            AddHomeMenuItem(miHelp.Items, Properties.Resources.HomeMenuHelpContents, vm.GlobalCommands.HelpViewCommand);
            AddHomeMenuItem(miHelp.Items, Properties.Resources.HomeMenuHelpPrintableGuides, vm.GlobalCommands.HelpGuidesCommand);
            AddHomeMenuItem(miHelp.Items, Properties.Resources.HomeMenuHelpForum, vm.GlobalCommands.HelpForumCommand);
            // About is the only entry given a command parameter, passing this window to the
            // command.
            AddHomeMenuItem(miHelp.Items, Properties.Resources.HomeMenuHelpAbout, vm.GlobalCommands.HelpAboutCommand, this);
            AddSeparator(items);
            AddHomeMenuItem(items, Properties.Resources.HomeMenuExit, vm.GlobalCommands.ExitCommand);

            // The menu takes effect only once the finished collection is assigned here.
            UxtWindowContent.HomeMenuItems = items;
        }

        /// <summary>
        /// Creates a menu entry, appends it to the given collection and returns it so callers can
        /// hang child entries off it; a parameter supplied without a command is dropped.
        /// </summary>
        private static UxtHomeMenuItem AddHomeMenuItem(UxtHomeMenuItems items, string text, ICommand command = null, object commandParameter = null)
        {
            var newItem = new UxtHomeMenuItem();
            newItem.Text = text;
            if (null != command)
            {
                newItem.Command = command;
                newItem.CommandParameter = commandParameter;
            }
            items.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Separators carry no text or command, only the separator flag.
        /// </summary>
        private static void AddSeparator(UxtHomeMenuItems items)
        {
            var newItem = new UxtHomeMenuItem();
            newItem.IsSeparator = true;
            items.Add(newItem);
        }

        protected override void OnClose(object sender, RoutedEventArgs e)
        {
            // The base close runs while the application has no main window, and afterwards this
            // window is set as main window again, even if it was not before.
            Application.Current.MainWindow = null;
            base.OnClose(sender, e);
            Application.Current.MainWindow = this;
        }
    }
}
