using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Data.Access;
using NPOI.SS.UserModel;

namespace SoldeVex.PriveBex.Data.Element
{
	public enum ActionSave
	{
		New
	}

	public class GetData
	{
		private static readonly GetData instance = new GetData();
		public static GetData Instance { get { return instance; } }

		/// <summary>
		/// The first sheet of an Excel file as text columns named by its first row; null with error set
		/// when the file cannot be read.
		/// </summary>
		public DataTable GetDataFromExcel(string filePath, ref string error)
		{
			try
			{
				DataTable table = new DataTable();
				DataFormatter formatter = new DataFormatter();
				using (IWorkbook workbook = WorkbookFactory.Create(filePath, null, true))
				{
					ISheet sheet = workbook.GetSheetAt(0);
					IRow header = sheet.GetRow(sheet.FirstRowNum);
					for (int c = 0; c < header.LastCellNum; c++)
						table.Columns.Add(formatter.FormatCellValue(header.GetCell(c)), typeof(string));
					for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
					{
						IRow row = sheet.GetRow(r);
						if (row == null)
							continue;
						DataRow data = table.NewRow();
						for (int c = 0; c < table.Columns.Count; c++)
							data[c] = formatter.FormatCellValue(row.GetCell(c));
						table.Rows.Add(data);
					}
				}
				return table;
			}
			catch (Exception e)
			{
				error = e.Message;
				return null;
			}
		}

		/// <summary>
		/// The row's values for the columns of the table, as the one record to save. columnType keeps
		/// the table's columns from row to row; param receives this row's values.
		/// </summary>
		public List<Dictionary<string, object>> ExtractMDDataFromDataRow(string tableName, DataRow row, Dictionary<string, object> param, Dictionary<string, object> columnType)
		{
			if (columnType.Count == 0)
				foreach (TableStructure column in DatabaseFactory.Create().GetTableStructure(tableName))
					columnType[column.FieldName] = typeof(string).Name;
			foreach (string column in columnType.Keys.Where(row.Table.Columns.Contains))
				param[column] = row.IsNull(column) ? "" : row[column].ToString();
			return new List<Dictionary<string, object>> { new Dictionary<string, object>(param) };
		}
	}

	public class InsertData
	{
		private static readonly InsertData instance = new InsertData();
		public static InsertData Instance { get { return instance; } }

		/// <summary>
		/// Inserts the records into the table, unless simulate; a failure sets message id 000005 and the
		/// database's text, success leaves the message as it is.
		/// </summary>
		public void SaveTableData(string tableName, List<Dictionary<string, object>> data, ActionSave action, bool forceAction, bool simulate, string token, ref SolreraMessage message)
		{
			if (simulate)
				return;
			DbAccess access = DatabaseFactory.CreateAccess();
			foreach (Dictionary<string, object> record in data)
			{
				List<string> columns = record.Keys.ToList();
				DbParameter[] values = columns.Select((c, i) => new DbParameter { Name = "@p" + i, Value = record[c] }).ToArray();
				DbParameter[] output = new DbParameter[0];
				string error = "";
				string sql = "INSERT INTO " + SqlDatabase.QuoteName(tableName) + " (" + string.Join(", ", columns.Select(SqlDatabase.QuoteName))
					+ ") VALUES (" + string.Join(", ", values.Select(v => v.Name)) + ")";
				access.ExecuteToDictionary(values, ref output, sql, ref error);
				if (error != "")
				{
					message.id = "000005";
					message.text = error;
					return;
				}
			}
		}
		/// <summary>
		/// Adds one entry (ObjectID, ObjectClass) per object below the given direction-"A" relationship
		/// rows, walking down recursively; keyDate, relationshipType and relationshipClass narrow the
		/// walk when not empty. A database error sets the message to an error.
		/// </summary>
		public void GetObjectChild(IDatabase db, List<Dictionary<string, object>> children, string keyDate, string relationshipType, string relationshipClass, ref List<Dictionary<string, string>> result, ref SolreraMessage message)
		{
			try
			{
				foreach (Dictionary<string, object> child in children)
				{
					string objectID = child["RelationshipObject"].ToString();
					string objectClass = child["RelationshipClass"].ToString();
					result.Add(new Dictionary<string, string> { { "ObjectID", objectID }, { "ObjectClass", objectClass } });
					List<WhereClause> where = new List<WhereClause>
					{
						new WhereClause { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = objectID },
						new WhereClause { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = objectClass },
						new WhereClause { FieldName = "RelationshipDirectory", Operator = WhereClauseOperator.Equal, TargetValue = "A" }
					};
					if (keyDate != "")
					{
						where.Add(new WhereClause { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = keyDate });
						where.Add(new WhereClause { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = keyDate });
					}
					if (relationshipType != "")
						where.Add(new WhereClause { FieldName = "RelationshipType", Operator = WhereClauseOperator.Equal, TargetValue = relationshipType });
					if (relationshipClass != "")
						where.Add(new WhereClause { FieldName = "RelationshipClass", Operator = WhereClauseOperator.Equal, TargetValue = relationshipClass });
					GetObjectChild(db, db.GetData("PHROM0002", where).ToList(), keyDate, relationshipType, relationshipClass, ref result, ref message);
				}
			}
			catch (DataException e)
			{
				message.type = MessageType.MsgError;
				message.text = e.Message;
			}
		}
	}
}
