using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Drop-down list of an option's valid values. Its view model comes from MEF and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class ComboBoxOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public ComboBoxOptionEditProviderView(ComboBoxOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
