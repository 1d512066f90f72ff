// Stand-in for the host's AliasProjectManager COM type library (the Project Manager API): written from
// this project's callers (src/COMRunner/IRunner.cs, src/ViewModels/SettingsViewModel.cs).
using System.Runtime.InteropServices;

namespace AliasProjectManager
{
    /// <summary>
    /// A style of the Project Manager, as handed between the host and its tools.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E4B2A61-8C1F-4D7A-9B52-6A0F1C2D3E41")]
    public interface Style
    {
    }

    /// <summary>
    /// The Project Manager.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E4B2A62-8C1F-4D7A-9B52-6A0F1C2D3E41")]
    public interface ProjectManager
    {
        /// <summary>
        /// Wraps the managed style object behind a GCHandle (passed as its 32-bit value) in a Style.
        /// </summary>
        Style GetStyleFromManagedObject(int gcHandle);
    }

    [ComVisible(true)]
    [Guid("3E4B2A63-8C1F-4D7A-9B52-6A0F1C2D3E41")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ProjectManagerClass : ProjectManager
    {
        public Style GetStyleFromManagedObject(int gcHandle)
        {
            object target = GCHandle.FromIntPtr(new System.IntPtr(gcHandle)).Target;
            return new ManagedStyle(target);
        }

        /// <summary>
        /// A Style over a managed style object; it keeps the object so the wrapper stays usable
        /// after the caller frees its handle.
        /// </summary>
        private sealed class ManagedStyle : Style
        {
            private readonly object _managedStyle;

            public ManagedStyle(object managedStyle)
            {
                _managedStyle = managedStyle;
            }
        }
    }
}
