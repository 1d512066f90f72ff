/*
 * Edits a report's append setting. The provider resolves a view and a view model, walks from the
 * option up two parents to its Report, and binds the model to the view. Append reads and writes
 * the report definition's Append flag; with no report or definition it reads false and ignores
 * writes.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [OptionEditProviderExport("Supplementary.ReportFiles")]
    public class ReportFileAppendOep : IOptionEditProvider
    {
        public FrameworkElement GetViewInstance(IDisplayable option)
        {
            var view = ServiceLocator.Current.GetInstance<ReportFileAppendOepV>();
            var viewModel = ServiceLocator.Current.GetInstance<ReportFileAppendOepVm>();
            // The option must be an Option whose parent is a Pane whose parent is a Report. Any
            // other shape throws an InvalidCastException here.
            viewModel.Report = (Report)((Pane)((Option)option).Parent).Parent;
            view.DataContext = viewModel;
            return view;
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ReportFileAppendOepVm : BindableBase
    {
        public Report Report { private get; set; }

        public bool Append
        {
            get { return Report != null && Report.ReportDefinition != null && Report.ReportDefinition.Append; }
            set
            {
                if (value != Append && Report != null && Report.ReportDefinition != null)
                {
                    Report.ReportDefinition.Append = value;
                }
            }
        }
    }
}
