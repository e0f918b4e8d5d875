using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Every row of the sheet, as the text of its first columnCount cells as Excel shows it.
        /// A missing row or cell gives empty text; a cell that holds or evaluates to an error, or
        /// whose formula cannot be evaluated, gives null.
        /// </summary>
        public IList<string[]> ReadRows(int columnCount)
        {
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
            List<string[]> rows = new List<string[]>();
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                string[] values = new string[columnCount];
                for (int c = 0; c < columnCount; c++)
                {
                    ICell cell = row == null ? null : row.GetCell(c);
                    try
                    {
                        CellValue value = cell == null ? null : evaluator.Evaluate(cell);
                        values[c] = value != null && value.CellType == CellType.Error ? null : formatter.FormatCellValue(cell, evaluator).Trim();
                    }
                    catch (Exception)
                    {
                        values[c] = null;
                    }
                }
                rows.Add(values);
            }
            return rows;
        }
    }
}
