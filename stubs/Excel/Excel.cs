// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): only the types and members
// that SkylineXLButton calls. Excel is a host program and Mono has no COM, so nothing implements them.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlWindowState { xlMaximized, xlMinimized, xlNormal }

    public enum XlSaveAsAccessMode { xlNoChange, xlShared, xlExclusive }

    public interface Application
    {
        bool Visible { get; set; }
        XlWindowState WindowState { get; set; }
        Workbooks Workbooks { get; }
    }

    public interface Workbooks
    {
        Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        Application Application { get; }
        Sheets Worksheets { get; }
        Sheets Sheets { get; }
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
    }

    public interface Sheets
    {
        Worksheet this[object Index] { get; }
        Worksheet Add(object Before, object After, object Count, object Type);
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        void Unprotect(object Password);
        void Activate();
    }

    public interface Worksheet : _Worksheet
    {
    }

    public interface Range
    {
        object this[object RowIndex, object ColumnIndex] { get; set; }
        Range get_Range(object Cell1, object Cell2);
        object ClearContents();
    }
}
