using System.Runtime.InteropServices;
using AliasProjectManager;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner
{
    // We need to explicitly declare these interfaces as ComVisible even 
    // though they are accessible through the COMRunner class. This is
    // needed in order to export the class in the COMRunner.tlb
    [ComVisible(true), Guid("5FD1AD3C-8D59-4E2B-AA93-B321F6C09E98"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRunnerEvents
    {
        /// <summary>
        /// Dispatch ids are the COM contract; changing them breaks existing hosts.
        /// </summary>
        [DispId(1)]
        void OnSaveAs(string filename, Style newStyle);
    }

    /// <summary>
    /// The GUID identifies this interface to COM hosts and must stay fixed once published.
    /// </summary>
    [ComVisible(true), Guid("B26FBEC6-CDBE-4735-A511-449F35FFBA9D")]
    public interface IRunner
    {
        string StyleTemplatePath { get; set; }
        Style Style { get; set; }
        void ShowModal();
        /// <summary>
        /// Window handle of the host, passed as an integer over COM.
        /// </summary>
        int OwnerWindow { get; set; }
        string NavigationHierarchyCustomizationFile { get; set; }
        string HelpFileBasePath { get; set; }
        string HelpFile { get; set; }
        string PrintGuidesFile { get; set; }
        bool ShowSaveAsMenuItem { get; set; }
    }
}
