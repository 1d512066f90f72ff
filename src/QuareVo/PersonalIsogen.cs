using System.Collections;
using System.Runtime.InteropServices;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.AliasSxS
{
    /// <summary>
    /// Embedded interop type of the drawing engine (coclass C28FF079-C962-4E41-95F1-7175DFE76350); the
    /// GUID, member order and dispatch ids must match the engine's type library.
    /// </summary>
    [ComImport]
    [Guid("356F1DD8-D9BF-4E94-8EEB-4BB71609F2E4")]
    [TypeIdentifier]
    public interface PersonalIsogen
    {
        /// <summary>Folder holding the project folders, ending with a separator.</summary>
        [DispId(1)]
        string RootDirectory { get; set; }

        [DispId(2)]
        string Project { get; set; }

        [DispId(3)]
        string Style { get; set; }

        /// <summary>Full path of the input file.</summary>
        [DispId(4)]
        string InputName { get; set; }

        /// <summary>Non-zero keeps the POD drawing file.</summary>
        [DispId(5)]
        int KeepPOD { get; set; }

        /// <summary>The licence handshake, made from the time GetHandshakeTime gives.</summary>
        [DispId(6)]
        string Handshake { get; set; }

        /// <summary>Error text of the last run; empty or "no errors" when it succeeded.</summary>
        [DispId(7)]
        string ErrorText { get; }

        /// <summary>The files of the last run, as <see cref="QuareVo.IOutputFile"/> items.</summary>
        [DispId(8)]
        IEnumerable OutputFiles { get; }

        /// <summary>Runs the engine; returns 0 on success.</summary>
        [DispId(9)]
        int Execute();

        [DispId(10)]
        void GetHandshakeTime(ref int year, ref int month, ref int day, ref int hour, ref int minute);
    }
}
