using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.XamlUtilities;
using Pelrenor.UX.WPF.Toolkit;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner
{
    /// <summary>
    /// The WPF side of <see cref="COMRunner.ShowModal"/>: the application, the main window, the
    /// modules and the modal loop.
    /// </summary>
    internal static class Shell
    {
        public static void ShowModal(COMRunner runner)
        {
            // A native host has no WPF application. It is made once per process and outlives the
            // window, so ShowModal can run again.
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }

            using (var bootstrapper = new Bootstrapper(runner))
            {
                bootstrapper.Run(RegionManager.Default);
                var container = bootstrapper.Container;
                // Looked up on each call: the GalleryImages catalog joins when the module is built.
                Models.StyleImages.Resolver = key => Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                    .GetInstance<GalleryImages.IGalleryImageService>().GetImage(key);
                // The saved drawing units apply from the start, not only after the options dialog.
                container.GetExportedValue<SharedComponents.IUnitsService>().DisplayUnits = Properties.Settings.Default.DrawingUnits;

                // The menu of the window reads ShowSaveAsMenuItem when the window is built.
                var globalCommands = container.GetExportedValue<GlobalCommands>();
                globalCommands.ShowSaveAsMenuItem = runner.ShowSaveAsMenuItem;
                globalCommands.SaveAs += (sender, e) => runner.RaiseSaveAs(e.Filename, e.Style);

                // Made before the window, so it hears CloseEvent before the window closes.
                var interactions = new ShellInteractions(container.GetExportedValue<IEventAggregator>());
                var window = container.GetExportedValue<MainWindow>();
                interactions.Attach(window);
                var viewModel = (MainWindowViewModel)window.DataContext;
                HelpProvider.HelpFileBasePath = viewModel.HelpFileBasePath;
                HelpProvider.HelpFile = viewModel.HelpFileName;

                foreach (IModule module in container.GetExportedValues<IModule>())
                {
                    module.Initialize();
                }

                AddThemeMenu(window, container.GetExportedValue<IThemeService>(), container.GetExportedValue<IEventAggregator>());

                if (runner.OwnerWindow != 0)
                {
                    new WindowInteropHelper(window).Owner = new IntPtr(runner.OwnerWindow);
                }

                Application.Current.MainWindow = window;
                try
                {
                    window.ShowDialog();
                }
                finally
                {
                    Application.Current.MainWindow = null;
                    ReleaseRegions(window);
                }
            }
        }

        /// <summary>
        /// Adds a Theme submenu after Options, one entry per theme the module registered; an entry
        /// publishes ChangeThemeEvent with the theme's name, which the resource manager applies.
        /// </summary>
        private static void AddThemeMenu(MainWindow window, IThemeService themes, IEventAggregator eventAggregator)
        {
            var changeTheme = new DelegateCommand<string>(name => eventAggregator.GetEvent<ChangeThemeEvent>().Publish(name));
            var themeMenu = new UxtHomeMenuItem { Text = Properties.Resources.HomeMenuTheme };
            foreach (var theme in themes.Themes)
            {
                themeMenu.Items.Add(new UxtHomeMenuItem { Text = theme.Name, Command = changeTheme, CommandParameter = theme.Name });
            }

            window.UxtWindowContent.HomeMenuItems.Insert(2, themeMenu);
        }

        /// <summary>
        /// Unmarks the region hosts of the window and of every view in a region (shown or not), so
        /// that the regions and their views go with this run and the next window starts empty.
        /// </summary>
        private static void ReleaseRegions(Window window)
        {
            var roots = new List<object> { window };
            roots.AddRange(RegionManager.Default.Regions.SelectMany(region => region.Views));
            foreach (DependencyObject root in roots.OfType<DependencyObject>())
            {
                UnmarkRegionHosts(root);
            }
        }

        private static void UnmarkRegionHosts(DependencyObject element)
        {
            // Children first: unmarking a host takes its view, and the hosts in it, off the tree.
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().ToList())
            {
                UnmarkRegionHosts(child);
            }

            if (element is ContentControl && RegionManager.GetRegionName(element) != null)
            {
                RegionManager.SetRegionName(element, null);
            }
        }
    }
}
