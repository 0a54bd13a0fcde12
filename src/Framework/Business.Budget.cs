/*
 * Counts man-power planning rows of an org object on a key date from relationship rows in
 * PHROM0002. MPPHeadCount and MPPVacant both fetch the object's positions valid on the date. They
 * then run one holder query per position and split the positions by whether any holder row comes
 * back, so the two lists together hold every position exactly once. MPPDraftVacant reads
 * PHRBUMPPADDVACANCY directly. Every read goes through the one IDatabase that the instance
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Business.Budget
{
	/// <summary>
	/// Man-power planning figures of an org object on a date (empty: today); the callers count the rows.
	/// </summary>
	public class MPP
	{
		private readonly IDatabase db = DatabaseFactory.Create();

		/// <summary>The positions of the object that have a holder on the date.</summary>
		public IEnumerable<Dictionary<string, object>> MPPHeadCount(string keyDate, string objectClass, string objectID)
		{
			string date = Date(keyDate);
			// Example: a unit with positions P1 and P2, where only P1 has an employee row valid on
			// the date, gives [P1] here and [P2] from MPPVacant. ToList runs all the holder
			// queries now rather than on a later enumeration.
			return Positions(date, objectClass, objectID).Where(p => Holders(date, p["RelationshipObject"]).Any()).ToList();
		}

		/// <summary>The positions of the object that have no holder on the date.</summary>
		public IEnumerable<Dictionary<string, object>> MPPVacant(string keyDate, string objectClass, string objectID)
		{
			string date = Date(keyDate);
			return Positions(date, objectClass, objectID).Where(p => !Holders(date, p["RelationshipObject"]).Any()).ToList();
		}

		/// <summary>The additional (draft) vacancies planned for the object.</summary>
		public IEnumerable<Dictionary<string, object>> MPPDraftVacant(string keyDate, string objectClass, string objectID)
		{
			// Filtered only by Organization, so keyDate and objectClass do not narrow these rows.
			List<WhereClause> where = new List<WhereClause> { new WhereClause { FieldName = "Organization", Operator = WhereClauseOperator.Equal, TargetValue = objectID } };
			return db.GetData("PHRBUMPPADDVACANCY", where);
		}

		private IEnumerable<Dictionary<string, object>> Positions(string date, string objectClass, string objectID)
		{
			return Related(date, objectClass, objectID, "P");
		}

		private IEnumerable<Dictionary<string, object>> Holders(string date, object positionID)
		{
			return Related(date, "P", positionID, "E");
		}

		/// <summary>
		/// Both date bounds are inclusive, and yyyyMMdd text sorts in date order, so a relationship
		/// that ends on the key date still counts.
		/// </summary>
		private IEnumerable<Dictionary<string, object>> Related(string date, string objectClass, object objectID, string relatedClass)
		{
			List<WhereClause> where = new List<WhereClause>
			{
				new WhereClause { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = objectID },
				new WhereClause { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = objectClass },
				new WhereClause { FieldName = "RelationshipDirectory", Operator = WhereClauseOperator.Equal, TargetValue = "A" },
				new WhereClause { FieldName = "RelationshipClass", Operator = WhereClauseOperator.Equal, TargetValue = relatedClass },
				new WhereClause { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = date },
				new WhereClause { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = date }
			};
			return db.GetData("PHROM0002", where);
		}

		private static string Date(string keyDate)
		{
			return string.IsNullOrEmpty(keyDate) ? DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now) : keyDate;
		}
	}
}
