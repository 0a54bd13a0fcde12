using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Data.Core
{
	/// <summary>
	/// The signed-in user of a session token (table SUSERSESSION); sign-in itself is not part of this library.
	/// </summary>
	public class UserData
	{
		public string UserID { get; set; }
		public string LangId { get; set; }

		/// <summary>The user of the token, or null for an unknown token.</summary>
		public static UserData GetByToken(string token)
		{
			List<WhereClause> where = new List<WhereClause> { new WhereClause { FieldName = "Token", Operator = WhereClauseOperator.Equal, TargetValue = token } };
			Dictionary<string, object> session = DatabaseFactory.Create().GetData("SUSERSESSION", where).FirstOrDefault();
			if (session == null)
				return null;
			return new UserData { UserID = session["UserID"].ToString(), LangId = session["LangId"].ToString() };
		}
	}
}
