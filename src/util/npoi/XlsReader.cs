using System.IO;
using NPOI.HSSF.UserModel;

namespace JalvaTor.Brivaria_certificate.util.npoi
{
    /// <summary>
    /// Загрузка данных из excel 97-2003 файла.
    /// </summary>
    public class XlsReader : AbstractReader
    {
        public XlsReader(FileInfo file)
        {
            if (!file.Exists)
            {
                throw new FileNotFoundException(file.FullName);
            }
            // The whole workbook is read here, so the file is closed again at once. Only the
            // first sheet is selected.
            using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                book = new HSSFWorkbook(stream);
            }
            sheet = book.GetSheetAt(0);
            sheetIndex = 0;
        }
    }
}
