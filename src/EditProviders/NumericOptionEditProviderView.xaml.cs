using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Number box for integer and real options, in display units and clamped to the range. Its view model comes from MEF and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class NumericOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public NumericOptionEditProviderView(NumericOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
