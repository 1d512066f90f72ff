/*
 * Shows the output text of one ISOGEN sample run for the selected report. The base class delivers
 * run results through IsogenUpdateComplete, and the view model keeps the latest ones. Each read of
 * ReportText looks up the output file for the current report's file type and reads it from disk
 * again. Changing Report or receiving new results raises notifications for ReportText and
 * HasReportText so bindings re-read. It also removes report columns on command and holds the
 * selected report item, which other view models set.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Perform isogen calculation in response to property change
    /// publish results to specific portion of user interface
    /// </summary>
    [Export]
    public class ReportPreviewViewModel : PreviewViewModelBase    
    {
        private const string ATTRIBUTE_NAME = "AttributeName";
        private const string GROUP = "Group";

        private Report _report;
        private StyleNode _selectedReportItem;
        private SampleRunResults _runResults;
        public ICommand RemoveColumnCommand { get; private set; }

        [ImportingConstructor]
        public ReportPreviewViewModel(ICurrentStyleService currentStyleService, ISampleDataService sampleDataService, INavigationHierarchy navigationHierarchyService, INavigationStateService navigationStateService, IMessageReporterService messageReporterService)
            :base(currentStyleService, sampleDataService, navigationHierarchyService, navigationStateService, messageReporterService)
        {
            // The command parameter is the column name handed to the report definition's
            // RemoveColumn.
            RemoveColumnCommand = new DelegateCommand<string>(DoRemoveColumnCommand);
        }

        public Report Report { 
            get { return _report;}
            set {
                // Only a different report raises notifications, so reassigning the same report
                // does nothing.
                if (_report != value)
                {
                    _report = value;
                    // The new report may have an output file of the last run or none.
                    OnPropertyChanged(() => ReportText);
                    OnPropertyChanged(() => HasReportText);
                }
            }
        }

        public bool HasReportText
        {
            // True only when results exist, a report with a definition is set, and the results
            // hold a file for that definition's file type. The file path and readability are not
            // checked here, so ReportText can still be empty when this is true.
            get { return _runResults != null && Report != null && Report.ReportDefinition != null && _runResults.GetReportFile(Report.ReportDefinition.FileType) != null; }
        }
        public string ReportText
        {
            get {
                var data = "";
                if (_runResults == null)
                    return data;
                if (Report == null || Report.ReportDefinition == null)
                    return data;
                var isogenOutputFile = _runResults.GetReportFile(Report.ReportDefinition.FileType);//get the report type
                if (isogenOutputFile != null)
                {
                    var path = isogenOutputFile.Path;
                    if (!string.IsNullOrEmpty(path))
                    {
                        try
                        {
                            // Encoding.Default is the system's ANSI code page. Any read failure
                            // leaves the text empty until the next run raises fresh notifications.
                            data = File.ReadAllText(path, Encoding.Default);
                        }
                        catch (Exception)
                        {
                            //Ignore because we will refresh on next isogen run if one is performed
                        }
                    }
                }
                return data;
            }
        }

        public void DoRemoveColumnCommand(string name)
        {
            // RemoveColumn returns a node to select after the removal, or null, in which case the
            // current selection is kept.
            var selectedHighlight = _report.ReportDefinition.RemoveColumn(name);
            if (selectedHighlight != null)
            {
                SelectedReportItem = selectedHighlight;
            }
        }

        public StyleNode SelectedReportItem
        {
            get { return _selectedReportItem; }
            set { 
                // There is no equality check, so every assignment raises a notification, even one
                // that sets the same node again.
                _selectedReportItem = value;
                OnPropertyChanged(()=> SelectedReportItem);
            }
        }

        /// <summary>
        /// Temp files from isogen were created and are ready for use
        /// </summary>
        protected override void IsogenUpdateComplete(SampleRunResults results)
        {
            // New results replace the previous run's results. The report text itself is only read
            // on the next get triggered by these notifications.
            _runResults = results;
            OnPropertyChanged(()=>ReportText);
            OnPropertyChanged(()=>HasReportText);

        }


    }//end of class
}//end of namespace
