/*
 * Binds a Report to the preview view model resolved from the service locator. Converting sets that
 * view model's Report and returns it, and converting back returns the view model's report. A null
 * value, a non-Report value or a missing locator gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    [ValueConversion(typeof(Report), typeof(ReportPreviewViewModel))]
    class ReportToReportPreviewViewModelConverter : MarkupExtension, IValueConverter
    {
        public ReportToReportPreviewViewModelConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ReportPreviewViewModel result = null;
            var report = value as Report;
            var locator = ServiceLocator.Current;
            if (report != null && locator != null )
            {
                // The view model is resolved from the container rather than created here, so
                // assigning Report changes the resolved instance itself.
                result = locator.GetInstance<ReportPreviewViewModel>();
                result.Report = report;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var vm = value as ReportPreviewViewModel;
            if (vm == null) return null;
            return vm.Report;
        }
    }
}
