/*
 * Writes a DataTable to an old-format .xls workbook through NPOI: one sheet named after the table,
 * or Sheet1 when the table has no name. Row 0 holds the column names, and every cell value is
 * written as text.
 */
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace SoldeVex.PriveBex.Core.ExportImportExcel
{
	public class ExcelExport
	{
		/// <summary>Writes the table to an .xls file: a header row of the column names, then the rows.</summary>
		public void ExportDataTable(DataTable table, string path)
		{
			IWorkbook workbook = new HSSFWorkbook();
			ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "Sheet1" : table.TableName);
			IRow header = sheet.CreateRow(0);
			for (int c = 0; c < table.Columns.Count; c++)
				header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
			for (int r = 0; r < table.Rows.Count; r++)
			{
				IRow row = sheet.CreateRow(r + 1);
				for (int c = 0; c < table.Columns.Count; c++)
					row.CreateCell(c).SetCellValue(table.Rows[r].IsNull(c) ? "" : table.Rows[r][c].ToString());
			}
			// FileMode.Create replaces any existing file at path.
			using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
				workbook.Write(file);
		}
	}
}
