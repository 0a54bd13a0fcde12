/*
 * Holds the result and message types that business calls return, and looks up message texts in
 * SMESSAGE by id and language. Get takes the first matching row and falls back to the id itself as
 * the text. GetMessageWithParam builds on Get to fill one placeholder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Core.Application.Message
{
	public enum MessageType
	{
		MsgError,
		MsgWarning
	}

	public class SolreraMessage
	{
		public string id { get; set; }
		public string text { get; set; }
		public MessageType type { get; set; }
	}

	public class SolreraResult
	{
		public bool success { get; set; }
		/// <summary>
		/// Starts non-null, so callers can set id and text without creating a message first.
		/// </summary>
		public SolreraMessage message { get; set; } = new SolreraMessage();
		public object data { get; set; }
		public int totalRecords { get; set; }
	}

	public class UploadResult
	{
		public ArrayList data { get; set; }
		public int totalError { get; set; }
		public int totalSucces { get; set; }
		public int totalWarning { get; set; }
		public SolreraMessage message { get; set; }
	}

	/// <summary>
	/// Message texts by id and language (table SMESSAGE); an unknown id gives the id as its text.
	/// </summary>
	public static class GetMessage
	{
		public static SolreraMessage Get(string messageCode, string langId)
		{
			List<WhereClause> where = new List<WhereClause>
			{
				new WhereClause { FieldName = "MessageID", Operator = WhereClauseOperator.Equal, TargetValue = messageCode },
				new WhereClause { FieldName = "LangId", Operator = WhereClauseOperator.Equal, TargetValue = langId }
			};
			Dictionary<string, object> row = DatabaseFactory.Create().GetData("SMESSAGE", where).FirstOrDefault();
			// type is never set here, so it keeps the default MsgError, the enum's first member.
			return new SolreraMessage { id = messageCode, text = row == null ? messageCode : row["MessageText"].ToString() };
		}

		/// <summary>The message with its "{0}" replaced by param.</summary>
		public static SolreraMessage GetMessageWithParam(string messageCode, string langId, string param)
		{
			SolreraMessage message = Get(messageCode, langId);
			// Replace swaps every "{0}", not only the first; e.g. text "Unit {0} not found" with
			// param "U1" gives "Unit U1 not found".
			message.text = message.text.Replace("{0}", param);
			return message;
		}
	}
}
