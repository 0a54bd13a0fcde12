using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
