using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// The options of a group, one under the other (the fallback group editor). Its view model comes from MEF and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class ExpanderGroupEditProviderView : UserControl
    {
        [ImportingConstructor]
        public ExpanderGroupEditProviderView(ExpanderGroupEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
