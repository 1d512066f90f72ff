/*
 * Covers the preview side of reports: the real sample-run service, which exports a copy of the
 * style and runs the engine, and the view models that turn run results into messages and preview
 * text. It also covers the view models that enable reports and edit their columns. Each test gets
 * a current-style service holding the sample model, the shipped report group, and a preview fed by
 * SampleRuns, whose events the tests raise directly. The constructor makes a MEF container,
 * exporting the preview and the navigation state, the global ServiceLocator, and Dispose clears
 * it. The collection keeps other classes that set the locator from running alongside.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>The sample run behind the previews; the reports' options and preview (view models only).</summary>
    [Collection("ServiceLocator")]
    public class PreviewReportsTests : IDisposable
    {
        private readonly CurrentStyleService _styles = new CurrentStyleService();
        private readonly NavigationState _navigation = new NavigationState();
        private readonly SampleRuns _runs = new SampleRuns();
        private readonly Reporter _reporter = new Reporter();
        /// <summary>
        /// Fed by _runs' events and reporting failures to _reporter.
        /// </summary>
        private readonly ReportPreviewViewModel _preview;
        private readonly ReportGroup _reports;

        public PreviewReportsTests()
        {
            _styles.Current = SampleStyleFiles.Model();
            // The shipped hierarchy holds exactly one report group.
            _reports = SampleStyleFiles.Hierarchy(_styles.Current).SelectMany(c => c.Children).OfType<ReportGroup>().Single();
            _preview = new ReportPreviewViewModel(_styles, _runs, null, _navigation, _reporter);

            var container = new CompositionContainer();
            var batch = new CompositionBatch();
            // Exported so view models that find the preview through the locator reach this
            // instance, for example to select a column just added.
            batch.AddExportedValue(_preview);
            batch.AddExportedValue<INavigationStateService>(_navigation);
            container.Compose(batch);
            var locator = new MefServiceLocatorAdapter(container);
            // One adapter, returned on every call.
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose()
        {
            ServiceLocator.SetLocatorProvider(null);
        }

        private Report Report(string name)
        {
            // Finds a report by its Id, which is its name in the hierarchy.
            return _reports.Reports.Single(r => r.Id == name);
        }

        private static string Name(StyleNode column)
        {
            // Names a column by attribute and start position, such as WEIGHT@49, so order and
            // layout are checked together.
            return column["AttributeName"] + "@" + column["Start"];
        }

        [Fact]
        public void PreviewRunExportsACopyOfTheStyleForTheEngineAndEndsInTheFailureBranch()
        {
            var service = new SampleDataService(_styles);
            SampleRunResults results = null;
            // Results come back only through this event.
            service.AsyncSampleRunComplete += (s, e) => results = e.Results;
            SynchronizationContext previous = SynchronizationContext.Current;
            // Completion is posted to the synchronization context current when the run starts.
            // Setting a queue context first lets the test run that work on its own thread; the
            // previous context is restored in finally.
            var ui = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                service.RunSampleFileAsync(service.MetricBoreSampleFiles[0]);
                // Pumps posted work until results arrive, or until nothing arrives for 30 seconds.
                ui.RunUntil(() => results != null);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // No licence here: the run never succeeds, whatever step stops it.
            Assert.False(results.Succeeded);
            // The run folder holds a P folder, with a folder per style containing its exported
            // XML.
            string styleFolder = Path.Combine(results.RunPath, "P", "SampleStyle");
            XDocument exported = XDocument.Load(Path.Combine(styleFolder, "SampleStyle.xml"));
            // The exported copy uses the output format the preview needs and clears the end
            // program.
            Assert.Equal("POD3", exported.XPathSelectElement("Style/Drawing/Controls/OutputFormat").Value);
            Assert.Equal("", exported.XPathSelectElement("Style/Supplementary/AuxiliaryPrograms/EndProgram").Value);
            // The data files keep the user's locations, macros resolved; the reporting config is left out.
            string userFolder = Path.GetDirectoryName(_styles.Current.TemplatePath);
            // Only the symbols file is listed, under the user's template folder.
            Assert.Equal(new[] { userFolder + @"\Data\Symbols.skey" },
                exported.XPathSelectElements("Style/Supplementary/DataFiles/ISOGENFiles/FilePath").Select(e => e.Value));
            // The style being edited is not changed.
            Assert.Equal("AutoCAD DXF (DXF)", _styles.Current.GetStyleProperty("Drawing.Controls.OutputFormat").Value);

            // Disposing the service deletes the run folder.
            service.Dispose();
            Assert.False(Directory.Exists(results.RunPath));
        }

        [Fact]
        public void RunResultsReachThePreviewAsMessagesMessageFileAndReportText()
        {
            string run = Path.Combine(Path.GetTempPath(), "icp-run-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(run);
            string messageFile = Path.Combine(run, "Preview-01_M.mes");
            File.WriteAllText(messageFile, "Handshake refused");
            string reportFile = Path.Combine(run, "SampleStyle.mat");
            File.WriteAllText(reportFile, "ITEM-CODE   DESCRIPTION");
            // The material list is shown; its file type is among the outputs of the successful run
            // below.
            _preview.Report = Report("MaterialList");

            // null raises the run-start event, which marks the preview busy.
            _runs.Raise(null);
            Assert.True(_preview.IsBusy);
            // The engine refused the handshake: its code and text, and its message file.
            _runs.Raise(new SampleRunResults(false, new[] { new IsogenOutputFile(messageFile, "MESSAGE") }, run, 3, "Handshake refused"));
            Assert.False(_preview.IsBusy);
            var failure = Assert.IsType<IsogenFailMessage>(_reporter.Messages.Single());
            Assert.Equal(ErrorLevel.UserError, failure.Level);
            // The text formats the return code into the resource string. Information carries the
            // engine's text and the run folder.
            Assert.Equal(string.Format(Resources.PersonalISOGENError, 3), failure.Text);
            Assert.Contains("Handshake refused", failure.Information);
            Assert.Contains(run, failure.Information);
            // The message file's content is shown and its pane opened.
            Assert.Equal("Handshake refused", _preview.MsgFileText);
            Assert.True(_preview.ShowMsgText);

            // The engine could not be started at all.
            _runs.Raise(new SampleRunResults(false, null, run, new InvalidOperationException("not registered")));
            Assert.Equal(ErrorLevel.ERROR, _reporter.Messages[1].Level);
            Assert.Equal(Resources.Preview_UnableToCreate, _reporter.Messages[1].Text);
            Assert.False(_preview.ShowMsgText);

            // A successful run shows its drawing and the report's file.
            _runs.Raise(new SampleRunResults(true, new[] { new IsogenOutputFile(Path.Combine(run, "a.pod"), "POD"), new IsogenOutputFile(reportFile, "MATERIAL-LIST") }, run, null));
            Assert.Equal(Path.Combine(run, "a.pod"), _preview.PodFile);
            // This run has no MESSAGE file, so the message text is cleared.
            Assert.Null(_preview.MsgFileText);
            Assert.True(_preview.HasReportText);
            // The report text is read from the output whose type matches the shown report,
            // MATERIAL-LIST here.
            Assert.Equal("ITEM-CODE   DESCRIPTION", _preview.ReportText);

            // Another report's tab: the run made no file of its type, and the view is told.
            var changed = new System.Collections.Generic.List<string>();
            _preview.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // The run made no file of this report's type, so HasReportText turns false and raises
            // its change notification.
            _preview.Report = Report("CutPipeReport");
            Assert.Contains("HasReportText", changed);
            Assert.False(_preview.HasReportText);
            Directory.Delete(run, true);
        }

        [Fact]
        public void ReportsAreEnabledAsTabsAndTheirColumnsAddedWidenedAndRemoved()
        {
            Report materials = Report("MaterialList"), cutPipe = Report("CutPipeReport");
            _navigation.SelectedGroup = _reports;
            var tabs = new ReportsPreviewViewModel(_navigation, ServiceLocator.Current);
            // Executing EnableEvents with true makes the tabs list the enabled reports and follow
            // later changes.
            tabs.EnableEvents.Execute(true);
            // Only the sample style's enabled reports become tabs, and the first of them is
            // selected.
            Assert.Equal(new[] { "MaterialList", "NeutralReportFile" }, tabs.EnabledReports.Select(r => r.Id));
            Assert.Same(materials, _navigation.SelectedReport);

            // The report list: ticking a report produces it, opens its tab and selects it.
            IDisplayGroup list = _reports.ToDisplayGroups().First();
            var types = new ReportTypesGepVm(_navigation) { Group = list };
            // Toggling sets the report's Enabled property in the style, adds its tab and selects
            // it.
            types.ToggleReportEnabledCommand.Execute(cutPipe);
            Assert.True((bool)_styles.Current.GetStyleProperty("Reports.CutPipeReport.Enabled").Value);
            Assert.Contains(cutPipe, tabs.EnabledReports);
            Assert.Same(cutPipe, _navigation.SelectedReport);
            // Disabling through the tab removes it from the enabled reports.
            tabs.DisableReportCommand.Execute(cutPipe);
            Assert.DoesNotContain(cutPipe, tabs.EnabledReports);

            // The append option: the style had no report file of this type, one is added for it.
            new ReportFileAppendOepVm { Report = cutPipe }.Append = true;
            // Setting Append on a report with no report-file entry adds one with its file type at
            // the end of the collection.
            StyleNode file = _styles.Current.GetStyleCollection(ReportDefinition.ReportFilesPath).Last();
            Assert.Equal("CUT-PIPE-REPORT", file["FileType"]);
            // A new definition read from the style sees Append, so the value was stored in the
            // style itself.
            Assert.True(new ReportDefinition(_styles.Current, "CutPipeReport").Append);

            // The material list's component columns: a ticked attribute becomes the last column and is selected.
            _navigation.SelectedReport = materials;
            IDisplayGroup component = materials.Attributes.Single(a => a.Context == "Component");
            var columns = new ReportAttributesGepVm(_styles) { Group = component };
            // Ticking WEIGHT reports it as a new column, starting at 49 after the last one, and
            // the preview selects it.
            ReportedAttribute weight = columns.Attributes.Single(a => a.Id == "WEIGHT");
            columns.ToggleAttributeCommand.Execute(weight);
            Assert.True(weight.IsReported);
            Assert.Equal("WEIGHT@49", Name(_preview.SelectedReportItem));

            // Widening a column moves the later ones; removing one closes the gap.
            new ReportAttributeViewModel(materials.ReportDefinition.SortedColumns.First()) { DataWidth = 15 };
            _preview.Report = materials;
            // RemoveColumnCommand takes the attribute name; the later columns close the gap, and
            // the first column is selected. After both steps QUANTITY starts at 16, which is the
            // first column's start of 1 plus its width of 15.
            _preview.RemoveColumnCommand.Execute("DESCRIPTION");
            Assert.Equal(new[] { "ITEM-CODE@1", "QUANTITY@16", "WEIGHT@22" }, materials.ReportDefinition.SortedColumns.Select(Name));
            Assert.Equal("ITEM-CODE@1", Name(_preview.SelectedReportItem));
        }

        [Fact]
        public void NeutralFileAttributesComeFromTheSystemFilesAndEditTheSelectedGroup()
        {
            Report neutral = Report("NeutralReportFile");
            _navigation.SelectedReport = neutral;
            IDisplayGroup component = neutral.Attributes.Single(a => a.Context == "Component");
            // Logger throws on any log call, so a logged problem fails the test instead of passing
            // silently.
            var vm = new NeutralFileReportAttributesGepVm(_styles, new Logger()) { Group = component };

            // Component properties, and the attributes of the reported component types (hidden ones left out), sorted by name.
            Assert.Equal(new[] { "ANGLE", "ITEM-CODE", "PIPE-LENGTH", "RATING", "SKEY", "VALVE-OPERATOR", "WEIGHT" },
                vm.Attributes.Select(a => a.Id));

            // Adding WEIGHT places it at start 1 in the Default group for the Component context
            // and selects it.
            vm.AddAttributeCommand.Execute(vm.Attributes.Single(a => a.Id == "WEIGHT"));
            StyleNode added = _preview.SelectedReportItem;
            Assert.Equal("WEIGHT@1 Default Component", Name(added) + " " + added["Group"] + " " + added["Context"]);

            // Removing a column moves the rest of its group up and selects the one now in its place.
            vm.RemoveAttributeCommand.Execute(vm.Attributes.Single(a => a.Id == "ITEM-CODE"));
            Assert.Equal("SKEY@1", Name(_preview.SelectedReportItem));
            Assert.Equal(new[] { "WEIGHT@1", "PIPELINE-REFERENCE@1", "SKEY@1", "DESCRIPTION@1" },
                neutral.ReportDefinition.SortedColumns.Select(Name));
        }

        /// <summary>The UI thread's part: work posted to it runs on the test's thread, in order.</summary>
        private class QueueContext : SynchronizationContext
        {
            /// <summary>
            /// Queue shared between the thread that posts and the test thread that pumps.
            /// </summary>
            private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

            /// <summary>
            /// Post only queues the work; nothing runs until RunUntil takes it, so posted work runs
            /// on the test's thread in posting order.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));

            public void RunUntil(Func<bool> done)
            {
                Action next;
                // Stops as soon as done is true, or when no work arrives within 30 seconds, so a
                // stuck run ends the loop instead of hanging.
                while (!done() && _work.TryTake(out next, TimeSpan.FromSeconds(30)))
                    next();
            }
        }

        private class SampleRuns : ISampleDataService
        {
            /// <summary>
            /// One sample file name, used for both bore lists.
            /// </summary>
            private readonly ReadOnlyCollection<string> _files = new ReadOnlyCollection<string>(new[] { "Preview-01_M.PCF" });

            public event EventHandler AsyncSampleRunStart;
            public event EventHandler<AsyncSampleRunCompleteEventArgs> AsyncSampleRunComplete;

            public ReadOnlyCollection<string> ImperialBoreSampleFiles => _files;
            public ReadOnlyCollection<string> MetricBoreSampleFiles => _files;
            /// <summary>
            /// Starts nothing; tests drive the preview through Raise.
            /// </summary>
            public void RunSampleFileAsync(string sampleName) { }
            public SampleRunResults RunSampleFile(string sampleName) => throw new NotSupportedException();

            /// <summary>Raises the start of a run (null), or its end with these results.</summary>
            public void Raise(SampleRunResults results)
            {
                // The events are invoked without a null check, so Raise throws unless something
                // has subscribed.
                if (results == null)
                    AsyncSampleRunStart(this, EventArgs.Empty);
                else
                    AsyncSampleRunComplete(this, new AsyncSampleRunCompleteEventArgs(results));
            }
        }

        private class Logger : ILoggerFacade
        {
            /// <summary>
            /// Any log call becomes an exception carrying the message.
            /// </summary>
            public void Log(string message, Microsoft.Practices.Prism.Logging.Category category, Priority priority) => throw new InvalidOperationException(message);
        }
    }
}
