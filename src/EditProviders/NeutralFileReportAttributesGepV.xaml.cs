using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// The attributes a neutral file report can hold; checking one adds it to the report. The provider sets its DataContext.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NeutralFileReportAttributesGepV : UserControl
    {
        public NeutralFileReportAttributesGepV()
        {
            InitializeComponent();
        }
    }
}
