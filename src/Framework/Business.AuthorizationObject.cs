using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Business.AuthorizationObject
{
	public class AuthObject
	{
		/// <summary>
		/// The authorisation values (ObjectClass, FieldName, Value) of the token's user for the menu
		/// (table SUSERAUTH); none for an unknown token.
		/// </summary>
		public List<Dictionary<string, object>> ListObjectAuth(string menuID, string token)
		{
			UserData user = UserData.GetByToken(token);
			if (user == null)
				return new List<Dictionary<string, object>>();
			List<WhereClause> where = new List<WhereClause>
			{
				new WhereClause { FieldName = "UserID", Operator = WhereClauseOperator.Equal, TargetValue = user.UserID },
				new WhereClause { FieldName = "MenuID", Operator = WhereClauseOperator.Equal, TargetValue = menuID }
			};
			return DatabaseFactory.Create().GetData("SUSERAUTH", where).ToList();
		}
	}
}
