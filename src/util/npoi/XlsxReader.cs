using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace JalvaTor.Brivaria_certificate.util.npoi
{
    /// <summary>
    /// Загрузка данных из excel 2007 файла.
    /// </summary>
    public class XlsxReader : AbstractReader
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="file"> Экземпляр файла. </param>
        public XlsxReader(FileInfo file)
        {
            if (!file.Exists)
            {
                throw new FileNotFoundException(file.FullName);
            }
            // The whole workbook is read here, so the file is closed again at once. Only the
            // first sheet is selected.
            using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                book = new XSSFWorkbook(stream);
            }
            sheet = book.GetSheetAt(0);
            sheetIndex = 0;
        }
    }
}
