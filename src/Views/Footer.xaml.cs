using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>
    /// The "Footer" region: drawing setup tool, Save and Exit. The view model comes from MEF,
    /// which also fills its GlobalCommands import.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class Footer : UserControl
    {
        [ImportingConstructor]
        public Footer(FooterViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
