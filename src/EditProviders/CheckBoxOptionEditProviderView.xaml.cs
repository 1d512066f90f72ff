using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Check box for a boolean option. Its view model comes from MEF and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class CheckBoxOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public CheckBoxOptionEditProviderView(CheckBoxOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
