using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>
    /// The "Content" region's page for a selected group: the group bar and the "Preview" and
    /// "Options" regions. Shared, so the two regions are hosted once.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal partial class Content : UserControl
    {
        [ImportingConstructor]
        public Content(OptionsPanelViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
