using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Events;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.XamlUtilities;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Pelrenor.UX.WPF.Toolkit;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using Style = Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling.Style;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    /// <summary>
    /// The constructor resolves ICurrentStyleService through ServiceLocator.Current, so the locator
    /// must be set before MEF composes this export.
    /// </summary>
    [Export]
    class GlobalCommands : IDisposable
    {
        public ICommand SaveCommand { get; private set; }
        public ICommand SaveAsCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }

        public ICommand HelpAboutCommand { get; private set; }
        public ICommand HelpViewCommand { get; private set; }
        public ICommand HelpGuidesCommand { get; private set; }
        public ICommand HelpForumCommand { get; private set; }


        public InteractionRequest<Confirmation> SaveOnCloseInteractionRequest { get; private set; }

        public ICommand ExportStyleFragmentCommand { get; private set; }
        public InteractionRequest<Notification> ExportStyleFragmentInteractionRequest { get; private set; }

        public ICommand ImportCommand { get; private set; }

        /// <summary>
        /// Returns a string with the main copyright years for our main executables,
        /// parsed from our own assembly.
        /// </summary>
        public static string CopyrightYears
        {
            get
            {
                // Locally defined copyright notices don't allow spaces in the years,
                // but the AssemblyInfoGenerator will add spaces around a hyphen.
                // So, we figure out the YYYY - YYYY substring if it exists,
                // otherwise return the YYYY range.

                string years = "";
                // Index 0 throws if the assembly carries no AssemblyCopyrightAttribute.
                string copyright =
                    (Assembly.GetExecutingAssembly().GetCustomAttributes(
                        typeof(AssemblyCopyrightAttribute), false)[0] as AssemblyCopyrightAttribute).Copyright;

                Match match = new Regex(@"\d{4}\s*-\s*\d{4}").Match(copyright);
                if (match.Success)
                {
                    years = match.Value;
                }
                else
                {
                    match = new Regex(@"\d{4}").Match(copyright);
                    if (match.Success)
                        years = match.Value;
                }

                return years;
            }
        }

        public bool ShowSaveAsMenuItem { get; set; }

        public event EventHandler<SaveAsEventArgs> SaveAs;

        /// <summary>
        /// Creates the commands and starts tracking style changes.
        /// </summary>
        public GlobalCommands()
        {
            HelpAboutCommand = new DelegateCommand<Window>(DoHelpAbout);
            HelpViewCommand = new DelegateCommand(DoHelpView);
            HelpGuidesCommand = new DelegateCommand(DoHelpGuides);
            HelpForumCommand = new DelegateCommand(DoHelpForum);

            SaveCommand = new DelegateCommand(DoSave, CanSave);
            SaveAsCommand = new DelegateCommand(DoSaveAs, CanSaveAs);
            ExitCommand = new DelegateCommand<bool?>(DoExit);
             
            SaveOnCloseInteractionRequest = new InteractionRequest<Confirmation>();

            ExportStyleFragmentCommand = new DelegateCommand(DoExportStyleFragment);
            ExportStyleFragmentInteractionRequest = new InteractionRequest<Notification>();

            ImportCommand = new DelegateCommand(DoImport);

            // For tracking style/style state changes
            ICurrentStyleService styleService = ServiceLocator.Current.GetInstance<ICurrentStyleService>();
            // Called once before hooking PropertyChanged so that the style already current at
            // construction is monitored. Later swaps of Current go through
            // OnStyleServicePropertyChanged.
            HandleStyleChangeEvent(styleService);
            styleService.PropertyChanged += OnStyleServicePropertyChanged;
        }

        private void OnStyleServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ICurrentStyleService styleService = sender as ICurrentStyleService;
            // Only a change of Current matters here. The subscription moves to the new model, and
            // Save is re-queried because CanSave reads that model.
            if (e.PropertyName == PropertySupport.ExtractPropertyName<IStyleModel>(() => styleService.Current))
            {
                HandleStyleChangeEvent(styleService);
                ((DelegateCommandBase)SaveCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Manages subscriptions to StyleStateChanged events
        /// </summary>
        private void HandleStyleChangeEvent(ICurrentStyleService styleService)
        {
            // At most one model stays subscribed. The old model is released before the new one is
            // hooked; otherwise a replaced style would keep refreshing Save, and repeated calls
            // would stack handlers.
            if (_monitoredStyleModel != null)
            {
                _monitoredStyleModel.StyleStateChanged -= OnStyleStateChanged;
                _monitoredStyleModel = null;
            }

            if (styleService.Current != null)
            {
                _monitoredStyleModel = styleService.Current;
                _monitoredStyleModel.StyleStateChanged += OnStyleStateChanged;
            }
        }

        private void OnStyleStateChanged(object sender, EventArgs e)
        {
            ((DelegateCommandBase)SaveCommand).RaiseCanExecuteChanged();
        }

        #region Save

        /// <summary>
        /// Return true if the style can be validated and if the style can be written out.
        /// </summary>
        private bool CanSave()
        {
            var styleService = ServiceLocator.Current.GetInstance<ICurrentStyleService>();
            var styleModel = styleService.Current;
            // Save is enabled only when the style can be written and there is something to write.
            // DoExit also uses this as its test for unsaved changes.
            return styleModel.CanWriteStyle && styleModel.ShouldWriteStyle;
        }

        private void DoSave()
        {
            var styleService = ServiceLocator.Current.GetInstance<ICurrentStyleService>();
            // Writes back to the style's own template file. CanExecuteChanged is raised so that
            // Save controls re-read CanSave after the write.
            styleService.Current.SaveTo(styleService.Current.TemplatePath);
            ((DelegateCommandBase)SaveCommand).RaiseCanExecuteChanged();
        }


        #endregion

        #region SaveAs

        /// <summary>
        /// Always return true, as we should always be able to save the style by another name.
        /// </summary>
        private bool CanSaveAs()
        {
            return true;
        }

        private void DoSaveAs()
        {
            var styleService = ServiceLocator.Current.GetInstance<ICurrentStyleService>();
            var styleModel = styleService.Current;
            // This new Style is what handlers receive and what gets written. The model's
            // TemplatePath is left unchanged, so a later Save still writes to the original file.
            var currentStyle = new Style(
                styleModel.ProjectManagerStyle);

            var saveFileDialog = new SaveFileDialog() 
                                    { Filter = "Xml Files (*.xml)|*.xml|Txt File |*.txt |All files (*.*)|*.*" };

            // Only an explicit false (cancel) skips the save. SaveAs handlers run before the file
            // is written, so they get the chosen name before the new content is on disk.
            if (saveFileDialog.ShowDialog() != false)
            {
                if(SaveAs != null)
                {
                    SaveAs(this, new SaveAsEventArgs(saveFileDialog.FileName, currentStyle));
                }

                currentStyle.SaveXml(saveFileDialog.FileName);
            }
        }


        #endregion

        #region Exit

        /// <summary>
        /// If the style can be saved but has not yet been saved, prompt the user first.
        /// </summary>
        private void DoExit(bool? closing)
        {
            // If there are unsaved changes, confirm that the user does not want to save before exiting
            if (CanSave())
            {
                Confirmation confirmation = new Confirmation();
                confirmation.Title = Resources.GlobalCommands_SavePrompt_Title;
                confirmation.Content = Resources.GlobalCommands_SavePrompt_Content;
                // Confirmed is read right after Raise returns, so the prompt has to complete
                // synchronously. If no view handles the request, Confirmed stays false and the
                // exit goes ahead without saving.
                SaveOnCloseInteractionRequest.Raise(confirmation);

                if (confirmation.Confirmed)
                {
                    DoSave();

                    // Force the save to run so that it'll save if the modeless dialogs are disposed.
                    ProcessEvents();
                }
            }

            // If we're closing already, don't need to call Shutdown.
            if (closing == null || !(bool)closing)
            {
                // A null or false closing means the exit came from the command, so CloseEvent
                // starts the shutdown. True means a window close is already under way and
                // publishing again would request a second close.
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<CloseEvent>().Publish(null);
            }
        }

        /// <summary>
        /// Force all events on the dispatcher to be processed.
        /// </summary>
        private static void ProcessEvents()
        {
            var frame = new DispatcherFrame();

            Func<object, object> continueProcessingQueuedEvents =
                (f) =>
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                };

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(continueProcessingQueuedEvents), frame);
            // PushFrame runs a nested message loop until the Background-priority callback clears
            // Continue. Background ranks below input and render, so work the save queued at higher
            // priority runs first. This uses CurrentDispatcher, so it must be called on the UI
            // thread.
            Dispatcher.PushFrame(frame);
        }

        #endregion

        #region Help

        private void DoHelpView()
        {
            HelpProvider.ShowHelp("", null);
        }

        private void DoHelpAbout(Window parentWindow)
        {
            var aboutBox = new UxtAboutBox();

            SplashAndAboutInfo.ApplicationInfo appInfo = SplashAndAboutInfo.ApplicationInfos.Get("IsogenControlPanel");

            // Use the AssemblyInfo AssemblyProductAttribute as the product name,
            // since the Control panel has two separate App element identifiers.

            AssemblyProductAttribute attr =
                Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0] as AssemblyProductAttribute;
            aboutBox.ProductName = attr.Product;
            aboutBox.ReleaseName = appInfo.Release;

            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            aboutBox.VersionNumber = string.Format("{0:00}.{1:00}.{2:00}.{3:0000}", fvi.FileMajorPart, fvi.FileMinorPart,
                                                    fvi.FileBuildPart, fvi.FilePrivatePart);

            //This value is retrieved from a string defined in 
            //the local assembly info, not the AboutInfo shared library.
            aboutBox.CopyrightYears = CopyrightYears;

            aboutBox.ThirdPartyCopyrightNoticeText = appInfo.OtherSoftwareInfo;

            // TryFindResource returns null for an unknown key, and the as cast also turns a
            // non-template resource into null; either way the about box gets no icon template.
            aboutBox.AppIconXamlImageTemplate = Application.Current.TryFindResource(appInfo.AboutBoxIconResource) as ControlTemplate;

            aboutBox.Owner = parentWindow;

            //Read CompanyName and UserName to display
            string key = appInfo.LicenceRegKey;

            //Sometimes these values can be missing
            aboutBox.LicensedCompanyName = (Registry.GetValue(key, "CompanyName", null) as string) ?? "";
            // GetValue yields null when the value is absent, and that falls back to an empty
            // string.
            aboutBox.LicensedUserName = (Registry.GetValue(key, "UserName", null) as string) ?? "";
            aboutBox.TechSupportCommand = new DelegateCommand(DoAboutTechnicalSupport);
            aboutBox.AntiPiracyCommand = new DelegateCommand(DoAboutAntiPiracy);

            aboutBox.ShowDialog();
        }

        private void DoHelpGuides()
        {
            var fileLocatorSvc = ServiceLocator.Current.GetInstance<FileLocatorService>();
            HelpProvider.ShowDocument(fileLocatorSvc.PrintGuidesFile, null);
        }

        private void DoHelpForum()
        {
            Process.Start(Properties.Settings.Default.ForumUrl);
        }

        private void DoAboutTechnicalSupport()
        {
            HelpProvider.ShowHelp("customer_support.htm", null);
        }

        private void DoAboutAntiPiracy()
        {
            HelpProvider.ShowHelp("anti_piracy.htm", null);
        }

        #endregion

        #region ExportStyleFragment

        /// <summary>
        /// Executes the Export Style Fragment command.  Figures out what's in scope,
        /// displays the dialog, and handles the confirmation afterwards.
        /// </summary>
        private void DoExportStyleFragment()
        {
            ICurrentStyleService styleService = ServiceLocator.Current.GetInstance<ICurrentStyleService>();
            INavigationStateService navigationService = ServiceLocator.Current.GetInstance<INavigationStateService>();
            INavigationHierarchy navigationHierarchyService = ServiceLocator.Current.GetInstance<INavigationHierarchy>();
            IMessageReporterService messageReporter = ServiceLocator.Current.GetInstance<IMessageReporterService>();

            // Get the Displayables for all 4 groups.
            HashSet<IDisplayable> currentGroup = GetDisplayablesForCurrent(navigationService, navigationHierarchyService);
            HashSet<IDisplayable> changesGroup = GetDisplayablesForChanges(navigationHierarchyService, styleService);

            // All the A-text in the  hierarchy.
            HashSet<IDisplayable> allATextGroup = new HashSet<IDisplayable>();
            // A-Text and reports come from the whole hierarchy, whatever is currently selected.
            navigationHierarchyService.GetDisplayables(allATextGroup, d => { return d is AlternativeText; } );

            // All the reports in the hierarchy.
            HashSet<IDisplayable> allReportsGroup = new HashSet<IDisplayable>();
            navigationHierarchyService.GetDisplayables(allReportsGroup, d => { return d is Report; } );

            // The last argument true selects export mode; the import path builds the same view
            // model with false.
            var exportFragmentViewModel = new ExportFragmentViewModel(
                styleService.Current.ProjectManagerStyle, 
                Resources.ExportFragmentDialog_ExportStyleFragment, 
                "755629.htm", // merged help topic - Export dialog
                true);

            // Set the Displayables on the VM.
            exportFragmentViewModel.AddExportGroup(Resources.ExportFragment_CurrentGroup, currentGroup, true);
            // Only the Current group is preselected; the other three groups start cleared.
            exportFragmentViewModel.AddExportGroup(Resources.ExportFragment_ChangesGroup, changesGroup, false);

            // Note that the order is important.  Reports and A-Text both
            // need module classes, so if they are selected, select the modules
            // as well.
            exportFragmentViewModel.AddExportGroup(Resources.ExportFragment_AllATextGroup, allATextGroup, false);
            exportFragmentViewModel.AddExportGroup(Resources.ExportFragment_AllReportsGroup, allReportsGroup, false);

            // Raise the exportStyleFragmentInteractionRequest.
            ExportStyleFragmentInteractionRequest.Raise(new Notification{ Content = exportFragmentViewModel});
            // ExportSucceeded has three states: true reports the exported path, false reports a
            // warning, and null (dialog closed without exporting) reports nothing.
            if (exportFragmentViewModel.ExportSucceeded == true)
            {
                string successMsg = Resources.ExportFragment_ExportedTo + exportFragmentViewModel.Path;
                SimpleMessage message = new SimpleMessage(ErrorLevel.Information, successMsg, "");
                messageReporter.ReportMessage(message);
            }
            else if (exportFragmentViewModel.ExportSucceeded == false)
            {
                string failMsg = Resources.ExportFragment_ExportFailed;
                SimpleMessage message = new SimpleMessage(ErrorLevel.Warning, failMsg, "");
                messageReporter.ReportMessage(message);
            }
        }

        #endregion


        #region Import

        /// <summary>
        /// Executes the Import command.
        /// </summary>
        private void DoImport()
        {
            // Get the style
            ICurrentStyleService styleService = ServiceLocator.Current.GetInstance<ICurrentStyleService>();
            IStyleModel styleModel = styleService.Current;

            var dialogServices = ServiceLocator.Current.GetInstance<IDialogServices>();
            string fileName = dialogServices.FileLoadDialog(
                Resources.ImportOpenDlgTitle,
                ".XML",
                Resources.HomeMenuImport,
                Path.GetDirectoryName(styleModel.TemplatePath));
            // A cancelled dialog (empty name) or a file that no longer exists ends the import
            // without a message.
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
                return;

            XDocument document;
            string msg;

            try
            {
                document = XDocument.Load(fileName);
            }
            catch (Exception exc)
            {
                msg = string.Format(Resources.ImportUnableToReadXml, fileName);
                // The full exception text goes into the detail. The success text is empty because
                // this call always reports failure.
                ReportStatus(false, "", msg, exc.ToString());
                return;
            }

            string fragmentPath = null;

            // The root name is compared upper-cased, so "Style", "style" and "STYLE" all take this
            // branch. Any root other than a style or a style fragment is reported and ends the
            // import.
            if (document.Root.Name.LocalName.ToUpperInvariant() == "STYLE")
            {
                // The import file is loaded as a separate Style on the current style's
                // ConfigConnection and AttributeMapContext, so the dialog lists its settings while
                // the open style stays untouched.
                Style tempStyle = CreateTempStyleForImport(styleModel, fileName);
                var navigationService = ServiceLocator.Current.GetInstance<INavigationStateService>();
                var navigationHierarchyService = ServiceLocator.Current.GetInstance<INavigationHierarchy>();

                HashSet<IDisplayable> currentGroup = GetDisplayablesForCurrent(navigationService, navigationHierarchyService);
                HashSet<IDisplayable> allATextGroup = new HashSet<IDisplayable>();
                navigationHierarchyService.GetDisplayables(allATextGroup, d => { return d is AlternativeText; });
                HashSet<IDisplayable> allReportsGroup = new HashSet<IDisplayable>();
                navigationHierarchyService.GetDisplayables(allReportsGroup, d => { return d is Report; });

                // Create the ExportFragmentViewModel for the chart options.
                ExportFragmentViewModel viewModel = new ExportFragmentViewModel(
                    tempStyle,
                    Resources.ImportOptionsFromStyle,
                    "759338.htm", // merged help - Import dialog
                    false);

                // Set the Displayables on the VM.
                viewModel.AddExportGroup(Resources.ExportFragment_CurrentGroup, currentGroup, true);
                viewModel.AddExportGroup(Resources.ExportFragment_AllATextGroup, allATextGroup, false);
                viewModel.AddExportGroup(Resources.ExportFragment_AllReportsGroup, allReportsGroup, false);

                // We don't need to persist this output, it's just scratch, so create a temp file.
                viewModel.Path = Path.GetTempFileName();

                // Raise the exportStyleFragmentInteractionRequest.
                ExportStyleFragmentInteractionRequest.Raise(new Notification { Content = viewModel });

                // Null means the dialog closed without exporting, so nothing is reported.
                if (viewModel.ExportSucceeded == null)
                {
                    // No fragment to import, returning.
                    File.Delete(viewModel.Path);
                    return;
                }

                if (viewModel.ExportSucceeded == false)
                {
                    File.Delete(viewModel.Path);
                    ReportStatus(false, "", Resources.ExportFragment_ExportFailed, "");
                    return;
                }

                // The temp file now holds only the settings picked in the dialog, and that is what
                // gets imported.
                fragmentPath = viewModel.Path;
            }
            else if (document.Root.Name.LocalName.ToUpperInvariant() == "STYLEFRAGMENT")
            {
                fragmentPath = fileName;
            }
            else
            {
                msg = string.Format(Resources.ImportErrorNotStyleOrFragment, fileName);
                string detail = string.Format(Resources.ImportErrorRootIs, document.Root.Name.LocalName);
                ReportStatus(false, "", msg, detail);
                return;
            }

            // Every import uses the same log name in the temp folder, and the failure detail
            // points the user to it.
            string logFileName = Path.Combine(Path.GetTempPath(), "ImportFile.log");

            // The import always targets the style that was current when the command started,
            // captured before any dialog opened.
            bool succeeded = styleModel.ProjectManagerStyle.ImportStyleFragment(fragmentPath, logFileName);

            // Equality with the chosen file marks a direct fragment import. Otherwise fragmentPath
            // is the temp file the dialog wrote, and it is deleted once the import has run.
            if (fragmentPath == fileName)
            {
                // Importing the whole fragment
                ReportStatus(
                    succeeded,
                    Resources.ImportFragmentSuccess,
                    Resources.ImportFragmentFailure,
                    string.Format(Resources.ImportFailure_Detail, logFileName));
            }
            else
            {
                // Importing individual settings that were exported earlier into the fragment
                File.Delete(fragmentPath);

                ReportStatus(
                    succeeded,
                    Resources.ImportSettingsSuccess,
                    Resources.ImportSettingsFailure,
                    string.Format(Resources.ImportFailure_Detail, logFileName));
            }
        }

        /// <summary>
        /// Returns a Style object similar to the one used by the style model, used to present the import options in the Export dialog.
        /// </summary>
        internal static Style CreateTempStyleForImport(IStyleModel styleModel, string importFilePath)
        {
            return new Style(styleModel.ProjectManagerStyle.ConfigConnection, importFilePath, styleModel.AttributeMapContext);
        }

        private static void ReportStatus(bool succeeded, string successMsg, string failMsg, string failDetail)
        {
            IMessageReporterService messageReporter = ServiceLocator.Current.GetInstance<IMessageReporterService>();
            ErrorLevel level = succeeded ? ErrorLevel.Information : ErrorLevel.Warning;
            string msg = succeeded ? successMsg : failMsg;
            // A success report never carries detail text.
            string detail = succeeded ? "" : failDetail;

            messageReporter.ReportMessage(new SimpleMessage(level, msg, detail));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~GlobalCommands()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The style service and the monitored model are released only on an explicit Dispose.
            // The finalizer passes false and leaves managed objects alone. After the first call,
            // later calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    ServiceLocator.Current.GetInstance<ICurrentStyleService>().PropertyChanged -= OnStyleServicePropertyChanged;
                    if (_monitoredStyleModel != null)
                    {
                        _monitoredStyleModel.StyleStateChanged -= OnStyleStateChanged;
                        _monitoredStyleModel = null;
                    }
                }
            }

            _disposed = true;
        }

        private IStyleModel _monitoredStyleModel;
        private bool _disposed;
        #endregion

        #region ExportStyleFragment helpers

        /// <summary>
        /// Returns a hash set containing the current INavigable, depending upon the 
        /// state of the NavigationStateService and the NavigationHierarchyService.
        /// </summary>
        /// <param name="navigationStateService">The current NavigationStateService.</param>
        /// <param name="navigationHierarchyService">The current NavigationHierarchyService.</param>
        /// <returns></returns>
        private HashSet<IDisplayable>GetDisplayablesForCurrent(INavigationStateService navigationStateService, INavigationHierarchy navigationHierarchyService)
        {
            // Hashed results container
            HashSet<IDisplayable> results = new HashSet<IDisplayable>();

            // Filters
            Predicate<IDisplayable> displayablesFilter =
                (d) =>
                {
                    // Exclude the fixed_report_files settings
                    if (d is Report && d.PMObject == ReportDefinition.ReportFilesPath)
                        return false;

                    // Exclude alternative_text groups.  We process the A-Text groups separately,
                    // and return them via data binding.
                    if (d is AlternativeText)
                        return false;

                    // Exclude anything but reports marked Enabled.
                    if (d is Report && !((Report)d).IsEnabled)
                        return false;

                    // If there's an ancestor report, don't add it.  The report entry will
                    // take care of it.
                    if (HasReportAncestor(d))
                        return false;

                    // Add everything else.
                    return true;
                };

            // Get the desired navigable, depending upon whether a whole category
            // or individual group is currently selected.
            if (navigationStateService.SelectedCategory == null)
            {
                // one would expect this filter to include global settings like EDITOR.
                navigationHierarchyService.GetDisplayables(results, displayablesFilter);
            }
            else if (navigationStateService.SelectedGroup == null)
            {
                // Reached with a category selected but no group, so the whole category is scanned.
                // With no category the whole hierarchy is used, and a selected group narrows the
                // scan to that group. The HashSet drops a displayable that is reached twice.
                navigationStateService.SelectedCategory.GetDisplayables(results, displayablesFilter);
            }
            else
            {
                navigationStateService.SelectedGroup.GetDisplayables(results, displayablesFilter);
            }

            return results;
        }

        /// <summary>
        /// Returns a hash set containing the navigables that are changed in the current style.
        /// </summary>
        /// <param name="navigationHierarchyService">The current NavigationHierarchyService.</param>
        /// <param name="styleService">The current style service.</param>
        /// <returns></returns>
        private HashSet<IDisplayable> GetDisplayablesForChanges(INavigationHierarchy navigationHierarchyService, ICurrentStyleService styleService)
        {
            // Hashed results container
            HashSet<IDisplayable> results = new HashSet<IDisplayable>();

            // Get the changed properties
            ICollection<string> changedProperties = styleService.Current.ChangedProperties;

            // Filters
            Predicate<IDisplayable> displayablesFilter =
                (d) =>
                {
                    // Exclude the fixed_report_files settings
                    if (d is Report && d.PMObject == ReportDefinition.ReportFilesPath)
                        return false;

                    // Filter out anything alternative_text
                    if (d is AlternativeText)
                        return false;

                    // Distinct logic for Reports.  If any of the settings in
                    // the report have been changed, select, regardless of whether
                    // the report parents alttext or just a bunch of individually 
                    // parented settings.
                    if (d is Report)
                        return (changedProperties.FirstOrDefault((p) => { return p.StartsWith(d.PMObject + "."); }) != null);

                    // If there's an ancestor report, don't add the current one.
                    if (HasReportAncestor(d))
                        return false;

                    // Add if the style has a changed PMObject.
                    return changedProperties.Contains(d.PMObject);
                };

                // Reports are matched by prefix plus a dot, so a report with PMObject "A.B" is
                // picked when "A.B.C" changed but not when only "A.BC" changed. Every other
                // displayable needs an exact entry in ChangedProperties, and one under a report is
                // left to that report.
                navigationHierarchyService.GetDisplayables(results, displayablesFilter);

            return results;
        }

        /// <summary>
        /// Returns true if the given object has a parent report, or if the parent
        /// report is the navigation hierarchy itself.
        /// </summary>
        /// <remarks>
        /// This structure is because reports aren't parented to grouping objects.
        /// </remarks>
        private bool HasReportAncestor(dynamic d)
        {
            // Declare the function to help with binding problems on recursion.
            Func<dynamic, bool> hasReportParent = null;

            // The delegate is declared null first so the lambda can call itself. It walks Parent
            // links upward and returns true at the first Report ancestor. It returns false at the
            // NavigationHierarchy root, at a null Parent, or when the object has no Parent member
            // at all.
            hasReportParent = (dynamic o) =>
            {
                // A dynamic Parent lookup on a type without that member throws
                // RuntimeBinderException, which is caught below and treated as having no report
                // ancestor.
                try
                {
                    // The NavigationHierarchy can't have a parent, and return null for
                    // the following link.
                    if (o is NavigationHierarchy)
                        return false;

                    // Get the object's parent.
                    object parent = o.Parent;

                    // If there is no parent, return false.
                    if (parent == null)
                        return false;

                    // If the parent is a report, return true; we've found a parenting report.
                    if (parent is Report)
                        return true;

                    // Otherwise, recursively check the parent.
                    if (hasReportParent(parent))
                        return true;

                    return false;
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // If the given generic object doesn't have a Parent, the dynamic 
                    // binder will throw the exception.  Catching and returning false
                    // is easier than figuring out the right downcast.
                    return false;
                }
            };

            return hasReportParent(d);
        }
        #endregion
    }
}
