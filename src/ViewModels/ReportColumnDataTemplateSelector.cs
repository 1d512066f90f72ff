/*
 * Picks a cell editing template for a StyleProperty from its descriptor's data type. Booleans get
 * the check template, integers and doubles the numeric template, and strings with a list of valid
 * values the combo template. Everything else gets the text template. The four templates are plain
 * properties that must be assigned before selection runs.
 */
using System.Windows;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Chooses the appropriate column cell data editing template
    /// </summary>
    class ReportColumnDataTemplateSelector : DataTemplateSelector 
    {
        public DataTemplate NumericTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate ComboTemplate { get; set; }
        public DataTemplate CheckTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items are expected to be StyleProperty instances, since the descriptor is read
            // straight away.
            var sp = item as StyleProperty;
            switch (sp.Descriptor.DataType)
            {
                case StyleConfigurationProperty.DataTypes.Boolean:
                    return CheckTemplate;

                case StyleConfigurationProperty.DataTypes.Integer:
                    return NumericTemplate;

                case StyleConfigurationProperty.DataTypes.Double:
                    return NumericTemplate;

                case StyleConfigurationProperty.DataTypes.String:
                    // String-typed descriptors are cast to StringStylePropertyDescriptor. A
                    // non-empty ValidValues list restricts the value to fixed choices, so a combo
                    // box is offered instead of free text.
                    var descriptor = (StringStylePropertyDescriptor)sp.Descriptor;
                    if (descriptor.ValidValues.Count > 0)
                        return ComboTemplate;
                    return TextTemplate;

                default:
                    return TextTemplate;
            }

        }

    }//end of class
}//end of namespace
