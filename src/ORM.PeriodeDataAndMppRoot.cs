/*
 * Reads organisation data for a date window or a single reference date. There are three kinds of
 * read: relationship rows from PHROM0002, object rows from PHROM0001, and a one-row staffing
 * summary for an organisation and everything under it, built with raw SQL. The two period readers
 * fetch rows through the shared `db` with equality filters only, then keep rows whose StartDate to
 * EndDate range overlaps the window by comparing the date strings in memory. Relationship rows
 * whose related class is "E" can trigger extra per-row lookups in PCMEPGENPARAM and PHRPA0002.
 * GetObjectORMByPeriod checks a session token and then turns object periods and their related
 * children into tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Element;
using System.Data;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Core.Util;
using System.Configuration;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {
        /// <summary>
        /// Returns the PHROM0002 relationships valid at some point between keyStDate and keyEnDate.
        /// Each non-empty filter argument becomes an equality condition on its column, and an empty
        /// or null argument adds no condition. Employee relationships (RelationObjectClass "E") are
        /// left out when that employee has a termination or pension movement on the start date.
        /// </summary>
        public List<OrmRelationship> GetOrmRelationshipPeriode(string keyStDate, string keyEnDate,
                                                                string ObjectClass, string RelationDirectory,
                                                                string RelationType, string RelationObjectClass, 
                                                                string ObjectID)
        {
            List<OrmRelationship> relationship = new List<OrmRelationship>();
            List<WhereClause> conds = new List<WhereClause>();
            // Holds "1" when the current row should be returned and "0" when it should be skipped;
            // it is set back to "1" at the top of every loop pass so one excluded row does not
            // affect the next.
            string termination = "1";

            // Only an exact empty string falls back to today's date in the DateConverter DB8
            // format; any other value, including whitespace, is used as given.
            string keyDateStart = keyStDate != "" ? keyStDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string keyDateEnd = keyEnDate != "" ? keyEnDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            if (!string.IsNullOrEmpty(ObjectID))
            {
                conds.Add(new WhereClause() { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = ObjectID });
            }

            if (!string.IsNullOrEmpty(ObjectClass))
            {
                conds.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = ObjectClass });
            }

            if (!string.IsNullOrEmpty(RelationDirectory))
            {
                conds.Add(new WhereClause() { FieldName = "RelationshipDirectory", Operator = WhereClauseOperator.Equal, TargetValue = RelationDirectory });
            }

            if (!string.IsNullOrEmpty(RelationType))
            {
                conds.Add(new WhereClause() { FieldName = "RelationshipType", Operator = WhereClauseOperator.Equal, TargetValue = RelationType });
            }

            if (!string.IsNullOrEmpty(RelationObjectClass))
            {
                conds.Add(new WhereClause() { FieldName = "RelationshipClass", Operator = WhereClauseOperator.Equal, TargetValue = RelationObjectClass });
            }

            // GetData applies the equality filters, and the Where keeps a row if its period
            // touches the window. With a window of 10 to 20: a row 15 to 30 passes the first test
            // (start inside), a row 5 to 12 passes the second (end inside), and a row 5 to 30
            // passes the third (it covers the whole window). A row 1 to 8 fails every test. These
            // string comparisons only follow date order when both sides use the same fixed-width
            // digit format.
            var qryraw = db.GetData("PHROM0002", conds).Where(x =>
                (x["StartDate"].ToString().CompareTo(keyDateStart) >= 0 &&
                x["StartDate"].ToString().CompareTo(keyDateEnd) <= 0)
                ||
                (x["EndDate"].ToString().CompareTo(keyDateStart) >= 0 &&
                x["EndDate"].ToString().CompareTo(keyDateEnd) <= 0)
                ||
                (x["StartDate"].ToString().CompareTo(keyDateStart) <= 0 &&
                x["EndDate"].ToString().CompareTo(keyDateEnd) >= 0)
                ||
                (x["StartDate"].ToString().CompareTo(keyDateStart) >= 0 &&
                x["EndDate"].ToString().CompareTo(keyDateEnd) <= 0)
                );

            // Count() and the foreach each enumerate the Where query, so the date predicate runs
            // once for the count and again during the loop.
            if (qryraw.Count() > 0)
            {
                foreach (var rows in qryraw)
                {
                termination = "1";
                // The movement checks run only when the caller filtered on related class "E". For
                // other calls, every row that passed the date filter is returned.
                if(RelationObjectClass == "E")
                {
                    // The same conds list is cleared and rebuilt before each lookup, so the
                    // relationship filters are not carried into the parameter and movement
                    // queries.
                    conds.Clear();
                    conds.Add(new WhereClause() { FieldName = "Parameter", Operator = WhereClauseOperator.Equal, TargetValue = "HR_MOV_TYPE_TERMINATE" });
                    // FirstOrDefault gives null when the parameter row is missing; `?.` then
                    // leaves terminate null, and that null becomes the MovementType target.
                    var moveType = db.GetData("PCMEPGENPARAM", conds).FirstOrDefault();
                    string terminate = moveType?["Value1"].ToString();
                    conds.Clear();
                    // The employee ID comes from the relationship's RelationshipObject column and
                    // is passed on as the raw value, without converting it to a string.
                    object e_id = rows["RelationshipObject"];

                    conds.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = e_id });
                    // Together with the next condition, this matches a movement only if its
                    // validity range contains keyDateStart. A movement that starts later inside
                    // the window is not found.
                    conds.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = keyDateStart });
                    conds.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = keyDateStart });
                    conds.Add(new WhereClause() { FieldName = "MovementType", Operator = WhereClauseOperator.Equal, TargetValue = terminate });
                    var rows_data = db.GetData("PHRPA0002", conds);
                    // Any matching termination movement excludes the relationship, and the pension
                    // check is then skipped.
                    if(rows_data.Count() != 0)
                    {
                        termination = "0";
                    }
                    else
                    {
                        // The pension check runs only when no termination was found. If the
                        // HR_MOV_TYPE_PENSION parameter row is missing, the count is zero and the
                        // employee stays included.
                        conds.Clear();
                        conds.Add(new WhereClause() { FieldName = "Parameter", Operator = WhereClauseOperator.Equal, TargetValue = "HR_MOV_TYPE_PENSION" });
                        var moveType1 = db.GetData("PCMEPGENPARAM", conds);
                        conds.Clear();
                        if (moveType1.Count() > 0)
                        {
                            var item1 = moveType1.FirstOrDefault();
                            string pension = item1["Value1"].ToString();

                            conds.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = e_id });
                            conds.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = keyDateStart });
                            conds.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = keyDateStart });
                            conds.Add(new WhereClause() { FieldName = "MovementType", Operator = WhereClauseOperator.Equal, TargetValue = pension });
                            rows_data = db.GetData("PHRPA0002", conds);
                            if (rows_data.Count() != 0)
                            {
                                termination = "0";
                            }
                        }
                        
                    }
                }

                // A row is copied only if neither movement check set the flag to "0". Every column
                // is turned into a string with ToString, so the result carries text values only.
                if (termination == "1")
                {
                        OrmRelationship tmp = new OrmRelationship();
                        tmp.StartDate = rows["StartDate"].ToString();
                        tmp.EndDate = rows["EndDate"].ToString();
                        tmp.ObjectID = rows["ObjectID"].ToString();
                        tmp.ObjectClass = rows["ObjectClass"].ToString();
                        tmp.RelationshipDirectory = rows["RelationshipDirectory"].ToString();
                        tmp.RelationshipType = rows["RelationshipType"].ToString();
                        tmp.Sequence = rows["Sequence"].ToString();
                        tmp.RelationshipClass = rows["RelationshipClass"].ToString();
                        tmp.RelationshipObject = rows["RelationshipObject"].ToString();
                        tmp.Notes = rows["Notes"].ToString();
                        tmp.CreateBy = rows["CreateBy"].ToString();
                        tmp.CreateDate = rows["CreateDate"].ToString();
                        tmp.ChangeBy = rows["ChangeBy"].ToString();
                        tmp.ChangeDate = rows["ChangeDate"].ToString();

                        relationship.Add(tmp);
                }
                }
               

            }

            return relationship;

        }
        /// <summary>
        /// Passes empty strings for every filter, so only the date-overlap test limits the result.
        /// </summary>
        public List<OrmRelationship> GetOrmRelationshipPeriode(string keyStDate, string keyEnDate)
        {
            return GetOrmRelationshipPeriode(keyStDate, keyEnDate, "", "", "", "", "");
        }


        /// <summary>
        /// Returns the PHROM0001 object records whose validity period overlaps the window,
        /// optionally narrowed to one ObjectID and/or ObjectClass. A null, empty or whitespace date
        /// falls back to today's date in DB8 format.
        /// </summary>
        public List<OrmObject> GetMdOrmObjectPeriode(string keyStDate, string keyEnDate
                                                    , string ObjectClass, string ObjectID)
        {
            List<OrmObject> OrmObject = new List<OrmObject>();
            List<WhereClause> conds = new List<WhereClause>();

            string keyDateStart = string.IsNullOrWhiteSpace(keyStDate) ? DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now) : keyStDate;
            string keyDateEnd = string.IsNullOrWhiteSpace(keyEnDate) ? DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now) : keyEnDate;

            if (!string.IsNullOrEmpty(ObjectID))
            {
                conds.Add(new WhereClause() { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = ObjectID });
            }
            if (!string.IsNullOrEmpty(ObjectClass))
            {
                conds.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = ObjectClass });
            }

            // This uses the same four-way overlap test as the relationship query, here applied to
            // object records. An object with several period records can therefore appear once per
            // record that touches the window.
            var qryraw = db.GetData("PHROM0001", conds).Where(x =>
                (x["StartDate"].ToString().CompareTo(keyDateStart) >= 0 &&
                x["StartDate"].ToString().CompareTo(keyDateEnd) <= 0)
                ||
                (x["EndDate"].ToString().CompareTo(keyDateStart) >= 0 &&
                x["EndDate"].ToString().CompareTo(keyDateEnd) <= 0)
                ||
                (x["StartDate"].ToString().CompareTo(keyDateStart) <= 0 &&
                x["EndDate"].ToString().CompareTo(keyDateEnd) >= 0)
                ||
                (x["StartDate"].ToString().CompareTo(keyDateStart) >= 0 &&
                x["EndDate"].ToString().CompareTo(keyDateEnd) <= 0)
                );
            if (qryraw.Count() > 0)
            {
                foreach (var rows in qryraw)
                {
                    OrmObject tmp = new OrmObject();
                    tmp.CompanyID = rows["CompanyID"].ToString();
                    tmp.StartDate = rows["StartDate"].ToString();
                    tmp.EndDate = rows["EndDate"].ToString();
                    tmp.ObjectID = rows["ObjectID"].ToString();
                    tmp.ObjectClass = rows["ObjectClass"].ToString();
                    tmp.ObjectDescription = rows["ObjectDescription"].ToString();
                    tmp.Abbreviation = rows["Abbreviation"].ToString();
                    tmp.Notes = rows["Notes"].ToString();
                    tmp.CreateBy = rows["CreateBy"].ToString();
                    tmp.CreateDate = rows["CreateDate"].ToString();
                    tmp.ChangeBy = rows["ChangeBy"].ToString();
                    tmp.ChangeDate = rows["ChangeDate"].ToString();
                    tmp.PositionHead = rows["PositionHead"].ToString();

                    OrmObject.Add(tmp);
                }
            }

            return OrmObject;

        }
        /// <summary>
        /// Convenience overload with no ObjectClass or ObjectID filter, so every object overlapping
        /// the window is returned.
        /// </summary>
        public List<OrmObject> GetMdOrmObjectPeriode(string keyStDate, string keyEnDate)
        {
            return GetMdOrmObjectPeriode(keyStDate, keyEnDate, "", "");
        }


        /// <summary>
        /// Builds a single staffing summary for organisation ObjectID and all its descendant
        /// organisations as of the date `now`. The summary holds filled positions, vacant positions
        /// and recorded additional vacancies.
        /// </summary>
        public List<OrmObjectMPP> GetMdOrmRootObjectMPP(string now, string ObjectClass, string ObjectID)
        {
            List<OrmObjectMPP> OrmObject = new List<OrmObjectMPP>();

            string error = string.Empty;

            // A separate DbAccess is opened from the "SolreraDataAccess" configuration section.
            // The local `db` hides the shared field for the rest of this method.
            DataConfigSection dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess db = new DbAccess(dataConfig.DatabaseType, dataConfig.Server,
                   dataConfig.Database, dataConfig.User, dataConfig.Password);

            // Both parameter arrays are empty because every value is placed directly in the SQL
            // text after EscapeSqlValue.
            DbParameter[] dbParameters = new DbParameter[0];
            DbParameter[] dbParameters1 = new DbParameter[0];

            now = EscapeSqlValue(now);
            ObjectClass = EscapeSqlValue(ObjectClass);
            ObjectID = EscapeSqlValue(ObjectID);

            // The script runs in steps. First, @t gets the root ID plus every child returned by
            // GetObjectChildAll for class 'O' to 'O' at `now`. Second, the root's description and
            // abbreviation valid at `now` go into variables. Third, each relationship valid at
            // `now`, with class ObjectClass and an organisation in @t, is left-joined to the
            // position's employee relationship. Fourth, the counts are grouped per organisation
            // and joined with that organisation's count of PHRBUMPPADDVACANCY rows. Finally,
            // everything is summed into one row labelled with the root ObjectID.
            string queryData = "DECLARE @t TABLE"
                                + "("
                                + " organization VARCHAR(20)"
                                + ")"
                                + " INSERT INTO @t SELECT '" + ObjectID + "'"
                                + "INSERT INTO @t SELECT rel_obj FROM dbo.GetObjectChildAll('" + ObjectID + "','O','O','" + now + "')"
                                + " DECLARE @orgdesc VARCHAR(250), @orgabbr VARCHAR(250)"

                                + " (SELECT DISTINCT @orgdesc = ObjectDescription, @orgabbr = Abbreviation"
                                + " FROM PHROM0001"
                                + " WHERE ObjectID = '" + ObjectID + "'"
                                + " AND ObjectClass = '" + ObjectClass + "'"
                                + " AND StartDate <= '" + now + "'"
                                + " AND EndDate >= '" + now + "')"

                             + " SELECT DISTINCT MIN(TblOrgDetail.StartDate) AS StartDate, MAX(TblOrgDetail.EndDate) AS EndDate, MIN(ObjectClass) AS ObjectClass, '" + ObjectID + "' ObjectID, @orgdesc AS ObjectDescription, @orgabbr AS Abbreviation, MIN(CompanyID) AS CompanyID, SUM(TblOrgDetail.HeadCount) AS HeadCount, SUM(TblOrgDetail.Vacant) AS Vacant, SUM(TblOrgDetail.AdditionalVacant) AS AdditionalVacant FROM ("

                                 + " SELECT DISTINCT"
                                 + " TblOrg.*"
                                 + " ,TblAV.AV AS AdditionalVacant"
                                 + " FROM ("

                                + " SELECT "
                                + " TblVac.StartDate"
                                + " ,TblVac.EndDate"
                                + " ,TblVac.ObjectID"
                                + " ,TblVac.ObjectClass"
                                + " ,TblVac.ObjectDescription"
                                + " ,TblVac.Abbreviation"
                                + " ,TblVac.CompanyID"
                                + " ,SUM(TblVac.HeadCount) AS HeadCount"
                                + " ,SUM(TblVac.Vacant) AS Vacant"
                                + " FROM (SELECT DISTINCT"
                                            + " om1.StartDate"
                                            + " ,om1.EndDate"
                                            + " ,om2.ObjectID"
                                            + " ,om1.ObjectClass"
                                            + " ,om1.ObjectDescription,"
                                            + " om1.Abbreviation"
                                            + " ,om1.CompanyID"
                                            + " ,om2.RelationshipObject AS Pos"
                                            + " ,om2pe.ObjectID AS Emp,"

                                            + " CASE WHEN om2pe.RelationshipObject <> ''"
                                            + " THEN 1 ELSE 0 END AS HeadCount,"

                                            + " CASE WHEN om2pe.RelationshipObject <> ''"
                                            + " THEN 0 ELSE 1 END AS Vacant"

                                            + " FROM    PHROM0002 AS om2"
                                            + " LEFT JOIN PHROM0002 AS om2pe ON om2pe.ObjectID = om2.RelationshipObject"
                                            + " AND om2pe.ObjectClass = 'P'"
                                            + " AND om2pe.RelationshipClass = 'E'"
                                            + " AND om2pe.StartDate <= '" + now + "' "
                                            + " AND om2pe.EndDate >= '" + now + "'"

                                            + " LEFT JOIN dbo.PHROM0001 AS om1 ON om1.ObjectID = om2.ObjectID"
                                            + " AND om1.ObjectClass = 'O'"
                                            + " AND om1.StartDate <= '" + now + "'"
                                            + " AND om1.EndDate >= '" + now + "'"
                                            + " WHERE om2.ObjectClass = '" + ObjectClass + "'"
                                            + " AND om2.ObjectID IN ( SELECT DISTINCT"
                                            + " *"
                                            + " FROM @t )"
                                            + " AND om2.StartDate <= '" + now + "'"
                                            + " AND om2.EndDate >= '" + now + "'"

                                            + " ) AS TblVac"

                                + " GROUP BY TblVac.StartDate"
                                + " ,TblVac.EndDate"
                                + " ,TblVac.ObjectID"
                                + " , TblVac.ObjectClass"
                                + " , TblVac.ObjectDescription"
                                + " , TblVac.Abbreviation"
                                + " ,TblVac.CompanyID"
                                + " ) AS TblOrg"

                                 + " LEFT JOIN ("
                                            + " SELECT DISTINCT"
                                            + " AV.Organization"
                                            + " ,COUNT(AV.Sequence) AS AV"
                                            + " FROM dbo.PHRBUMPPADDVACANCY AS AV"
                                            + " WHERE Organization IN ( SELECT DISTINCT"
                                            + " *"
                                            + " FROM @t )"
                                            + " GROUP BY AV.Organization"
                                            + " ) AS TblAV ON TblAV.Organization = TblOrg.ObjectID"
                                 + " ) AS TblOrgDetail ";

            // SQL failures are reported through the ref error string rather than thrown, so a
            // non-empty error is turned into an exception here.
            var rows = db.ExecuteToDictionary(dbParameters, ref dbParameters1, queryData, ref error);
            if (!string.IsNullOrEmpty(error))
                throw new Exception(error);
            // The final SELECT uses aggregates without GROUP BY, so it yields exactly one row even
            // when nothing matched. In that case the sums and the dates carry no value.
            if (rows.Count > 0)
            {
                foreach (var item in rows)
                {
                    OrmObjectMPP tmp = new OrmObjectMPP();
                    tmp.CompanyID = item["CompanyID"].ToString();
                    tmp.StartDate = item["StartDate"].ToString();
                    tmp.EndDate = item["EndDate"].ToString();
                    tmp.ObjectID = item["ObjectID"].ToString();
                    tmp.ObjectClass = item["ObjectClass"].ToString();
                    tmp.ObjectDescription = item["ObjectDescription"].ToString();
                    tmp.Abbreviation = item["Abbreviation"].ToString();
                    // The CASE expressions give each position row 1 for filled or 1 for vacant. A
                    // failed employee join leaves RelationshipObject NULL, and NULL <> '' is not
                    // true, so such a row counts as vacant. For example, three positions with two
                    // holders give HeadCount 2 and Vacant 1. An empty sum becomes "0". Note that
                    // HeadCount fills HeadCountVacant.
                    tmp.HeadCountVacant = !string.IsNullOrWhiteSpace(item["HeadCount"].ToString()) ? item["HeadCount"].ToString() : "0";
                    tmp.Vacant = !string.IsNullOrWhiteSpace(item["Vacant"].ToString()) ? item["Vacant"].ToString() : "0";
                    // AdditionalVacant is the summed count of additional-vacancy rows per
                    // organisation. It fills DraftVacant and becomes "0" when no organisation in
                    // @t has such rows.
                    tmp.DraftVacant = !string.IsNullOrWhiteSpace(item["AdditionalVacant"].ToString()) ? item["AdditionalVacant"].ToString() : "0";

                    OrmObject.Add(tmp);
                }
            }
            return OrmObject;
        }

        /// <summary>
        /// Builds tree nodes for one object over a period, one node per period record, each
        /// carrying the object's related children. Problems are reported through errorMessage, and
        /// the method then returns an empty list rather than throwing.
        /// </summary>
        public List<ObjectTree> GetObjectORMByPeriod(string @class, string @object, string tree_struct_code, string sdate, string edate, string Token, ref string errorMessage)
        {
            List<ObjectTree> data = new List<ObjectTree>();
            try
            {
                UserData userData = UserData.GetByToken(Token);
                // An unknown or expired token sets the message and leaves the list empty; no data
                // is read.
                if (userData == null) { errorMessage = "Session Expired"; }
                else
                {
                    // The arguments are passed in the order dates, object ID, class, which is the
                    // order GetMdOrmObjectByPeriod is called with here.
                    List<OrmObject> lOrmObject = instance.GetMdOrmObjectByPeriod(sdate, edate, @object, @class);
                    // The children are loaded once, and the same list instance is attached to
                    // every node built below.
                    List<ObjectTree> child_ = GetRelObjectTreeAsyncByPeriod(@object, @class, tree_struct_code, sdate, edate, Token);


                    // The icon comes from the first PHRCM0001 row for the class. With no row,
                    // iconCls is null and every node's icon stays null.
                    var iconCls = GetPhrcm0001(@class).FirstOrDefault();

                    // Records are ordered by EndDate text, latest first. Each Id joins class and
                    // ID, so class "O" with ID "100" gives "O100". Every node is expanded and
                    // marked as not a leaf, even when its children list is empty.
                    List<ObjectTree> result = lOrmObject.OrderByDescending(x => x.EndDate).Select(x => new ObjectTree
                    {
                        Id = x.ObjectClass + x.ObjectID,
                        ObjectId = x.ObjectID,
                        ObjectType = x.ObjectClass,
                        Text = x.ObjectID + " - " + x.ObjectDescription,
                        TextObject = x.ObjectDescription,
                        Abbreviation = x.Abbreviation,
                        StartDate = x.StartDate,
                        EndDate = x.EndDate,
                        expanded = true,
                        iconCls = iconCls?.Icon,
                        children = child_,
                        leaf = false
                    }).ToList();

                    data = result;
                }
            }
            catch (Exception ex)
            {
                // Because `data` is only replaced after the whole result is built, any exception
                // leaves the returned list empty, with the exception message in errorMessage.
                errorMessage = ex.Message;
            }

            return data;
        }

    }
}
