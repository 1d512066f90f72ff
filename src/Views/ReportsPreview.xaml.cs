using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>
    /// The "Preview" region's view for report groups: a tab per enabled report with its column
    /// layout (reordered by drag and drop) and the report text of the last sample run.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReportsPreview : UserControl
    {
        [ImportingConstructor]
        public ReportsPreview(ReportsPreviewViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
