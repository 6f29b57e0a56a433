// Stand-in for Microsoft Word's COM interop (Microsoft.Office.Interop.Word): only the members the
// Previewer calls. Word is a host program that is not rebuilt. The class id of ApplicationClass is
// registered nowhere, so `new Application()` fails in the runtime's own CoCreateInstance with a
// COMException REGDB_E_CLASSNOTREG (0x80040154), as on a PC without Office, and the Previewer
// takes its not-available path. The interfaces are [ComImport] so that callers may leave out `ref`,
// as with any COM interop assembly.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word itself; creating it makes an ApplicationClass.
    /// </summary>
    [ComImport, Guid("16637537-36AB-4C3D-A3A2-FAD7E0DDFD57")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        Documents Documents { get; }

        _Document ActiveDocument { get; }

        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>
    /// The COM class behind Application; its class id is not registered.
    /// </summary>
    [ComImport, Guid("4FF85685-40E0-463E-85B2-28FC25323AC2")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ApplicationClass
    {
    }

    /// <summary>
    /// The open documents.
    /// </summary>
    [ComImport, Guid("375355DA-446D-461B-983F-B1B4D1138607")]
    public interface Documents
    {
        _Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible);
    }

    /// <summary>
    /// One document. SaveAs takes the file name and format; the caller passes Type.Missing for
    /// the fourteen other options.
    /// </summary>
    [ComImport, Guid("080DF383-47FC-4451-ADBE-BA86DB32036A")]
    public interface _Document
    {
        void SaveAs(ref object FileName, ref object FileFormat, ref object Option1, ref object Option2,
            ref object Option3, ref object Option4, ref object Option5, ref object Option6, ref object Option7,
            ref object Option8, ref object Option9, ref object Option10, ref object Option11, ref object Option12,
            ref object Option13, ref object Option14);
    }

    /// <summary>
    /// Save formats the caller names.
    /// </summary>
    public enum WdSaveFormat
    {
        wdFormatXPS
    }

    /// <summary>
    /// Save options the caller names.
    /// </summary>
    public enum WdSaveOptions
    {
        wdDoNotSaveChanges
    }
}
