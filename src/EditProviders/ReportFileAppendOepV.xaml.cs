using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Whether a report run appends to the report file or overwrites it. The provider sets its DataContext.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReportFileAppendOepV : UserControl
    {
        public ReportFileAppendOepV()
        {
            InitializeComponent();
        }
    }
}
