/*
 * Turns a style property descriptor's ISOGEN option switch number, position and length into a
 * short display label for XAML bindings, or N/A when there is no switch to show. Because it is
 * also a markup extension, it can be written inline in a binding without declaring it as a
 * resource.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Formats the ISOGEN option switch of a property descriptor for display
    /// </summary>
    /// 
    [ValueConversion(typeof(StylePropertyDescriptor), typeof(String))]
    class OptionSwitchStringConverter : MarkupExtension, IValueConverter
    {
        public OptionSwitchStringConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance itself is what lets XAML use the converter directly as a
            // markup extension.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var descriptor = value as StylePropertyDescriptor;
            string result = "";
            // A null value, a value that is not a descriptor, or a switch of zero or below all
            // give N/A. A switch with no positive position shows only the switch number.
            if (descriptor != null && descriptor.ISOGENOptionSwitch > 0)
            {
                result = descriptor.ISOGENOptionSwitch.ToString();
                if (descriptor.ISOGENOptionSwitchPosition > 0)
                {
                    result += ", ";
                    result += descriptor.ISOGENOptionSwitchPosition;
                    if (descriptor.ISOGENOptionSwitchLength > 1)
                    {
                        result += "-";
                        // The end position is inclusive. Switch 5, position 3 and length 4 give
                        // "5, 3-6", while a length of 1 or less gives just "5, 3".
                        result += descriptor.ISOGENOptionSwitchPosition + descriptor.ISOGENOptionSwitchLength - 1;
                    }
                }
            }
            else
            {
                result = "N/A";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
