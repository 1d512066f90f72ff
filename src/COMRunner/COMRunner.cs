using System;
using System.Runtime.InteropServices;
using AliasProjectManager;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner
{
    /// <summary>
    /// Handler of <see cref="IRunnerEvents.OnSaveAs"/>.
    /// </summary>
    public delegate void OnSaveAsDelegate(string filename, Style newStyle);

    /// <summary>
    /// The COM object a host creates to edit a style: it sets the properties, advises
    /// <see cref="IRunnerEvents"/> and calls <see cref="ShowModal"/>.
    /// </summary>
    [ComVisible(true), Guid("988236C6-717F-41C0-AD5B-194138547357")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IRunnerEvents))]
    public class COMRunner : IRunner
    {
        /// <summary>
        /// Raised when the user saves the style under a new name, before the file is written.
        /// </summary>
        public event OnSaveAsDelegate OnSaveAs;

        public string StyleTemplatePath { get; set; }
        public Style Style { get; set; }
        public int OwnerWindow { get; set; }
        public string NavigationHierarchyCustomizationFile { get; set; }
        public string HelpFileBasePath { get; set; }
        public string HelpFile { get; set; }
        public string PrintGuidesFile { get; set; }
        public bool ShowSaveAsMenuItem { get; set; }

        /// <summary>
        /// Shows the control panel over the style at <see cref="StyleTemplatePath"/> and returns
        /// when its window is closed. Must be called on an STA thread.
        /// </summary>
        public void ShowModal()
        {
            Shell.ShowModal(this);
        }

        /// <summary>
        /// Raises <see cref="OnSaveAs"/> with the style wrapped for the host.
        /// </summary>
        internal void RaiseSaveAs(string filename, ProjectManagerNet.StyleHandling.Style newStyle)
        {
            OnSaveAsDelegate handler = OnSaveAs;
            if (handler != null)
            {
                handler(filename, WrapStyle(newStyle));
            }
        }

        /// <summary>
        /// Hands the .NET style to the host's Project Manager, which wraps it in its own Style. The
        /// handle is not freed: the host's wrapper reaches the style through it.
        /// </summary>
        private static Style WrapStyle(ProjectManagerNet.StyleHandling.Style netStyle)
        {
            var projectManager = new ProjectManagerClass() as ProjectManager;
            GCHandle handle = GCHandle.Alloc(netStyle);
            return projectManager.GetStyleFromManagedObject(GCHandle.ToIntPtr(handle).ToInt32());
        }
    }
}
