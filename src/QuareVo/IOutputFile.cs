/*
 * COM interop view of an output file exposing string Name and Type, each marshalled as a BSTR and
 * reached by dispatch IDs 2 and 3.
 */
using System.Runtime.InteropServices;

namespace QuareVo
{
    [ComImport]
    [Guid("7D0F4F21-784D-49FF-9FCC-B44F8B82FB3F")]
    [TypeIdentifier]
    public interface IOutputFile
    {
        [DispId(2)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(2)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(2)] set; }

        [DispId(3)]
        string Type { [return: MarshalAs(UnmanagedType.BStr)] [DispId(3)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(3)] set; }
    }
}
