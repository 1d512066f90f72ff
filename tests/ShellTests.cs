/*
 * Drives the main window's view model and the message ribbon without any WPF window, on the
 * container the Bootstrapper composes from a COMRunner and a small catalog of services. Start
 * builds that container over a fresh style copy and makes it the global service locator. That
 * shared static state is why the class is in the "ServiceLocator" collection, so xUnit does not
 * run it in parallel with other tests that use the locator, and why Dispose clears the provider.
 * RibbonRegion stands in for the region manager and records which view was last navigated to or
 * activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Xunit;
using Runner = Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner.COMRunner;
using Style = Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling.Style;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>
    /// What the main window does without a window, on the container the start composes:
    /// the options dialog, the migrated-style notice, the message ribbon and the about box years.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ShellTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class per test, so each test gets a fresh region,
        /// which Start hands to Run.
        /// </summary>
        private readonly RibbonRegion _regions = new RibbonRegion();
        /// <summary>
        /// Stays null for a test that never calls Start, which is why Dispose checks it.
        /// </summary>
        private Bootstrapper _bootstrapper;

        public void Dispose()
        {
            // Clearing the provider keeps a later test from resolving services out of this test's
            // container.
            ServiceLocator.SetLocatorProvider(null);
            if (_bootstrapper != null)
                _bootstrapper.Dispose();
        }

        private MainWindowViewModel Start(string styleXml = null)
        {
            // A null styleXml means the shipped sample; otherwise the given XML becomes the style
            // file.
            var runner = new Runner { StyleTemplatePath = SampleStyleFiles.Copy(styleXml) };
            _bootstrapper = new Bootstrapper(runner, new TypeCatalog(typeof(FileLocatorService), typeof(CurrentStyleService), typeof(UnitsService)));
            _bootstrapper.Run(_regions);
            // The window's view model, without the window's global commands (they need WPF).
            return new MainWindowViewModel(null, _bootstrapper.Container.GetExportedValue<FileLocatorService>());
        }

        [Fact]
        public void OptionsDialogOkSavesTheDrawingUnitsAndHandsThemToTheUnitsService()
        {
            MainWindowViewModel viewModel = Start();
            var units = ServiceLocator.Current.GetInstance<IUnitsService>();
            // The test changes a persisted user setting, so the old value is put back and saved in
            // the finally block whatever the assertions do.
            string saved = Settings.Default.DrawingUnits;
            SettingsViewModel settings = null;
            // The handler plays the dialog and runs during OptionsCommand.Execute, so settings is
            // already set when the assertions read it.
            viewModel.EditOptionsInteractionRequest.Raised += (sender, e) =>
            {
                // What the dialog does on OK after "in" is picked.
                settings = (SettingsViewModel)e.Context.Content;
                settings.DrawingUnits = "in";
                settings.UpdateSettingsCommand.Execute(null);
                e.Callback();
            };
            try
            {
                viewModel.OptionsCommand.Execute(null);

                // The dialog offers exactly mm and in, in that order.
                Assert.Equal(new[] { "mm", "in" }, settings.DrawingUnitsValues);
                Assert.Equal("in", Settings.Default.DrawingUnits);
                // The units service is expected to return the chosen drawing units under the key
                // "du".
                Assert.Equal("in", units.GetUnits("du"));
            }
            finally
            {
                Settings.Default.DrawingUnits = saved;
                Settings.Default.Save();
            }
        }

        [Fact]
        public void MigratedStyleNoticeIsShownWhenTheWindowBecomesVisibleUntilTheStyleIsSaved()
        {
            // A Version 1 style is expected to load as migrated, which is what makes the notice
            // due.
            MainWindowViewModel viewModel = Start("<Style Version=\"1\"><Drawing /></Style>");
            var notices = new List<INotification>();
            viewModel.StyleMigratedInteractionRequest.Raised += (sender, e) => { notices.Add(e.Context); e.Callback(); };

            // The argument says whether the window is visible; with false no notice is raised,
            // even for a migrated style.
            viewModel.CheckStyleMigrationCommand.Execute(false);
            Assert.Empty(notices);

            viewModel.CheckStyleMigrationCommand.Execute(true);
            Assert.Equal(Resources.StyleMigration_Title, notices.Single().Title);
            Assert.Equal(Resources.StyleMigration_Message, notices.Single().Content);

            // A migrated style is to be written (Save, the exit prompt) until it is saved.
            IStyleModel style = ServiceLocator.Current.GetInstance<ICurrentStyleService>().Current;
            Assert.True(style.ShouldWriteStyle);
            // Export writes the style to its template path; after that the model no longer needs
            // writing, a Style read back from disk is not migrated, and the next visible check
            // raises nothing more.
            Assert.True(style.Export());
            Assert.False(style.ShouldWriteStyle);
            Assert.False(new Style(style.TemplatePath).WasMigrated);
            viewModel.CheckStyleMigrationCommand.Execute(true);
            Assert.Single(notices);
        }

        [Fact]
        public void RibbonShowsTheMostSevereMessageFirstAndIsHiddenWhenTheLastIsRemoved()
        {
            Start();
            // After Start the log file holds exactly one line, and that line begins with a
            // bracket.
            Assert.StartsWith("[", File.ReadAllLines(Bootstrapper.LogPath).Single());
            var reporter = ServiceLocator.Current.GetInstance<IMessageReporterService>();
            var ribbon = new MessageRibbonViewModel(reporter);
            // Navigating first puts "ribbon" in the region, so the later checks can tell whether
            // removing messages hides it.
            _regions.RequestNavigate("MessageReporter", "ribbon");

            // ReportMessage also navigates to the ribbon view, which needs WPF: add to the list it shows.
            reporter.Messages.Add(new SimpleMessage(ErrorLevel.Warning, "warning"));
            reporter.Messages.Add(new SimpleMessage(ErrorLevel.SystemError, "system error", "detail"));
            reporter.Messages.Add(new SimpleMessage(ErrorLevel.UserError, "user error"));

            // The messages arrive in the order warning, system error, user error, yet the system
            // error is shown first, so the current message is chosen by severity rather than by
            // arrival.
            Assert.Equal("system error", ribbon.CurrentMessage.Text);
            Assert.True(ribbon.ToggleMessageInformation.CanExecute(null));
            // Previous is disabled on the first message, and Next moves to the next most severe
            // one.
            Assert.False(ribbon.PreviousMessage.CanExecute(null));
            ribbon.NextMessage.Execute(null);
            Assert.Equal("user error", ribbon.CurrentMessage.Text);
            // The toggle is enabled for the system error, which carries detail, and disabled for
            // the user error, which has none.
            Assert.False(ribbon.ToggleMessageInformation.CanExecute(null));

            ribbon.RemoveMessage.Execute(null);
            // Removing drops the current message, the user error, from the reporter's own list,
            // and the ribbon stays shown while messages remain.
            Assert.Equal(new[] { "system error", "warning" }, reporter.Messages.Select(m => m.Text).OrderBy(t => t));
            Assert.Equal("ribbon", _regions.Shown);
            ribbon.RemoveMessage.Execute(null);
            ribbon.RemoveMessage.Execute(null);
            Assert.False(ribbon.RemoveMessage.CanExecute(null));
            // Removing the last message deactivates the ribbon, leaving the region empty, and
            // RemoveMessage is then disabled.
            Assert.Null(_regions.Shown);
        }

        [Fact]
        public void AboutBoxYearsAreTheRangeInTheAssemblyCopyright()
        {
            Assert.Equal("2012 - 2024", GlobalCommands.CopyrightYears);
        }

        /// <summary>A region manager with the one region the message ribbon is shown in.</summary>
        private class RibbonRegion : IRegionManager, IRegionCollection, IRegion
        {
            /// <summary>
            /// Holds the one view in the region, or null when there is none; Deactivate clears it
            /// only for the view currently shown.
            /// </summary>
            public string Shown { get; private set; }
            public IRegionCollection Regions => this;
            /// <summary>
            /// Only the "MessageReporter" name resolves, and it resolves to this same object; any
            /// other name gives null.
            /// </summary>
            public IRegion this[string regionName] => regionName == Name ? this : null;
            public string Name => "MessageReporter";
            public IEnumerable<object> Views => ActiveViews;
            /// <summary>
            /// Views and ActiveViews are the same: the shown view as the only item, or empty.
            /// </summary>
            public IEnumerable<object> ActiveViews => Shown == null ? new object[0] : new object[] { Shown };
            public bool ContainsRegionWithName(string regionName) => regionName == Name;
            public void RequestNavigate(string regionName, string source) => Shown = source;
            public void Activate(object view) => Shown = (string)view;
            public void Deactivate(object view) => Shown = Equals(view, Shown) ? null : Shown;
            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => throw new NotSupportedException();
            /// <summary>
            /// Enumerating the collection yields this single region.
            /// </summary>
            public IEnumerator<IRegion> GetEnumerator() => new List<IRegion> { this }.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
