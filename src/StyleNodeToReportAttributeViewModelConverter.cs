/*
 * Converts between a StyleNode and a ReportAttributeViewModel for WPF bindings, and can be written
 * inline in XAML because ProvideValue returns the converter itself instead of needing a resource
 * entry. Convert wraps the node in a new view model on each call, and ConvertBack returns the
 * StyleNode held by that view model.
 */
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    class StyleNodeToReportAttributeViewModelConverter : MarkupExtension, IValueConverter
    {
        public StyleNodeToReportAttributeViewModelConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var sourceNode = value as StyleNode;
            // Any value that is not a StyleNode, including null, gives null rather than throwing.
            if (sourceNode == null)
                return null;

            return new ReportAttributeViewModel(sourceNode);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var reportAttribute = value as ReportAttributeViewModel;
            // Works the same way in reverse: a value that is not a ReportAttributeViewModel gives
            // null.
            if(reportAttribute == null)
                return null;

            return reportAttribute.StyleNode;
        }
    }
}
