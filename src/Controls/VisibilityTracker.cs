using System.Windows;
using System.Windows.Input;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls
{
    /// <summary>
    /// Attached properties that follow an element's IsVisible: <c>EnableEventsCommand</c> runs the
    /// command with true when the element is shown and false when it is hidden or unloaded (the
    /// view models' EnableEvents commands), and <c>IsShown</c> is set to IsVisible, for a
    /// OneWayToSource binding.
    /// </summary>
    public static class VisibilityTracker
    {
        public static readonly DependencyProperty EnableEventsCommandProperty = DependencyProperty.RegisterAttached(
            "EnableEventsCommand", typeof(ICommand), typeof(VisibilityTracker), new PropertyMetadata(null, OnTrackedPropertyChanged));

        public static readonly DependencyProperty IsShownProperty = DependencyProperty.RegisterAttached(
            "IsShown", typeof(bool), typeof(VisibilityTracker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, OnCoerceIsShown));

        private static readonly DependencyProperty IsTrackedProperty = DependencyProperty.RegisterAttached(
            "IsTracked", typeof(bool), typeof(VisibilityTracker), new PropertyMetadata(false));

        public static ICommand GetEnableEventsCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(EnableEventsCommandProperty);
        }

        public static void SetEnableEventsCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(EnableEventsCommandProperty, value);
        }

        public static bool GetIsShown(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsShownProperty);
        }

        public static void SetIsShown(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShownProperty, value);
        }

        private static void OnTrackedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (Track(element) && element.IsVisible)
            {
                Update(element);
            }
        }

        /// <summary>
        /// A OneWayToSource binding leaves the value unchanged, so no change callback runs; coercion
        /// runs on every set, so the element is hooked here. It is not visible yet at that point.
        /// </summary>
        private static object OnCoerceIsShown(DependencyObject d, object baseValue)
        {
            Track(d as UIElement);
            return baseValue;
        }

        /// <summary>Hooks IsVisibleChanged once per element; true when this call hooked it.</summary>
        private static bool Track(UIElement element)
        {
            if (element == null || (bool)element.GetValue(IsTrackedProperty))
            {
                return false;
            }

            element.SetValue(IsTrackedProperty, true);
            element.IsVisibleChanged += OnIsVisibleChanged;
            return true;
        }

        private static void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update((UIElement)sender);
        }

        private static void Update(UIElement element)
        {
            bool visible = element.IsVisible;
            // SetCurrentValue keeps a OneWayToSource binding in place and pushes the value to it.
            element.SetCurrentValue(IsShownProperty, visible);

            ICommand command = GetEnableEventsCommand(element);
            bool? parameter = visible;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
