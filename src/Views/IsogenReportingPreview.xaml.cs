/*
 * A NonShared MEF export: every import creates a fresh control whose DataContext is the
 * IsogenReportingViewModel the container supplies through the importing constructor.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>The "Preview" region's view for the ISOGEN reporting group.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class IsogenReportingPreview : UserControl
    {
        [ImportingConstructor]
        public IsogenReportingPreview(IsogenReportingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
