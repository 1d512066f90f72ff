using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// The reports of the reports group, each enabled or disabled with its check box. The provider sets its DataContext.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReportTypesGepV : UserControl
    {
        public ReportTypesGepV()
        {
            InitializeComponent();
        }
    }
}
