using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Gallery option: the picture of the current value, and a gallery of all values centred on
    /// the preview. Its view model comes from MEF and is the DataContext before the provider reads
    /// it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class GalleryOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public GalleryOptionEditProviderView(GalleryOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>Picking a value closes the gallery.</summary>
        private void OnValueSelected(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && GalleryPopup.IsOpen)
            {
                GalleryButton.IsChecked = false;
            }
        }
    }
}
