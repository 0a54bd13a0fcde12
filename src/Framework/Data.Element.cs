using System;
using System.Collections.Generic;
using System.Data;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Data.Access;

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

		public DataTable GetDataFromExcel(string filePath, ref string error) { throw new NotImplementedException(); }
		public List<Dictionary<string, object>> ExtractMDDataFromDataRow(string tableName, DataRow row, Dictionary<string, object> param, Dictionary<string, object> columnType) { throw new NotImplementedException(); }
	}

	public class InsertData
	{
		private static readonly InsertData instance = new InsertData();
		public static InsertData Instance { get { return instance; } }

		public void SaveTableData(string tableName, List<Dictionary<string, object>> data, ActionSave action, bool forceAction, bool simulate, string token, ref SolreraMessage message) { throw new NotImplementedException(); }
		public void GetObjectChild(IDatabase db, List<Dictionary<string, object>> children, string a, string b, string c, ref List<Dictionary<string, string>> result, ref SolreraMessage message) { throw new NotImplementedException(); }
	}
}
