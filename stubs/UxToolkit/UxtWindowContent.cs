// Stand-in for the Pelrenor UX WPF Toolkit (UxtWindowContent): written from this project's callers.
namespace Pelrenor.UX.WPF.Toolkit
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The body of a <see cref="UxtWindow"/>: a Home menu built from <see cref="HomeMenuItems"/>
    /// above the content (template in Themes/Generic.xaml).
    /// </summary>
    public class UxtWindowContent : ContentControl
    {
        public static readonly DependencyProperty HomeMenuItemsProperty = DependencyProperty.Register(
            "HomeMenuItems", typeof(UxtHomeMenuItems), typeof(UxtWindowContent));

        static UxtWindowContent()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UxtWindowContent), new FrameworkPropertyMetadata(typeof(UxtWindowContent)));
        }

        public UxtHomeMenuItems HomeMenuItems
        {
            get { return (UxtHomeMenuItems)GetValue(HomeMenuItemsProperty); }
            set { SetValue(HomeMenuItemsProperty, value); }
        }
    }
}
