/*
 * Each MEF import creates a new MessageRibbon (NonShared), bound to the MessageRibbonViewModel
 * that the container injects through the importing constructor.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>The "MessageReporter" region's ribbon of reported messages.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class MessageRibbon : UserControl
    {
        [ImportingConstructor]
        public MessageRibbon(MessageRibbonViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
