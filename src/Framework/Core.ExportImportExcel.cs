using System;
using System.Data;

namespace SoldeVex.PriveBex.Core.ExportImportExcel
{
	public class ExcelExport
	{
		public void ExportDataTable(DataTable table, string path) { throw new NotImplementedException(); }
	}
}
