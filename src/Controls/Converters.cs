using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls
{
    /// <summary>
    /// Negates a bool both ways (for example "overwrite" as not "append"). Bound to a Visibility,
    /// false shows the element and true collapses it.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = !(value is bool && (bool)value);
            if (targetType == typeof(System.Windows.Visibility))
            {
                return result ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }

    /// <summary>Shows a gallery <see cref="Drawing"/> in an Image; null stays null.</summary>
    [ValueConversion(typeof(Drawing), typeof(ImageSource))]
    public class DrawingToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var drawing = value as Drawing;
            return drawing == null ? null : new DrawingImage(drawing);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows an image resource whatever its kind: a Drawing or an ImageSource becomes an Image, a
    /// ControlTemplate becomes a Control using it, and anything else is shown as it is.
    /// </summary>
    public class ImageResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var drawing = value as Drawing;
            var source = drawing != null ? new DrawingImage(drawing) : value as ImageSource;
            if (source != null)
            {
                return new System.Windows.Controls.Image { Source = source, Stretch = Stretch.Uniform };
            }

            var template = value as System.Windows.Controls.ControlTemplate;
            if (template != null)
            {
                return new System.Windows.Controls.Control { Template = template };
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows any value as invariant text, so a combo box of text values can select a typed value
    /// (for example the int 3 as the valid value "3").
    /// </summary>
    public class InvariantTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Turns an item into the views its edit providers make, through the exported
    /// IViewLocator&lt;T&gt;. Each conversion builds new views.
    /// </summary>
    public abstract class LocatedViewsConverter<T> : IValueConverter where T : class
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as T;
            if (item == null)
            {
                return null;
            }

            var locator = ServiceLocator.Current.GetInstance<IViewLocator<T>>();
            return locator.GetViews(new[] { item }).Select(x => x.View).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Turns an option (<see cref="IDisplayable"/>) into the views its option edit providers make.</summary>
    public class OptionViewsConverter : LocatedViewsConverter<IDisplayable>
    {
    }

    /// <summary>Turns a display group into the views its group edit providers make.</summary>
    public class GroupViewsConverter : LocatedViewsConverter<IDisplayGroup>
    {
    }
}
