/*
 * Tracks the enabled reports of the report group selected in the navigation state service, and
 * drives which report is selected. The EnableEvents command switches tracking on or off. Turning
 * it on rebuilds the list and subscribes to navigation changes, and turning it off unsubscribes
 * from navigation and from each report definition. While tracking is on, a change to a
 * definition's IsEnabled adds or removes its report, reselects a report that was selected when it
 * was disabled, and switches the preview view model's events on for the first enabled report and
 * off when none remain. The selection itself is stored in the navigation state service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Interpret report selection changes and keep track of the enabled reports of the selected group.
    /// </summary>
    [Export]
    public class ReportsPreviewViewModel : BindableBase
    {
        private readonly INavigationStateService _navigationStateService;
        private ReportGroup _currentReportGroup;
        public ICommand EnableReportCommand { get; private set; }
        public ICommand DisableReportCommand { get; private set; }
        private ObservableCollection<Report> _enabledReports = new ObservableCollection<Report>();
        private readonly IServiceLocator _serviceLocator;
        public ICommand EnableEvents { get; private set; }
        /// <summary>
        /// Holds the report that was selected at the moment it was last disabled, so enabling it
        /// again selects it.
        /// </summary>
        private Report _lastDisabledReport;

        /// <summary>
        /// Constructs the view model.
        /// </summary>
        [ImportingConstructor]
        public ReportsPreviewViewModel(INavigationStateService navigationStateService, IServiceLocator serviceLocator)
        {
            _navigationStateService = navigationStateService;
            _currentReportGroup = _navigationStateService.SelectedGroup as ReportGroup;
            _serviceLocator = serviceLocator;
            EnableReportCommand = new DelegateCommand<Report>(DoEnableReportCommand);
            DisableReportCommand = new DelegateCommand<Report>(DoDisableReportCommand);
            EnableEvents = new DelegateCommand<bool?>(OnEnableEvents);
        }

        private void NavigationStateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A group change rebuilds the enabled list. A report change only re-raises this view
            // model's SelectedReport so bindings refresh.
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _navigationStateService.SelectedGroup))
                OnGroupChanged();
            else if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _navigationStateService.SelectedReport))
                OnPropertyChanged(() => SelectedReport);
        }

        private void OnEnableEvents(bool? enable)
        {
            // The command parameter must have a value, because it is read through Value without a
            // check.
            if (enable.Value)
            {
                OnGroupChanged();
                // The list is rebuilt before subscribing, so it reflects the group selected at the
                // moment events are turned on.
                _navigationStateService.PropertyChanged += NavigationStateService_PropertyChanged;
            }
            else
            {
                UnhookReportEvents();
                _navigationStateService.PropertyChanged -= NavigationStateService_PropertyChanged;
            }

            // The preview's events are switched on only when a report is selected, but switching
            // off always reaches the preview.
            if (SelectedReport != null || !enable.Value)
            {
                var previewViewModel = _serviceLocator.GetInstance<ReportPreviewViewModel>();
                previewViewModel.OnEnableEvents(enable);
            }
        }

        private void UnhookReportEvents()
        {
            if (_currentReportGroup != null)
            {
                foreach (var report in _currentReportGroup.Reports)
                {
                    report.ReportDefinition.PropertyChanged -= ReportDefinition_PropertyChanged;
                }
            }
        }

        private void OnGroupChanged()
        {
            // Handlers on the previous group's definitions are removed first, so running this
            // again for the same group does not subscribe a definition twice.
            UnhookReportEvents();
            _currentReportGroup = _navigationStateService.SelectedGroup as ReportGroup;
            if (_currentReportGroup != null)
            {
                // The list is cleared and refilled in place, keeping the collection instance that
                // views are bound to. When the selected group is not a ReportGroup, the old list
                // and selection stay as they were.
                _enabledReports.Clear();
                foreach (var report in _currentReportGroup.Reports)
                {
                    report.ReportDefinition.PropertyChanged += ReportDefinition_PropertyChanged;

                    if (report.IsEnabled)
                        _enabledReports.Add(report);
                }

                // Selecting the first enabled report, or none, writes through to the navigation
                // state service.
                if (EnabledReports.Count == 0)
                    SelectedReport = null;
                else
                    SelectedReport = EnabledReports[0];

                OnPropertyChanged(() => EnabledReports);
                
            }
        }

        private void ReportDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
//Update preview when enabled
            var reportDefinition = sender as Models.ReportDefinition;
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => reportDefinition.IsEnabled))
            {
                // The handler is only attached to the current group's definitions, so the matching
                // report is looked up in that group.
                var report = _currentReportGroup.Reports.FirstOrDefault(x => x.ReportDefinition == reportDefinition);
                if (reportDefinition.IsEnabled && !_enabledReports.Contains(report))
                {
                    _enabledReports.Add(report);
                    if (report.Equals(_lastDisabledReport))
                        SelectedReport = _lastDisabledReport;

                    // Going from no enabled reports to one turns the preview's events on, matching
                    // the switch-off when the last report is removed.
                    if (_enabledReports.Count == 1)
                    {
                        var previewViewModel = _serviceLocator.GetInstance<ReportPreviewViewModel>();
                        previewViewModel.OnEnableEvents(true);
                    }
                }
                else if (!reportDefinition.IsEnabled && _enabledReports.Contains(report))
                {
                    // Each disable forgets the earlier remembered report and remembers this one
                    // only if it is selected. For example, disabling A while B is selected clears
                    // the memory, so enabling A later does not select it.
                    _lastDisabledReport = null;
                    if (report.Equals(SelectedReport))
                        _lastDisabledReport = report;
                    _enabledReports.Remove(report);
                    if (_enabledReports.Count == 0)
                    {
                        var previewViewModel = _serviceLocator.GetInstance<ReportPreviewViewModel>();
                        previewViewModel.OnEnableEvents(false);
                    }
                }
            }
        }

        private void DoEnableReportCommand(Report report)
        {
            // Both commands only flip the definition flag. The enabled list follows through the
            // PropertyChanged handler, and only while events are enabled.
            report.ReportDefinition.IsEnabled = true;
        }

        private void DoDisableReportCommand(Report report)
        {
            report.ReportDefinition.IsEnabled = false;
        }

        public ObservableCollection<Report> EnabledReports
        {
            get { return _enabledReports; }
            private set { 
                _enabledReports = value;
                OnPropertyChanged(() => EnabledReports);
            }
        }

        public Report SelectedReport 
        { 
            // The selection lives in the navigation state service, so other view models see it
            // there. A set raises this notification and again through the navigation handler while
            // events are enabled.
            get { return _navigationStateService.SelectedReport;}
            set {
                _navigationStateService.SelectedReport = value;
                OnPropertyChanged(() => SelectedReport );
            } 
        }


    }//end of class
} //end of namespace 
