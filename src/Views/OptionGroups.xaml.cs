using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>The "Options" region's view for option and report groups: the option panes.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class OptionGroups : UserControl
    {
        [ImportingConstructor]
        public OptionGroups(OptionsGroupsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
