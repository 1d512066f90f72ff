/*
 * Supplies the Glacier theme as a fixed list of relative pack URIs of resource dictionaries: the
 * toolkit's base and control-library styles first, then the Glacier brushes and gallery images.
 * The list is built once in the constructor and handed out unchanged through ResourceUris, so
 * every caller that merges it gets the same order.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Themes
{
	using System;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Keeps this class out of code-coverage figures; it holds fixed data and no branching logic.
	/// </summary>
	[ExcludeFromCodeCoverage]
	class GlacierTheme : ITheme
	{
		/// <summary>
		/// A ReadOnlyCollection, so callers cannot add, remove or reorder dictionaries and so
		/// change which merged keys win.
		/// </summary>
		private readonly ReadOnlyCollection<Uri> _resourceUris;

		public GlacierTheme()
		{
			// Order matters: later dictionaries override keys of earlier ones when merged, so the
			// toolkit bases come first, then the Glacier brushes.
			_resourceUris = new ReadOnlyCollection<Uri>(
				new[]
				{
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Pelrenor.UX.WPF.Toolkit.xaml", UriKind.Relative),
				new Uri("/Pelrenor.UX.WPF.Toolkit.IConfigure;component/Themes/Pelrenor.UX.WPF.Toolkit.IConfigure.xaml", UriKind.Relative), 
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/System.Windows.xaml", UriKind.Relative),
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.xaml", UriKind.Relative), 
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.Input.xaml", UriKind.Relative),
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.Navigation.xaml", UriKind.Relative),
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.RibbonView.xaml", UriKind.Relative), 
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.Docking.xaml", UriKind.Relative),
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.Data.xaml", UriKind.Relative),
				new Uri("/Pelrenor.UX.WPF.Toolkit;component/Themes/Telerik.Windows.Controls.GridView.xaml", UriKind.Relative),
				new Uri("/GalleryImages;component/Brushes-Glacier.xaml", UriKind.Relative), 
				new Uri("/GalleryImages;component/Images.xaml", UriKind.Relative),
				});
		}

		public string Name
		{
			// Fixed display name used to identify this theme among the exported themes.
			get { return "Glacier"; }
		}

		public ReadOnlyCollection<Uri> ResourceUris
		{
			get { return _resourceUris; }
		}
	}
}
