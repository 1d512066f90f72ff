using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// A search results pane: the matching reports and panes. Its view model comes from MEF and is
    /// the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class SearchGroupEditProviderView : UserControl
    {
        [ImportingConstructor]
        public SearchGroupEditProviderView(SearchGroupEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
