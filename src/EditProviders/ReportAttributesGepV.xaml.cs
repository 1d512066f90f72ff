/*
 * WPF user control exported through MEF as non-shared, so each import gets its own new instance
 * built from its XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Interaction logic for ReportAttributesGepV.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class ReportAttributesGepV : UserControl
    {
        public ReportAttributesGepV()
        {
            // Loads the paired XAML; without this call the control has no content.
            InitializeComponent();
        }
    }
}
