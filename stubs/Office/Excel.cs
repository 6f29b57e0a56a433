// Stand-in for Microsoft Excel's COM interop (Microsoft.Office.Interop.Excel): only the members the
// Previewer and the results page call. Excel is a host program that is not rebuilt. The class id of
// ApplicationClass is registered nowhere, so `new Application()` fails in the runtime's own
// CoCreateInstance with a COMException REGDB_E_CLASSNOTREG (0x80040154), as on a PC without
// Office, and the Previewer takes its not-available path.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Excel itself; creating it makes an ApplicationClass.
    /// </summary>
    [ComImport, Guid("41B2C4A3-D3D8-4A18-B7F1-E89E6557E2AF")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        bool DisplayAlerts { get; set; }

        bool Visible { get; set; }

        Workbooks Workbooks { get; }

        void Quit();
    }

    /// <summary>
    /// The COM class behind Application; its class id is not registered.
    /// </summary>
    [ComImport, Guid("07D79530-86F3-4004-807E-165197BCF7DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ApplicationClass
    {
    }

    /// <summary>
    /// The open workbooks. Open takes the file name; the caller passes Type.Missing for the
    /// fourteen other options.
    /// </summary>
    [ComImport, Guid("64FA126E-5E81-49E9-A653-2C27CCF7292A")]
    public interface Workbooks
    {
        Workbook Open(string Filename, object Option1, object Option2, object Option3, object Option4,
            object Option5, object Option6, object Option7, object Option8, object Option9, object Option10,
            object Option11, object Option12, object Option13, object Option14);
    }

    /// <summary>
    /// One workbook. ExportAsFixedFormat takes the format and the file name; the caller passes
    /// Type.Missing or false for the seven other options.
    /// </summary>
    [ComImport, Guid("9E18558B-A0C0-4974-A745-BE532AF0A455")]
    public interface Workbook
    {
        void ExportAsFixedFormat(XlFixedFormatType FormatType, object Filename, object Option1, object Option2,
            object Option3, object Option4, object Option5, object Option6, object Option7);

        void Close(object SaveChanges, object Filename, object Option);
    }

    /// <summary>
    /// Fixed formats the caller names.
    /// </summary>
    public enum XlFixedFormatType
    {
        xlTypeXPS
    }
}
