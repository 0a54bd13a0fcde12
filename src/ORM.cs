/*
 * Reads HR and organization-model rows through one IDatabase handle and turns each row into a
 * typed record whose fields are all strings. Every query method builds a list of WhereClause
 * conditions and passes it with a table name to db.GetData. It then copies named columns from each
 * returned dictionary with ToString, so each method returns a new list that is empty, not null,
 * when nothing matches. Date-bounded lookups keep rows whose StartDate is at or before the given
 * value and whose EndDate is at or after it. The shorter overloads delegate with empty strings,
 * which the longer ones treat as "no filter on this column". GetOrmRelationship, asked for the
 * related class "E", also reads the general-parameter and assignment tables to drop employees with
 * a current terminate or pension movement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Framework
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Core.Util;

namespace SoldeVex.PriveBex.Business.ORM
{
	/// <summary>
	/// Business Object model untuk ORM.
	/// </summary>
	public partial class ORM
	{
		/// <summary>
		/// Database handle used by every query method of this instance; it is set once in the
		/// constructor and not reassigned anywhere in this class.
		/// </summary>
		private IDatabase db;
		/// <summary>
		/// Backing field for Instance; it stays null until Instance is first read.
		/// </summary>
		private static ORM instance;
		/// <summary>
		/// Creates the ORM on the first read and hands back that same object on every later read,
		/// so code going through Instance shares one db handle.
		/// </summary>
		public static ORM Instance { 
			get
			{
				if (instance == null)
					instance = new ORM();
				
				return instance;
			}
		}


		/// <summary>
		/// Calls DatabaseFactory.Create once; every query this instance runs then goes through that
		/// handle, whether the instance came from Instance or from a direct new.
		/// </summary>
		public ORM()
        {
			db = DatabaseFactory.Create();
        }


		/// <summary>
		/// select table phr.pcmepgenparam ( GENERAL PARAMETER )
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		public List<PCMEPGENPARAM> GetPCMEPGENPARAM(string param)
		{
			// The list is created before the query, so a call that finds no rows still returns an
			// empty list to the caller.
			List<PCMEPGENPARAM> oReturn = new List<PCMEPGENPARAM>();

			// The Parameter condition is always added, even when param is null or empty, so the
			// value is sent as given rather than skipped as the optional filters elsewhere in this
			// class are.
			List<WhereClause> listWhere = new List<WhereClause>();
			listWhere.Add( new WhereClause()
			{
				FieldName = "Parameter",
				Operator = WhereClauseOperator.Equal,
				TargetValue = param,
			});

            // No StartDate/EndDate window is applied here, so every row for the parameter comes
            // back whatever its validity period.
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PCMEPGENPARAM", listWhere);
			// Skipping the loop on an empty result gives the same empty list the loop would. Each
			// returned row must carry every key read below, because the Dictionary indexer throws
			// KeyNotFoundException for a missing key.
			if (hasil.Count()>0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					PCMEPGENPARAM item = new PCMEPGENPARAM();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.Parameter= kolom["Parameter"].ToString();
					item.Sequence =kolom["Sequence"].ToString();
					item.Module = kolom["Module"].ToString();
					item.Operator1 = kolom["Operator1"].ToString();
					item.Value1 = kolom["Value1"].ToString();
					item.Operator2 = kolom["Operator2"].ToString();
					item.Value2 = kolom["Value2"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select ( class abbreviation table ORM )
		/// </summary>
		/// <param name="ObjectClass"></param>
		/// <returns></returns>
		public List<Phrcm0001> GetPhrcm0001(string ObjectClass)
		{
			List<Phrcm0001> oReturn = new List<Phrcm0001>();

			List<WhereClause> listWhere = new List<WhereClause>();
			// The ObjectClass condition is added only for a non-empty value; null or "" leaves the
			// list empty, and GetData is then called with no conditions on PCMEPORMOBJ.
			if (!string.IsNullOrEmpty(ObjectClass))
			{
				listWhere.Add(new WhereClause()
				{
					FieldName = "ObjectClass",
					Operator = WhereClauseOperator.Equal,
					TargetValue = ObjectClass,
				});
			}
			IEnumerable<Dictionary<string, object>> hasil = db.GetData("PCMEPORMOBJ", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					Phrcm0001 item = new Phrcm0001();
					item.ObjectClass = kolom["ObjectClass"].ToString();
					item.ObjectClassDescription = kolom["ObjectClassDescription"].ToString();
					item.TimeConstraint = kolom["TimeConstraint"].ToString();
					item.GenerateIDFunction = kolom["GenerateIDFunction"].ToString();
					item.LastID = kolom["LastID"].ToString();
					item.IconHead = kolom["IconHead"].ToString();
					item.Icon = kolom["Icon"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select ( class abbreviation table ORM)
		/// </summary>
		/// <returns></returns>
		public List<Phrcm0001> GetPhrcm0001()
		{
			// Passes "" so the overload above adds no ObjectClass condition.
			return GetPhrcm0001("");
		}

		/// <summary>
		/// select ( relation abbreviation table ORM)
		/// </summary>
		/// <returns></returns>
		public List<Phrcm0003> GetPhrcm0003()
		{
			List<Phrcm0003> oReturn = new List<Phrcm0003>();

			// No condition is ever added to this list, so the relation table is read without
			// filters.
			List<WhereClause> listWhere = new List<WhereClause>();
			IEnumerable<Dictionary<string, object>> hasil = db.GetData("PCMEPORMOBJREL", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					Phrcm0003 item = new Phrcm0003();
					item.ObjectClass = kolom["ObjectClass"].ToString();
					item.RelationType= kolom["RelationType"].ToString();
					item.RelationObjectClass = kolom["RelationObjectClass"].ToString();
					item.ATimeConstraint = kolom["ATimeConstraint"].ToString();
					item.BTimeConstraint = kolom["BTimeConstraint"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select master data employee master ( master data - employee table )
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public List<PHRPA0001> GetPHRPA0001(string now)
		{
			List<PHRPA0001> oReturn = new List<PHRPA0001>();

			List<WhereClause> listWhere = new List<WhereClause>();
			// StartDate ≤ now and EndDate ≥ now together keep only rows valid on now. For example,
			// with now = D, a row running from before D to after D is kept, and a row whose
			// EndDate falls before D is dropped. Both conditions are added unconditionally, even
			// for an empty now.
			listWhere.Add(new WhereClause()
			{
				FieldName = "StartDate",
				Operator = WhereClauseOperator.LessThanOrEqual,
				TargetValue = now,
			});
			listWhere.Add(new WhereClause()
			{
				FieldName = "EndDate",
				Operator = WhereClauseOperator.GreatThanOrEqual,
				TargetValue = now,
			});
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHRPA0001", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					PHRPA0001 item = new PHRPA0001();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.EmployeeID= kolom["EmployeeID"].ToString();
					item.FullName =kolom["FullName"].ToString();
					item.NickName = kolom["NickName"].ToString();
					item.ExternalID = kolom["ExternalID"].ToString();
					item.FirstTitle = kolom["FirstTitle"].ToString();
					item.LastTitle = kolom["LastTitle"].ToString();
					item.Gender = kolom["Gender"].ToString();
					item.BirthDate = kolom["BirthDate"].ToString();
					item.BirthPlace = kolom["BirthPlace"].ToString();
					item.Nationality = kolom["Nationality"].ToString();
					item.Ethnic = kolom["Ethnic"].ToString();
					item.Religion = kolom["Religion"].ToString();
					item.MaritalStatus = kolom["MaritalStatus"].ToString();
					item.MaritalStatusSince = kolom["MaritalStatusSince"].ToString();
					item.NumberOfChildren = kolom["NumberOfChildren"].ToString();
					item.IDCard = kolom["IDCard"].ToString();
					item.Picture = kolom["Picture"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select master data employee assignment ( master data - hr movement table )
		/// </summary>
		/// <param name="now"></param>
		/// <param name="ObjectId"></param>
		/// <returns></returns>
		public List<PHRPA0002> GetPHRPA0002(string now, string ObjectId)
		{
			List<PHRPA0002> oReturn = new List<PHRPA0002>();

			List<WhereClause> listWhere = new List<WhereClause>();
			// ObjectId is matched against the Position column, not EmployeeID, so a value returns
			// the current assignments held in that position. An empty value skips the condition,
			// and every assignment valid on now is returned.
			if (!string.IsNullOrEmpty(ObjectId))
			{
				listWhere.Add(new WhereClause()
				{
					FieldName = "Position",
					Operator = WhereClauseOperator.Equal,
					TargetValue = ObjectId,
				});
			}
			listWhere.Add(new WhereClause()
			{
				FieldName = "StartDate",
				Operator = WhereClauseOperator.LessThanOrEqual,
				TargetValue = now,
			});
			listWhere.Add(new WhereClause()
			{
				FieldName = "EndDate",
				Operator = WhereClauseOperator.GreatThanOrEqual,
				TargetValue = now,
			});
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHRPA0002", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					PHRPA0002 item = new PHRPA0002();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.EmployeeID= kolom["EmployeeID"].ToString();
					item.MovementType = kolom["MovementType"].ToString();
					item.MovementReason = kolom["MovementReason"].ToString();
					item.CompanyID = kolom["CompanyID"].ToString();
					item.CostCenter = kolom["CostCenter"].ToString();
					item.EmployeeArea = kolom["EmployeeArea"].ToString();
					item.EmployeeOffice = kolom["EmployeeOffice"].ToString();
					item.EmployeeStatus = kolom["EmployeeStatus"].ToString();
					item.EmployeeType = kolom["EmployeeType"].ToString();
					item.EmployeeSubType = kolom["EmployeeSubType"].ToString();
					item.PayrollGroup = kolom["PayrollGroup"].ToString();
					item.Organization = kolom["Organization"].ToString();
					item.Position = kolom["Position"].ToString();
					item.Job = kolom["Job"].ToString();
					item.SuratPerintahKerja = kolom["SuratPerintahKerja"].ToString();
					item.SuratKerja = kolom["SuratKerja"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

        public List<RelStructurePath> GetRelStructurePath(string rel_structure_code)
        {
            List<RelStructurePath> oReturn = new List<RelStructurePath>();

            List<WhereClause> listWhere = new List<WhereClause>();
            // The structure code is always sent as a condition, even when it is empty.
            listWhere.Add(new WhereClause()
            {
                FieldName = "RelationStructureCode",
                Operator = WhereClauseOperator.Equal,
                TargetValue = rel_structure_code,
            });
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PCMEPORMRELSTRPAT", listWhere);
            if (hasil.Count() > 0)
            {
                foreach (Dictionary<string, object> kolom in hasil)
                {
                    RelStructurePath item = new RelStructurePath();
                    item.RelationStructureCode = kolom["RelationStructureCode"].ToString();
                    item.ObjectClass = kolom["ObjectClass"].ToString();
                    // This table's column is named RelationDirectory, while the relationship table
                    // read by GetOrmRelationship names it RelationshipDirectory.
                    item.RelationDirectory = kolom["RelationDirectory"].ToString();
                    item.RelationType = kolom["RelationType"].ToString();
                    item.RelationObjectClass = kolom["RelationObjectClass"].ToString();
                    item.Notes = kolom["Notes"].ToString();
                    item.CreateBy = kolom["CreateBy"].ToString();
                    item.CreateDate = kolom["CreateDate"].ToString();
                    item.ChangeBy = kolom["ChangeBy"].ToString();
                    item.ChangeDate = kolom["ChangeDate"].ToString();
                    oReturn.Add(item);
                }
            }
            return oReturn;
        }

		/// <summary>
		/// select master data assignment ( master data - relationship table )
		/// </summary>
		/// <param name="now"></param>
		/// <param name="ObjectClass"></param>
		/// <param name="RelationDirectory"></param>
		/// <param name="RelationType"></param>
		/// <param name="RelationObjectClass"></param>
		/// <returns></returns>
		public List<OrmRelationship> GetOrmRelationship(string now, string ObjectClass, string RelationDirectory, string RelationType, string RelationObjectClass)
		{
			List<OrmRelationship> oReturn = new List<OrmRelationship>();
			List<WhereClause> listWhere = new List<WhereClause>();

			// Flag for the row being read: "1" keeps it and "0" drops it. Only the class-"E"
			// checks below ever set it to "0".
			string termination = "1";
			// Today's date from DateConverter is used only as the fallback for an empty now.
			// Calling with no date therefore reads relationships valid today rather than all
			// periods, unlike GetMdOrmObject, which drops the date window for an empty now.
			string date8now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
			if (string.IsNullOrEmpty(now))
			{
				now = date8now;
			}
			if (!string.IsNullOrEmpty(ObjectClass))
			{
				listWhere.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = ObjectClass });
			}
			if (!string.IsNullOrEmpty(RelationDirectory))
			{
				// The RelationDirectory argument is matched against the RelationshipDirectory
				// column.
				listWhere.Add(new WhereClause() { FieldName = "RelationshipDirectory", Operator = WhereClauseOperator.Equal, TargetValue = RelationDirectory });
			}
			if (!string.IsNullOrEmpty(RelationType))
			{
				listWhere.Add(new WhereClause() { FieldName = "RelationshipType", Operator = WhereClauseOperator.Equal, TargetValue = RelationType });
			}
			if (!string.IsNullOrEmpty(RelationObjectClass))
			{
				// The RelationObjectClass argument is matched against the RelationshipClass
				// column, and the same argument later decides whether the employee checks run.
				listWhere.Add(new WhereClause() { FieldName = "RelationshipClass", Operator = WhereClauseOperator.Equal, TargetValue = RelationObjectClass });
			}
			// After the fallback above, the window is added unless the converter itself returned
			// an empty string.
			if (!string.IsNullOrEmpty(now))
			{
				listWhere.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = now });
				listWhere.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreatThanOrEqual, TargetValue = now });
			}
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHROM0002", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
				// Reset for every row so that a "0" set for one dropped employee does not also
				// drop the rows after it.
				termination = "1";
				// The termination and pension checks run only when the related class is exactly
				// "E", and they look at the RelationshipObject of each row; the outcome keeps or
				// drops the rows of that employee only.
				if ( RelationObjectClass == "E")
				{
					// filter by termination
					listWhere.Clear();
					// The list was just cleared, so this lookup carries only the parameter name
					// and none of the relationship filters. Each row then costs two to four extra
					// GetData calls: the terminate parameter, the terminate assignment lookup,
					// and, only when that finds nothing, the pension parameter and the pension
					// assignment lookup.
					listWhere.Add(new WhereClause()
					{
						FieldName = "Parameter",
						Operator = WhereClauseOperator.Equal,
						TargetValue = "HR_MOV_TYPE_TERMINATE",
					});
					// Without an HR_MOV_TYPE_TERMINATE parameter row the movement type is null, no
					// assignment matches it and only the pension check applies; the parameter is
					// matched on its name only, with no date window.
					Dictionary<string, object> kolomterm = db.GetData("PCMEPGENPARAM", listWhere).FirstOrDefault();
					string mov_typeterm = kolomterm?["Value1"].ToString();
					listWhere.Clear();
					// RelationshipObject is passed on as the raw object, so the assignment lookup
					// matches the same value stored on the relationship row.
					object EmployeeID = kolom["RelationshipObject"];
					listWhere.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
					// The same now window as the main query applies, so only a terminate
					// assignment valid on now counts. One whose EndDate falls before now leaves
					// the row in place.
					listWhere.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = now });
					listWhere.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreatThanOrEqual, TargetValue = now });
					listWhere.Add(new WhereClause() { FieldName = "MovementType", Operator = WhereClauseOperator.Equal, TargetValue = mov_typeterm });
                    IEnumerable<Dictionary<string, object>> hasilterm = db.GetData("PHRPA0002", listWhere);
					// Any matching assignment row sets termination to "0", which drops this row.
					if ( hasilterm.Count()!=0 )
					{
						termination = "0";
					}
					else
					{
						// filter by pension
						listWhere.Clear();
						// The pension check runs only when no current terminate assignment was
						// found. A row dropped for termination skips these two extra queries.
						listWhere.Add(new WhereClause()
						{
							FieldName = "Parameter",
							Operator = WhereClauseOperator.Equal,
							TargetValue = "HR_MOV_TYPE_PENSION",
						});
                        IEnumerable<Dictionary<string, object>> hasilpens = db.GetData("PCMEPGENPARAM", listWhere);
						listWhere.Clear();
						// Without an HR_MOV_TYPE_PENSION parameter row this block is skipped, and
						// the row is kept unless the terminate check already dropped it.
						if (hasilpens.Count() > 0)
						{
							// When several pension parameter rows exist, only the first one's
							// Value1 is used as the movement type.
							Dictionary<string, object> kolompens = hasilpens.FirstOrDefault();
							string mov_typepens = kolompens["Value1"].ToString();
							listWhere.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
							listWhere.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = now });
							listWhere.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreatThanOrEqual, TargetValue = now });
							listWhere.Add(new WhereClause() { FieldName = "MovementType", Operator = WhereClauseOperator.Equal, TargetValue = mov_typepens });
							// hasilterm is reused here; any assignment of the pension type valid
							// on now drops the row, just as a terminate assignment does.
							hasilterm = db.GetData("PHRPA0002", listWhere);
							if (hasilterm.Count() != 0)
							{
								termination = "0";
							}
						}
					}
				}
				// When RelationObjectClass is not "E", the flag stays "1", so every row is copied.
				// Example: three "E" rows where one employee has a current terminate assignment
				// give two items, in the order GetData returned them.
				if (termination == "1")
				{
						OrmRelationship item = new OrmRelationship();
						item.StartDate = kolom["StartDate"].ToString();
						item.EndDate = kolom["EndDate"].ToString();
						item.ObjectID = kolom["ObjectID"].ToString();
						item.ObjectClass = kolom["ObjectClass"].ToString();
						item.RelationshipDirectory = kolom["RelationshipDirectory"].ToString();
						item.RelationshipType = kolom["RelationshipType"].ToString();
						item.Sequence = kolom["Sequence"].ToString();
						item.RelationshipClass = kolom["RelationshipClass"].ToString();
						item.RelationshipObject = kolom["RelationshipObject"].ToString();
						item.Notes = kolom["Notes"].ToString();
						item.CreateBy = kolom["CreateBy"].ToString();
						item.CreateDate = kolom["CreateDate"].ToString();
						item.ChangeBy = kolom["ChangeBy"].ToString();
						item.ChangeDate = kolom["ChangeDate"].ToString();
						oReturn.Add(item);
				}
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select master data assignment ( master data - relationship table )
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public List<OrmRelationship> GetOrmRelationship(string now)
		{
			// With every filter empty, only the date window narrows the rows, using today when now
			// is empty. The employee checks never run, because RelationObjectClass is "" and not
			// "E".
			return GetOrmRelationship(now, "", "", "", "");
		}

		/// <summary>
		/// select master data assignment ( master data - relationship table )
		/// </summary>
		/// <param name="onwhere"></param>
		/// <returns></returns>
		public List<OrmRelationship> GetOrmRelationship(List<WhereClause> onwhere)
		{
			// The caller's conditions go straight to PHROM0002 with no date fallback and no
			// terminate or pension filtering, so rows the five-argument overload would drop can
			// appear here.
			List<OrmRelationship> oReturn = new List<OrmRelationship>();
			// onwhere is handed to GetData as given; this method neither copies nor changes it.
			IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHROM0002", onwhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					OrmRelationship item = new OrmRelationship();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.ObjectID = kolom["ObjectID"].ToString();
					item.ObjectClass = kolom["ObjectClass"].ToString();
					item.RelationshipDirectory = kolom["RelationshipDirectory"].ToString();
					item.RelationshipType = kolom["RelationshipType"].ToString();
					item.Sequence = kolom["Sequence"].ToString();
					item.RelationshipClass = kolom["RelationshipClass"].ToString();
					item.RelationshipObject = kolom["RelationshipObject"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select master data object ( master data - object table )
		/// </summary>
		/// <param name="now"></param>
		/// <param name="ObjectClass"></param>
		/// <param name="ObjectID"></param>
		/// <returns></returns>
		public List<OrmObject> GetMdOrmObject(string now, string ObjectClass, string ObjectID)
		{
			List<OrmObject> oReturn = new List<OrmObject>();
			List<WhereClause> listWhere = new List<WhereClause>();
			// All three conditions are optional. With every argument empty, GetData gets no
			// conditions and returns every object row in every period.
			if (!string.IsNullOrEmpty(ObjectID))
			{
				listWhere.Add(new WhereClause() { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = ObjectID });
			}
			if (!string.IsNullOrEmpty(ObjectClass))
			{
				listWhere.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = ObjectClass });
			}
			// An empty now means no date window here, unlike GetOrmRelationship, which substitutes
			// today's date.
			if (!string.IsNullOrEmpty(now))
			{
				listWhere.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = now });
				listWhere.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreatThanOrEqual, TargetValue = now });
			}
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHROM0001", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					OrmObject item = new OrmObject();
					item.CompanyID = kolom["CompanyID"].ToString();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.ObjectID = kolom["ObjectID"].ToString();
					item.ObjectClass = kolom["ObjectClass"].ToString();
					item.ObjectDescription = kolom["ObjectDescription"].ToString();
					item.Abbreviation = kolom["Abbreviation"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					// PositionHead is read from each object row as well, so every row of PHROM0001
					// must carry that column or the indexer throws.
					item.PositionHead = kolom["PositionHead"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select master data object ( master data - object table )
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public List<OrmObject> GetMdOrmObject(string now)
		{
			// Empty class and ID leave only the date window, or no condition at all when now is
			// also empty.
			return GetMdOrmObject(now, "", "");
		}

		/// <summary>
		/// select master data RC Assignment ( master data - recruitment table )
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public List<PHRRC0001> GetPHRRC0001(string now)
		{
			List<PHRRC0001> oReturn = new List<PHRRC0001>();

			List<WhereClause> listWhere = new List<WhereClause>();
			// Same unconditional validity window and column set as GetPHRPA0001, but read from
			// PHRRC0001.
			listWhere.Add(new WhereClause()
			{
				FieldName = "StartDate",
				Operator = WhereClauseOperator.LessThanOrEqual,
				TargetValue = now,
			});
			listWhere.Add(new WhereClause()
			{
				FieldName = "EndDate",
				Operator = WhereClauseOperator.GreatThanOrEqual,
				TargetValue = now,
			});
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHRRC0001", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					PHRRC0001 item = new PHRRC0001();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.EmployeeID = kolom["EmployeeID"].ToString();
					item.FullName = kolom["FullName"].ToString();
					item.NickName = kolom["NickName"].ToString();
					item.ExternalID = kolom["ExternalID"].ToString();
					item.FirstTitle = kolom["FirstTitle"].ToString();
					item.LastTitle = kolom["LastTitle"].ToString();
					item.Gender = kolom["Gender"].ToString();
					item.BirthDate = kolom["BirthDate"].ToString();
					item.BirthPlace = kolom["BirthPlace"].ToString();
					item.Nationality = kolom["Nationality"].ToString();
					item.Ethnic = kolom["Ethnic"].ToString();
					item.Religion = kolom["Religion"].ToString();
					item.MaritalStatus = kolom["MaritalStatus"].ToString();
					item.MaritalStatusSince = kolom["MaritalStatusSince"].ToString();
					item.NumberOfChildren = kolom["NumberOfChildren"].ToString();
					item.IDCard = kolom["IDCard"].ToString();
					item.Picture = kolom["Picture"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}

		/// <summary>
		/// select master data organization statement ( master data - object table )
		/// </summary>
		/// <param name="now"></param>
		/// <param name="object_"></param>
		/// <returns></returns>
		public List<Phrom0004> GetPhrom0004(string now, string object_)
		{
			List<Phrom0004> oReturn = new List<Phrom0004>();

			List<WhereClause> listWhere = new List<WhereClause>();
			// object_ is matched against ObjectID only when it is non-empty. The StartDate/EndDate
			// window after it is always added, so this never returns rows outside now.
			if (!string.IsNullOrEmpty(object_))
			{
				listWhere.Add(new WhereClause()
				{
					FieldName = "ObjectID",
					Operator = WhereClauseOperator.Equal,
					TargetValue = object_,
				});
			}
			listWhere.Add(new WhereClause()
			{
				FieldName = "StartDate",
				Operator = WhereClauseOperator.LessThanOrEqual,
				TargetValue = now,
			});
			listWhere.Add(new WhereClause()
			{
				FieldName = "EndDate",
				Operator = WhereClauseOperator.GreatThanOrEqual,
				TargetValue = now,
			});
            // Each row must include CostCenter, City and OrganizationLevel besides the common
            // audit columns, or the indexer below throws for the missing key.
            IEnumerable<Dictionary<string, object>> hasil = db.GetData("PHROM0004", listWhere);
			if (hasil.Count() > 0)
			{
				foreach (Dictionary<string, object> kolom in hasil)
				{
					Phrom0004 item = new Phrom0004();
					item.StartDate = kolom["StartDate"].ToString();
					item.EndDate = kolom["EndDate"].ToString();
					item.ObjectID = kolom["ObjectID"].ToString();
					item.ObjectClass = kolom["ObjectClass"].ToString();
					item.CostCenter = kolom["CostCenter"].ToString();
					item.City = kolom["City"].ToString();
					item.OrganizationLevel = kolom["OrganizationLevel"].ToString();
					item.Notes = kolom["Notes"].ToString();
					item.CreateBy = kolom["CreateBy"].ToString();
					item.CreateDate = kolom["CreateDate"].ToString();
					item.ChangeBy = kolom["ChangeBy"].ToString();
					item.ChangeDate = kolom["ChangeDate"].ToString();
					oReturn.Add(item);
				}
			}
			return oReturn;
		}
	}
}
