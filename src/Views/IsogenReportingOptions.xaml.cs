/*
 * MEF exports this view as NonShared, so each import gets a new control, bound to the
 * IsogenReportingOptionViewModel that the container passes to the importing constructor.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>The "Options" region's view for the ISOGEN reporting group.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class IsogenReportingOptions : UserControl
    {
        [ImportingConstructor]
        public IsogenReportingOptions(IsogenReportingOptionViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
