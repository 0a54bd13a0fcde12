using System;
using System.Data;

namespace SoldeVex.PriveBex.Common
{
	public static class JSONHelper
	{
		/// <summary>
		/// The column's value as text; "" for a missing row, a missing column or a NULL.
		/// </summary>
		public static string GetFieldValueAsString(DataRow row, string columnName)
		{
			if (row == null || columnName == null || !row.Table.Columns.Contains(columnName) || row.IsNull(columnName))
				return "";
			return Convert.ToString(row[columnName]);
		}
	}
}
