using System.ComponentModel.Composition;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// The attributes a neutral file report can hold; checking one adds it to the report. Both view
    /// models share ReportAttributesGepVmBase, so the layout is ReportAttributesGepV's. The provider
    /// sets its DataContext.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NeutralFileReportAttributesGepV : ReportAttributesGepV
    {
    }
}
