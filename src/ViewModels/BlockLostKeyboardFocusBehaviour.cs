/*
 * Attached property that keeps an element from losing keyboard focus to an element whose runtime
 * type name equals the attached string. Setting the property hooks a PreviewLostKeyboardFocus
 * handler on the element. That handler marks a matching focus change as handled, which cancels the
 * move and leaves focus where it was.
 */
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
		/// <summary>
		/// Private, so no instances can be made; every member is static.
		/// </summary>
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
		/// The element keeps one handler, which compares against the value attached now; a
		/// cleared value blocks nothing.
		/// </summary>
		private static void OnNewFocusTypePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((UIElement)d).PreviewLostKeyboardFocus -= OnPreviewLostKeyboardFocus;
			((UIElement)d).PreviewLostKeyboardFocus += OnPreviewLostKeyboardFocus;
		}

		private static void OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Only the short type name is compared, without namespace, so a type of that name in
			// any namespace is blocked. A null new-focus target is never blocked.
			if (e.NewFocus != null && e.NewFocus.GetType().Name == GetNewFocusType((DependencyObject)sender))
				e.Handled = true;
		}
		#endregion
	}
}
