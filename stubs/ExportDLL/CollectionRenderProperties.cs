// Stand-in for the ExportDLL library, which no registry serves: it writes a DataTable as a real
// .xlsx file through the MiniExcel package.
using System.Data;
using MiniExcelLibs;

namespace www.serviciipeweb.ro.iafblog.ExportDLL
{
    public enum ExportToFormat
    {
        Excel
    }

    public class CollectionRenderProperties
    {
        /// <summary>
        /// Writes a header row of the column names and a row for each DataRow, overwriting the file.
        /// </summary>
        public static void ExportTo(DataTable dtSource, ExportToFormat exportFormat, string strFileName)
        {
            MiniExcel.SaveAs(strFileName, dtSource, overwriteFile: true);
        }
    }
}
