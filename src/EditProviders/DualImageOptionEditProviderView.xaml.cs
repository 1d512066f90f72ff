using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Two-value option shown with the picture of its current value. Its view model comes from MEF and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class DualImageOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public DualImageOptionEditProviderView(DualImageOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
