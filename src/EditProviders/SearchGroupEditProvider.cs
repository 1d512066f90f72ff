/*
 * Builds the editor for the search results pane. The provider accepts only SearchResultsPane
 * groups and never accepts a single option. For a group it resolves the view, then fills the view
 * model with the group's Report items and its subgroups. The view model exposes commands that each
 * take a Report as their parameter. They enable or disable the report's definition, toggle it, or
 * make it the report selected in the navigation state.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionGroupEditProviderExport(Int32.MaxValue - 100)]
    class SearchGroupEditProvider : IGenericOptionGroupEditProvider
    {
        public FrameworkElement GetViewInstance(IDisplayGroup group)
        {
            FrameworkElement View = (FrameworkElement) Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance(typeof(SearchGroupEditProviderView));
            SearchGroupEditProviderViewModel viewModel = (SearchGroupEditProviderViewModel) View.DataContext;
            // OfType keeps only Report items, and each collection is a copy made at this moment.
            // Items added to the group later do not appear in the view.
            viewModel.ReportTypes = new ObservableCollection<Report>(group.Displayables.OfType<Report>());
            viewModel.SubGroups = new ObservableCollection<IDisplayGroup>(group.SubGroups);

            return View;
        }

        /// <summary>
        /// This provider handles whole groups only, so it rejects every individual option.
        /// </summary>
        public bool Supports(IDisplayable option)
        {
            return false;
        }

        public bool Supports(IDisplayGroup group)
        {
            return (group is SearchResultsPane);
        }

        public ISearchData GetSearchData(IDisplayGroup group)
        {
            // Returns null for every group, so this provider supplies no search data.
            return null;
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    class SearchGroupEditProviderViewModel : BindableBase
    {
        ObservableCollection<Report> _reportTypes = null;
        ObservableCollection<IDisplayGroup> _subGroups = null;
        private readonly INavigationStateService _navigationStateService = null;
        /// <summary>
        /// Each command receives its Report from the command parameter bound in the view.
        /// </summary>
        public ICommand EnableReportCommand { get; private set; }
        public ICommand DisableReportCommand { get; private set; }
        public ICommand ToggleReportEnabledCommand { get; private set; }
        public ICommand GoToReportCommand { get; private set; }

        [ImportingConstructor]
        public SearchGroupEditProviderViewModel(INavigationStateService navigationStateService)
        {
            EnableReportCommand = new DelegateCommand<Report>(EnableReport);
            DisableReportCommand = new DelegateCommand<Report>(DisableReport);
            GoToReportCommand = new DelegateCommand<Report>(GoToReport);
            ToggleReportEnabledCommand = new DelegateCommand<Report>(ToggleReportEnabled);

            _navigationStateService = navigationStateService;

            // The collections start empty so bindings read non-null lists before the provider
            // assigns its own.
            _subGroups = new ObservableCollection<IDisplayGroup>();
            _reportTypes = new ObservableCollection<Report>();
        }

        public ObservableCollection<Report> ReportTypes
        {
            get
            {
                return _reportTypes;
            }
            set
            {
                _reportTypes = value;
                this.OnPropertyChanged(() => ReportTypes);
            }
        }

        public ObservableCollection<IDisplayGroup> SubGroups
        {
            get
            {
                return _subGroups;
            }
            set
            {
                _subGroups = value;
                this.OnPropertyChanged(() => SubGroups);
            }
        }

        private void ToggleReportEnabled(Report report)
        {
            // Reads IsEnabled and calls the opposite setter.
            if (report.ReportDefinition.IsEnabled)
                DisableReport(report);
            else
                EnableReport(report);
        }

        private void EnableReport(Report report)
        {
            report.ReportDefinition.IsEnabled = true;
        }

        private void DisableReport(Report report)
        {
            report.ReportDefinition.IsEnabled = false;
        }

        private void GoToReport(Report report)
        {
            // The report is selected before it is enabled. Going to a disabled report therefore
            // also switches it on.
            _navigationStateService.SelectedReport = report;
            EnableReport(report);
        }
    }
}
