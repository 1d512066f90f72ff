using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner
{
    /// <summary>
    /// Composes the MEF container of one <see cref="IRunner.ShowModal"/> from the runner's
    /// settings. Nothing here touches WPF; the window side is in <see cref="Shell"/>.
    /// </summary>
    internal sealed class Bootstrapper : IDisposable
    {
        /// <summary>The log of the messages reported during a run, in the temp folder.</summary>
        public static readonly string LogPath = Path.Combine(Path.GetTempPath(), "ISOGENControlPanel.log");

        private readonly IRunner _runner;

        /// <summary>
        /// A container over this assembly and SharedComponents (Module adds the others itself).
        /// </summary>
        public Bootstrapper(IRunner runner)
            : this(runner, new AssemblyCatalog(typeof(Bootstrapper).Assembly), new AssemblyCatalog(typeof(ICurrentStyleService).Assembly))
        {
        }

        internal Bootstrapper(IRunner runner, params ComposablePartCatalog[] catalogs)
        {
            _runner = runner;
            Catalog = new AggregateCatalog(catalogs);
            Container = new CompositionContainer(Catalog);
        }

        public AggregateCatalog Catalog { get; private set; }

        public CompositionContainer Container { get; private set; }

        /// <summary>
        /// Exports the services made here, points <see cref="ServiceLocator"/> at the container and
        /// makes the runner's style current. Both must be done before the shell is created.
        /// </summary>
        public void Run(IRegionManager regionManager)
        {
            var messageReporter = new MessageReporterService(LogPath);
            var locator = new MefServiceLocatorAdapter(Container);

            var batch = new CompositionBatch();
            batch.AddExportedValue(Catalog);
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            batch.AddExportedValue(regionManager);
            batch.AddExportedValue("FileLocatorService.Configuration", CreateConfiguration(_runner));
            batch.AddExportedValue<ILoggerFacade>(messageReporter);
            batch.AddExportedValue<IMessageReporterService>(messageReporter);
            batch.AddExportedValue<IServiceLocator>(locator);
            Container.Compose(batch);

            ServiceLocator.SetLocatorProvider(() => locator);

            Container.GetExportedValue<ICurrentStyleService>().Current = LoadStyle(_runner.StyleTemplatePath);
        }

        /// <summary>
        /// The file locations of the runner; those it leaves unset keep their defaults.
        /// </summary>
        internal static FileLocatorService.Configuration CreateConfiguration(IRunner runner)
        {
            var configuration = new FileLocatorService.Configuration();
            configuration.NavigationHierarchyCustomizationFile = runner.NavigationHierarchyCustomizationFile;
            if (!string.IsNullOrEmpty(runner.HelpFileBasePath))
                configuration.HelpFileBasePath = runner.HelpFileBasePath;
            if (!string.IsNullOrEmpty(runner.HelpFile))
                configuration.HelpFile = runner.HelpFile;
            if (!string.IsNullOrEmpty(runner.PrintGuidesFile))
                configuration.PrintGuidesFile = runner.PrintGuidesFile;
            return configuration;
        }

        /// <summary>
        /// Loads the style file as the model the control panel edits; saving writes back to it.
        /// </summary>
        internal static IStyleModel LoadStyle(string path)
        {
            return StyleModelFactory.FromStyle(new ProjectManagerNet.StyleHandling.Style(path), path);
        }

        public void Dispose()
        {
            Container.Dispose();
            Catalog.Dispose();
        }
    }
}
