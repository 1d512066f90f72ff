/*
 * Attached property for a Popup that sets its PlacementTarget. On every layout pass of that
 * target, it recomputes the popup offsets so the content is centred on the target across the side
 * it is placed on. Changing the property moves the popup's layout handler from the old target to
 * the new one. Each popup's handler is kept in a weak table, so the same delegate can be removed
 * later without keeping the popup alive.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// Copied from StackOverflow:
	/// http://stackoverflow.com/questions/1483306/positioning-a-popup-on-the-center-of-the-placementtarget
	/// </summary>
	sealed public class CenterAlignPopupBehaviour
	{
		CenterAlignPopupBehaviour() { }

		/// <summary>Each popup's layout handler, so the one attached to a target can be detached again.</summary>
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Popup, System.EventHandler> _handlers =
			new System.Runtime.CompilerServices.ConditionalWeakTable<Popup, System.EventHandler>();

		public static readonly DependencyProperty PlacementTargetProperty =
			DependencyProperty.RegisterAttached("PlacementTarget", typeof(UIElement),
												typeof(CenterAlignPopupBehaviour),
						new PropertyMetadata(OnPlacementTargetChanged));

		[AttachedPropertyBrowsableForType(typeof(Popup))]
		public static UIElement GetPlacementTarget(Popup popup)
		{
			return popup.GetValue(PlacementTargetProperty) as UIElement;
		}

		public static void SetPlacementTarget(Popup popup, UIElement element)
		{
			popup.SetValue(PlacementTargetProperty, element);
		}

		private static void OnPlacementTargetChanged(DependencyObject d,
		   DependencyPropertyChangedEventArgs e)
		{
			var popup = d as Popup;
			var newValue = e.NewValue as UIElement;
			var oldValue = e.OldValue as UIElement;

			// Detaching needs the same delegate instance, so each popup keeps one.
			System.EventHandler handler = _handlers.GetValue(popup, p => (sender, args) => OnLayoutUpdated(p, sender, args));
			// Detaching from the old target first stops a retargeted popup from still following
			// the old target's layout.
			if (oldValue != null)
				oldValue.LayoutUpdated -= handler;

			popup.PlacementTarget = newValue;

			if (newValue != null)
				newValue.LayoutUpdated += handler;
		}

		private static void OnLayoutUpdated(Popup popup, object sender, System.EventArgs e)
		{
			// The first FrameworkElement among the popup's logical children is taken as its
			// content, and its size from the last layout is used.
			var popupContent = LogicalTreeHelper.GetChildren(popup)
										.OfType<FrameworkElement>().FirstOrDefault();

			// Read back through the attached property, so this is the target most recently set.
			var targetControl = GetPlacementTarget(popup) as FrameworkElement;
			switch (popup.Placement)
			{
				case PlacementMode.Right:
				case PlacementMode.Left:
					// Example: a target 100 high and content 40 high give 50 - 20 = 30, which puts
					// both middles level. Taller content gives a negative offset.
					popup.VerticalOffset = (targetControl.ActualHeight / 2) - (popupContent.ActualHeight / 2);
					popup.HorizontalOffset = 0;
					break;
				case PlacementMode.Top:
				case PlacementMode.Bottom:
					popup.VerticalOffset = 0;
					// The same centring applies along the width when the popup sits above or below
					// the target.
					popup.HorizontalOffset = (targetControl.ActualWidth / 2) - (popupContent.ActualWidth / 2);
					break;
				// Any other placement mode resets both offsets to zero.
				default:
					popup.VerticalOffset = 0;
					popup.HorizontalOffset = 0;
					break;
			}
		}
	}
}
