namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Behaviour taken from StackOverflow:
	/// http://stackoverflow.com/questions/2519616/stop-a-control-from-losing-keyboard-focus-in-wpf/18811700#18811700
	/// </summary>
	public sealed class BlockLostKeyboardFocusBehaviour
	{
		BlockLostKeyboardFocusBehaviour() { }

		#region NewFocusType
		public static readonly DependencyProperty NewFocusTypeProperty =
			DependencyProperty.RegisterAttached("NewFocusType", typeof(string), 
			typeof(BlockLostKeyboardFocusBehaviour),
				new PropertyMetadata(OnNewFocusTypePropertyChanged));

		public static string GetNewFocusType(DependencyObject obj)
		{
			return (string)obj.GetValue(NewFocusTypeProperty);
		}

		public static void SetNewFocusType(DependencyObject obj, string value)
		{
			obj.SetValue(NewFocusTypeProperty, value);
		}

		/// <summary>
		/// Each change of the attached value adds another handler and none is removed; the handler
		/// compares against the value captured at that change.
		/// </summary>
		private static void OnNewFocusTypePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((UIElement)d).PreviewLostKeyboardFocus += (sender, args) => OnPreviewLostKeyboardFocus(args, e);
		}

		private static void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e, 
			DependencyPropertyChangedEventArgs args)
		{
			// Focus is kept only when the element about to receive it has a runtime type name
			// equal to the attached string, for example "Popup".
			if (e.NewFocus != null && e.NewFocus.GetType().Name == args.NewValue.ToString())
				e.Handled = true;
		}
		#endregion
	}
}
