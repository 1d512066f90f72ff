using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// This is an instance of a group edit provider for the reports group (which houses all the reports).
    /// </summary>
    [GenericOptionGroupEditProviderExport(Int32.MaxValue - 100)]
    public class ReportTypesGep : IGenericOptionGroupEditProvider
    {
        /// <summary>
        /// This method is responsible for creating and returning an instance of the view for this GEP.
        /// </summary>
        /// <param name="group">The group being edited</param>
        /// <returns>The created view</returns>
        public System.Windows.FrameworkElement GetViewInstance(IDisplayGroup group)
        {
            var view = ServiceLocator.Current.GetInstance<ReportTypesGepV>();
            var viewModel = ServiceLocator.Current.GetInstance<ReportTypesGepVm>();
            viewModel.Group = group;
            view.DataContext = viewModel;
            return view;
        }

        public ISearchData GetSearchData(IDisplayGroup group)
        {
            return null;
        }

        /// <summary>
        /// This method returns whether or not this GEP is capable of displaying the given Display Group.
        /// </summary>
        /// <param name="group">The Display Group to verify</param>
        /// <returns>True if this GEP supports the display group, otherwise false.</returns>
        public bool Supports(IDisplayGroup group)
        {
            // Only groups made up entirely of reports, with at least one member, whose identifier
            // parses as -1 are handled here.
            int creationIndex = Int32.MinValue;
            return 
                group.Displayables.Count > 0 &&
                group.Displayables.Where(displayable => !(displayable is Report)).Count() == 0 && 
                Int32.TryParse(group.Identifier, out creationIndex) &&
                creationIndex == -1;
        }

        /// <summary>
        /// This method returns whether or not this GEP is capable of displaying attributes from a ReportDefinition.
        /// </summary>
        /// <param name="option">The attribute to verify</param>
        /// <remarks>Right now this always returns false as it doesn't support the attributes of a ReportDefinition.</remarks>
        /// <returns>False as this GEP doesn't support editing attributes.</returns>
        public bool Supports(IDisplayable option)
        {
            // Individual options are never edited by this provider.
            return false;
        }
    }

    /// <summary>
    /// This class represents the view model for the GEP.
    /// </summary>
    [PartCreationPolicy( CreationPolicy.NonShared )]
    [Export]
    public class ReportTypesGepVm : BindableBase
    {
        private System.Collections.ObjectModel.ObservableCollection<Report> _reports;
        private IDisplayGroup _group;
        private readonly INavigationStateService _navigationStateService;

        /// <summary>
        /// This command enables the selected report.
        /// </summary>
        public System.Windows.Input.ICommand EnableReportCommand { get; private set; }

        /// <summary>
        /// This command disables the selected report.
        /// </summary>
        public System.Windows.Input.ICommand DisableReportCommand { get; private set; }

        /// <summary>
        /// Toggle Enabled state of the selected report.
        /// </summary>
        public System.Windows.Input.ICommand ToggleReportEnabledCommand { get; private set; }

        /// <summary>
        /// The view model's constructor
        /// </summary>
        [ImportingConstructor]
        public ReportTypesGepVm(INavigationStateService navigationStateService)
        {
            EnableReportCommand = new DelegateCommand<Report>(EnableReport);
            DisableReportCommand = new DelegateCommand<Report>(DisableReport);
            ToggleReportEnabledCommand = new DelegateCommand<Report>(ToggleReportEnabled);
            _navigationStateService = navigationStateService;
        }

        /// <summary>
        /// The collection of reports.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Report> Reports
        {
            get { return _reports; }
            private set
            {
                _reports = value;
                OnPropertyChanged(() => Reports);
            }
        }

        /// <summary>
        /// The group being displayed
        /// </summary>
        public IDisplayGroup Group
        {
            get { return _group; }
            set
            {
                _group = value;

                var list = new List<Report>();
                // Every displayable is cast to Report. This relies on Supports having rejected
                // groups that contain anything else, or the cast throws.
                foreach (var displayable in Group.Displayables)
                {
                    list.Add((Report)displayable);
                }

                // A new collection replaces the old one, so the view rebinds rather than tracking
                // changes to the group.
                Reports = new System.Collections.ObjectModel.ObservableCollection<Report>(list);

                OnPropertyChanged(() => Group);
            }
        }

        private void ToggleReportEnabled(Report report)
        {
            // Toggling goes through the same paths as the explicit commands, so enabling also
            // moves navigation to the report.
            if (report.ReportDefinition.IsEnabled)
            {
                DisableReport(report);
            }
            else
            {
                EnableReport(report);
            }
        }

        /// <summary>
        /// Action to take on enabling the report.
        /// </summary>
        /// <param name="report"></param>
        private void EnableReport(Report report)
        {
            report.ReportDefinition.IsEnabled = true;
            // Only enabling changes the selected report; disabling leaves navigation where it is.
            _navigationStateService.SelectedReport = report;
        }

        /// <summary>
        /// Action to take on disabling the report.
        /// </summary>
        /// <param name="report"></param>
        private void DisableReport(Report report)
        {
            report.ReportDefinition.IsEnabled = false;
        }
    }
}
