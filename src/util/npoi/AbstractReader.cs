using NPOI.SS.UserModel;

namespace JalvaTor.Brivaria_certificate.util.npoi
{
    /// <summary>
    /// Base of the Excel readers: the open workbook and the sheet being read.
    /// </summary>
    public abstract class AbstractReader
    {
        protected IWorkbook book;
        protected ISheet sheet;
        protected int sheetIndex;
    }
}
