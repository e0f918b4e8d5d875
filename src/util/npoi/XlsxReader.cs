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
            // The stream opens with default sharing and stays open for the reader's lifetime; it
            // is not disposed here. Only the first sheet is selected.
            var stream = new FileStream(file.FullName, FileMode.Open);
            book = new XSSFWorkbook(stream);
            sheet = book.GetSheetAt(0);
            sheetIndex = 0;
        }
    }
}
