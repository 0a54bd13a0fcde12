/*
 * Builds the child nodes of an organisation-tree node for a date window, and exports a table's
 * master data to an .xls file. GetNextRelObjectAsyncByPeriod takes a parent node and filters the
 * in-memory relationship lists through the structure-path rules for the parent's type. It joins
 * the matching relationships to objects, and under a position it also adds employees and
 * applicants valid on the start date. It then marks each child with its leaf flag, icon, cost
 * center, vacancy and job, and moves the first head position to the front. ExportORMMDType
 * resolves the relation structure and object-class group, gets a filter from
 * SearchByObjectValidation and builds a string DataTable from the table structure. It writes that
 * table to the upload folder and returns the file path.
 */
using SoldeVex.PriveBex.Core.ExportImportExcel;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application;
using SoldeVex.PriveBex.Data.Element;
using System.Linq;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Util;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {
        /// <summary>
        /// Dates are handled as strings and compared with CompareTo, so window checks only order
        /// correctly when every date uses the same fixed-width, year-first text form. The result
        /// keeps relationship order first, then employees, then applicants, apart from the head
        /// position moved to the front at the end.
        /// </summary>
        public static List<ObjectTree> GetNextRelObjectAsyncByPeriod(
                  List<RelStructurePath> RelStructurePath,
                  List<OrmRelationship> OrmRelationship,
                  List<OrmRelationship> OrmOrgPosHead,
                  List<OrmRelationship> OrmPosEmp,
                  List<OrmObject> OrmObject,
                  List<Phrcm0001> ObjectCatalog,
                  ObjectTree objTree, string StartDate, string EndDate)
        {

            // Only an empty string falls back to today; a null StartDate is not equal to "" and
            // passes through unchanged.
            StartDate = StartDate != "" ? StartDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            // A missing end collapses the window to the single start day, so the vacancy query
            // below then needs an assignment covering just that day.
            EndDate = EndDate != "" ? EndDate : StartDate;

            List<ObjectTree> res = new List<ObjectTree>();

            List<OrmRelationship> relPos = null;

            List<OrmRelationship> relPosApplicant = null;

            // Only path rules whose source class equals the parent's type can produce children, so
            // an unknown type yields no relationship children.
            List<RelStructurePath> relStructurePaths = RelStructurePath.Where(x => x.ObjectClass == objTree.ObjectType).ToList();

            // A relationship is kept when it belongs to this parent and matches some path rule on
            // direction, type and related class. A relationship matching two path rules comes out
            // once per match. Sequence sets the display order.
            List<OrmRelationship> relStructurePath = (from a in relStructurePaths
                                                      from x in OrmRelationship
                                                      where x.ObjectID == objTree.ObjectId && x.ObjectClass == objTree.ObjectType
                                                      && x.ObjectClass == a.ObjectClass
                                                      && x.RelationshipDirectory == a.RelationDirectory
                                                      && x.RelationshipType == a.RelationType
                                                      && x.RelationshipClass == a.RelationObjectClass
                                                      orderby x.Sequence
                                                      select x).ToList();


            // Position children also come from the position-to-person list, which is queried
            // separately from the general relationship list.
            if (objTree.ObjectType == "P")
            {

                // relStructurePaths already holds only rules whose class equals "P", so every row
                // here is a link from this position that some path rule allows.
                relPos = (from a in relStructurePaths
                          from x in OrmPosEmp
                          where x.ObjectID == objTree.ObjectId
                          && x.ObjectClass == a.ObjectClass
                          && x.RelationshipDirectory == a.RelationDirectory
                          && x.RelationshipType == a.RelationType
                          && x.RelationshipClass == a.RelationObjectClass
                          select x).ToList();

                // Narrows the same join to rows with RelationshipType "004" and RelationshipClass
                // "A". These rows also satisfy the relPos query, so they are present in both
                // lists.
                relPosApplicant = (from a in relStructurePaths
                              from x in OrmPosEmp
                              where x.ObjectID == objTree.ObjectId
                              && x.ObjectClass == a.ObjectClass
                              && x.RelationshipDirectory == a.RelationDirectory
                              && x.RelationshipType == a.RelationType
                              && x.RelationshipClass == a.RelationObjectClass
                              && x.ObjectClass == "P"
                              && x.RelationshipType == "004"
                              && x.RelationshipClass == "A"
                              select x).ToList();
            }

            // Each kept relationship is joined to its object by both ID and class, so a
            // relationship whose object is missing from OrmObject silently produces no node.
            res = (from a in relStructurePath
                   from x in OrmObject
                   where
                   a.RelationshipObject == x.ObjectID
                   && a.RelationshipClass == x.ObjectClass
                   select new ObjectTree
                   {
                       // The node Id is class followed by ID, for example class "O" and ID "100"
                       // give "O100", which keeps IDs unique across classes.
                       Id = x.ObjectClass + x.ObjectID,
                       CompanyID = x.CompanyID,
                       ObjectId = x.ObjectID,
                       ObjectType = x.ObjectClass,
                       Text = x.ObjectID + " - " + x.ObjectDescription,
                       TextObject = x.ObjectDescription,
                       Abbreviation = x.Abbreviation,
                       RelDirToParent = a.RelationshipDirectory,
                       RelTypeToParent = a.RelationshipType,
                       ParObjectId = objTree.ObjectId,
                       ParObjectType = objTree.ObjectType,
                       StartDate = x.StartDate,
                       EndDate = x.EndDate,
                       IsHeadPosition = x.PositionHead == "1"

                   }).ToList();

            // relPos and relPosApplicant are only assigned in the earlier "P" branch, and this
            // repeat of that check keeps the Count calls from running on null lists.
            if (objTree.ObjectType == "P")
            {

                if (relPos.Count > 0)
                {
                    // An employee is kept only when their record's StartDate is on or before the
                    // window start and its EndDate is not before it, so the record covers the
                    // start day.
                    var Md0001 = instance.GetPHRPA0001(StartDate);

                    var query = (from x in relPos
                                 from y in Md0001
                                 where x.RelationshipObject == y.EmployeeID
                                   && y.StartDate.CompareTo(StartDate) <= 0
                                   && !(y.EndDate.CompareTo(StartDate) < 0)
                                 select new ObjectTree
                                 {
                                     // Employee nodes take their dates from the relationship row
                                     // rather than the employee record, and they carry no
                                     // CompanyID or Abbreviation.
                                     Id = "E" + y.EmployeeID,
                                     ObjectId = y.EmployeeID,
                                     ObjectType = "E",
                                     Text = y.EmployeeID + " - " + y.FullName,
                                     TextObject = y.FullName,
                                     RelDirToParent = x.RelationshipDirectory,
                                     RelTypeToParent = x.RelationshipType,
                                     ParObjectId = objTree.ObjectId,
                                     ParObjectType = objTree.ObjectType,
                                     StartDate = x.StartDate,
                                     EndDate = x.EndDate,
                                 }).ToList();

                    res.AddRange(query);
                }

                if (relPosApplicant.Count > 0)
                {
                    // Applicants go through the same start-day validity check as employees, but
                    // against the records returned by GetPHRRC0001.
                    var AppMd1 = instance.GetPHRRC0001(StartDate);

                    var query = (from x in relPosApplicant
                                 from y in AppMd1
                                 where x.RelationshipObject == y.EmployeeID
                                   && y.StartDate.CompareTo(StartDate) <= 0
                                   && !(y.EndDate.CompareTo(StartDate) < 0)
                                 select new ObjectTree
                                 {
                                     // The "A" prefix keeps applicant Ids apart from employee Ids
                                     // that share the same number.
                                     Id = "A" + y.EmployeeID,
                                     ObjectId = y.EmployeeID,
                                     ObjectType = "A",
                                     Text = y.EmployeeID + " - " + y.FullName,
                                     TextObject = y.FullName,
                                     RelDirToParent = x.RelationshipDirectory,
                                     RelTypeToParent = x.RelationshipType,
                                     ParObjectId = objTree.ObjectId,
                                     ParObjectType = objTree.ObjectType,
                                     StartDate = x.StartDate,
                                     EndDate = x.EndDate,
                                 }).ToList();

                    res.AddRange(query);
                }


            }

            // Every child, including the employee and applicant nodes just added, is decorated
            // here before ordering.
            foreach (var item in res)
            {
                bool leaf = false;
                // CountChild returns a string, and only the exact text "0" makes a leaf; any other
                // value, null included, leaves the node expandable.
                string countChild = instance.CountChild(item.ObjectId, item.ObjectType);


                if (countChild == "0")
                    leaf = true;

                item.leaf = leaf;


                // Icons come from the catalog entry for the child's class; when no entry exists,
                // the icon and head flag stay as set earlier.
                var query = ObjectCatalog.Where(x => x.ObjectClass == item.ObjectType).ToList();

                if (query.Count > 0)
                {

                    // Only a position directly under an "O" parent keeps its head flag, and that
                    // flag chooses between IconHead and Icon.
                    if (item.ParObjectType == "O" && item.ObjectType == "P")
                    {
                        Phrcm0001 catalog = query.FirstOrDefault();

                        if (item.IsHeadPosition)
                        {
                            if (catalog != null)
                                item.iconCls = catalog.IconHead;
                        }
                        else
                        {
                            if (catalog != null)
                                item.iconCls = catalog.Icon;

                        }

                    }
                    else
                    {
                        // Clearing the flag here stops a head position reached under any other
                        // parent from being moved to the front at the end.
                        item.IsHeadPosition = false;
                        item.iconCls = query.First().Icon;
                    }
                }


                if (item.ObjectType == "O")
                {
                    // Org units get a cost center for the start date; positions get theirs further
                    // down.
                    item.CostCenter = Instance.GetCostCenter(item.ObjectId, "O", StartDate);
                }
                //untuk position
                if (item.ObjectType == "P")
                {
                    // Links from this position to people, used for the occupancy check below.
                    var relPosToEmp = OrmPosEmp.Where(x => x.ObjectID == item.ObjectId).AsEnumerable();

                    //start untuk pengecekan apakah posisi vacant atau tidak
                    var MDPCMEPGENPARAM = instance.GetPCMEPGENPARAM("EMPSTATTERMINATECODE");
                    var getCodeEmpStatus = MDPCMEPGENPARAM.FirstOrDefault();
                    // A missing parameter row gives a null terminate code, which no EmployeeStatus
                    // equals in the filter below.
                    string emp_stat_code_terminate = getCodeEmpStatus?.Value1;

                    var MDPCMEPGENPARAMRANGEDAY = instance.GetPCMEPGENPARAM("OCCUPIEDRANGEDAYFROMVACANT");
                    var getDayOccupiedVacant = MDPCMEPGENPARAMRANGEDAY.FirstOrDefault();
                    string SearchValueDayOccupiedVacant = getDayOccupiedVacant.Value1;

                    int dayOccupiedVacant;

                    // A blank or non-numeric value gives zero extra days; for example "30" gives a
                    // check date thirty days after the start.
                    if (string.IsNullOrWhiteSpace(SearchValueDayOccupiedVacant))
                        dayOccupiedVacant = 0;
                    else if (!(int.TryParse(SearchValueDayOccupiedVacant, out dayOccupiedVacant)))
                        dayOccupiedVacant = 0;

                    DateTime start = string.IsNullOrWhiteSpace(StartDate) ? DateTime.Today : DateConverter.Instance.DateStrDB8ToDatetime(StartDate);

                    // The day offset is added to the start date and turned back into the same
                    // date-string form used for comparisons.
                    string vac_date_should_be = DateConverter.Instance.DatetimeToDateStrDB8(start.AddDays(dayOccupiedVacant));

                    var listOfAc02 = instance.GetPHRPA0002(StartDate, item.ObjectId).AsEnumerable();

                    listOfAc02 = (from x in listOfAc02
                                  from y in relPosToEmp
                                  where x.EmployeeID == y.RelationshipObject
                                 && x.StartDate.CompareTo(vac_date_should_be) <= 0
                                 && x.EndDate.CompareTo(vac_date_should_be) >= 0
                                 && x.Position == item.ObjectId
                                 && x.EmployeeStatus != emp_stat_code_terminate
                                  
                                  select x).AsEnumerable();


                    bool isVacant = true;

                    string emp_stat_code = "";

                    // Reads the terminate status codes directly, to build the NOT IN list for the
                    // vacancy query.
                    string SearchValue = @"SELECT  Value1
                                          FROM    dbo.PCMEPGENPARAM
                                            WHERE   Parameter = 'EMPSTATTERMINATECODE'";

                    string strError = "";
                    DataConfigSection config = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
                    DbParameter[] arg1 = new DbParameter[] { };
                    DbParameter[] outArg = new DbParameter[] { };

                    // The connection is built from the "SolreraDataAccess" configuration section
                    // for each position child, not once per call.
                    DbAccess dBHelper = new DbAccess(config.DatabaseType, config.Server, config.Database, config.User, config.Password);
                    var getData = dBHelper.ExecuteToDictionary(arg1, ref outArg, SearchValue, ref strError);

                    if (getData.Count() > 0)
                    {
                        var result = getData.FirstOrDefault()["Value1"].ToString();

                        // Value1 holds a comma-separated code list, and each part keeps any
                        // surrounding spaces.
                        string[] val = result.Split(',');

                        for (int i = 0; i < val.Length; i++)
                        {
                            if (i == 0)
                            {
                                // Each code is escaped and single-quoted, so "T1,T2" becomes
                                // 'T1','T2' for the IN clause.
                                emp_stat_code = "'" + EscapeSqlValue(val[i]) + "'";
                            }
                            else
                            {
                                emp_stat_code = emp_stat_code + ",'" + EscapeSqlValue(val[i]) + "'";
                            }
                        }
                    }

                    // The position counts as occupied when an assignment on it spans the whole
                    // window from StartDate to EndDate with a status outside the terminate codes.
                    string queryPa02 = @"SELECT  *   
                                    FROM    dbo.PHRPA0002
                                      WHERE   StartDate <= '" + EscapeSqlValue(StartDate) + @"'
                                           AND EndDate >= '" + EscapeSqlValue(EndDate) + @"'
                                           AND Position = '" + EscapeSqlValue(item.ObjectId) + @"'
                                           AND EmployeeStatus NOT IN (" + emp_stat_code + " )";

                    // Only the row count matters; a non-empty strError from the query path aborts
                    // the whole method with an exception.
                    var getDatapa02 = dBHelper.ExecuteToDictionary(arg1, ref outArg, queryPa02, ref strError).ToList().Count;
                    if (!string.IsNullOrEmpty(strError))
                        throw new Exception(strError);

                    // Zero qualifying assignments means vacant, and any count above zero means
                    // occupied.
                    if (getDatapa02 == 0)
                    {
                        //vacant
                        isVacant = true;
                    }
                    else
                    {
                        isVacant = false;
                    }


                    item.IsVacant = isVacant;

                    //cost center tag on Position
                    item.CostCenter = Instance.GetCostCenter(item.ObjectId, "P", StartDate);

                    // The job is the first Phrom0006 row for this position that is valid on the
                    // start date.
                    List<Phrom0006> mD = instance.GetPhrom0006(StartDate, item.ObjectId);

                    var Job = mD.Where(x => x.ObjectID == item.ObjectId
                           && x.StartDate.CompareTo(StartDate) <= 0
                           && !(x.EndDate.CompareTo(StartDate) < 0))
                           .Select(x => x.Job).FirstOrDefault();
                    // A position with no valid job row keeps whatever Job value it already had.
                    if(Job != null){
                         item.Job = string.IsNullOrEmpty(Job) ? "" : Job;
                    }

                }
            }

            // Only the first head position is moved to index 0; any other head positions and the
            // remaining children keep their order.
            var queryheadPosition = res.Where(x => x.IsHeadPosition).FirstOrDefault();

            if (queryheadPosition != null)
            {
                res.Remove(queryheadPosition);
                res.Insert(0, queryheadPosition);
            }

            return res;
        }
        /// <summary>
        /// Returns the path of the written .xls in data on success. Database errors during the
        /// content query are thrown, while file-writing errors come back as success false with a
        /// message.
        /// </summary>
        public SolreraResult ExportORMMDType(string objectClass, string tableName, string periodSt, string periodEnd, string objStart, string objEnd, string createBy, string createSt, string createEnd, string changeBy, string changeSt, string changeEnd, bool content, ref SolreraMessage Message, string MenuID, string Token)
        {
            SolreraResult SolreraResult = new SolreraResult();
            SolreraResult.success = true;
            string RelationStructurCode = "";
            string ObjectClass = "";
            DataTable dt = new DataTable();
            IEnumerable<TableStructure> xTableStructures = new List<TableStructure>();
            string strError = string.Empty;
            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();


            // The table structure fixes the export columns, and fields outside it are dropped
            // later.
            xTableStructures = db.GetTableStructure(tableName).ToList();


            // The token's user supplies the language for the master-data lookup and for failure
            // messages.
            UserData user = UserData.GetByToken(Token);

            List<Dictionary<string, object>> MasterData = new List<Dictionary<string, object>>();
            string filter = "";

            List<WhereClause> dWhereClause = new List<WhereClause>();
            dWhereClause.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = objectClass });
            dWhereClause.Add(new WhereClause() { FieldName = "Language", Operator = WhereClauseOperator.Equal, TargetValue = user.LangId });
            dWhereClause.Add(new WhereClause() { FieldName = "TableName", Operator = WhereClauseOperator.Equal, TargetValue = tableName });
            // The first PCMEPORMMDLIST row for class, language and table supplies the relation
            // structure code and object class. Without a row both stay empty strings.
            var getObjectClasss = db.GetData("PCMEPORMMDLIST", dWhereClause).FirstOrDefault();

            if (getObjectClasss != null)
            {
                RelationStructurCode = getObjectClasss["RelationStructureCode"].ToString();
                ObjectClass = getObjectClasss["ObjectClass"].ToString();
            }

            //Set Start Period Date
            string StartPeriode = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Today);
            //Set Start Period Date
            if (periodSt != "")
            {

                // A non-empty periodSt replaces the default of today as the start of the search
                // period.
                StartPeriode = periodSt;
            }

            //Get Object Class Group
            string ObjectClassGroup = string.Empty;
            // Takes the first two characters of the relation structure code for paths that point
            // to this class with direction "A" and type "001". Only the first distinct value is
            // used.
            string DynSqlString = string.Format(" SELECT DISTINCT SUBSTRING(RelationStructureCode,1,2) AS ObjectClassGroup FROM PCMEPORMRELSTRPAT WITH(NOLOCK)  WHERE RelationObjectClass = '{0}' AND RelationDirectory = '{1}' AND RelationType = '{2}' ", EscapeSqlValue(ObjectClass), "A", "001");
            var getObjectClassGroup = db.GetDataDictionaryByQuery(DynSqlString, out strError).FirstOrDefault();
            if (getObjectClassGroup != null)
            {
                ObjectClassGroup = getObjectClassGroup["ObjectClassGroup"].ToString();
                // Dashes are stripped from the two-character prefix, so "O-" becomes "O".
                ObjectClassGroup = ObjectClassGroup.Replace("-", "");
            }
            else
            {
                // When no structure path matches, the object class itself serves as the group.
                ObjectClassGroup = ObjectClass;
            }


            //Set End Period Date
            string endPeriode = "99991231";
            //Set End Period Date
            if (periodEnd != "")
            {
                // Without periodEnd the period stays open to a far-future end date.
                endPeriode = periodEnd;
            }


            // Its main effect for this method is the filter returned by ref, which restricts the
            // export query below.
            SolreraResult res = SearchByObjectValidation(StartPeriode, endPeriode, "", ObjectClassGroup, ObjectClass, "", "", MenuID, RelationStructurCode, "1", "0", "100000", Token, ref MasterData, ref filter);


            foreach (TableStructure xStr in xTableStructures)
            {
                // Every column is typed as string, so all exported values are written as text.
                dt.Columns.Add(xStr.FieldName, typeof(string));
            }

            if (content)
            {
                //untuk Get All Data Export
                IQueryString queryString = QueryFactory.Get();
                // The query builder fills exportParameters by ref, and they go with the SQL text
                // to the call below.
                DbParameter[] exportParameters = new DbParameter[0];
                string SqlStringExportORMMD = queryString.QuerySelectDataExportORMMasterData(tableName, periodSt, periodEnd, objStart, objEnd, createBy, createSt, createEnd, changeBy, changeSt, changeEnd, filter, ref exportParameters);
                data = db.GetDataDictionaryByQuery(SqlStringExportORMMD, out strError, exportParameters).ToList();

                // This exception is raised before the try block, so it reaches the caller instead
                // of becoming a failed result. Its message is fetched in "EN" rather than the
                // user's language.
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    Message = GetMessage.GetMessageWithParam("000005", "EN", strError);
                    throw new Exception(Message.text);
                }

                if (data.Count() > 0)
                {
                    // Rows from the export query are narrowed to the requested object class by
                    // their ObjectClass value.
                    data = data.Where(x => x["ObjectClass"].ToString() == objectClass).ToList();
                }


                foreach (Dictionary<string, object> d in data)
                {
                    DataRow dr = dt.NewRow();

                    foreach (KeyValuePair<string, object> x in d)
                    {
                        // Keys without a matching column are skipped, and null values leave the
                        // cell unset.
                        if (dt.Columns.Contains(x.Key) && x.Value != null)
                        {
                            dr[x.Key] = x.Value.ToString();
                        }
                    }

                    dt.Rows.Add(dr);
                }
            }
            else
            {
                // Without content the file still gets the header row plus one blank row.
                DataRow dr = dt.NewRow();
                dt.Rows.Add(dr);
            }

            try
            {
                string uploadPath = ConfigurationSettings.AppSettings["UploadFolder"];
                // Rejecting empty names or names with invalid file-name characters keeps the built
                // path inside the upload folder. The exception is caught below and becomes a
                // failed result.
                if (string.IsNullOrEmpty(tableName) || tableName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                    throw new ArgumentException("Invalid table name.", "tableName");
                // The folder setting is joined by plain concatenation, so it must already end with
                // a path separator.
                string path = uploadPath + tableName + ".xls";

                // An earlier export of the same table is deleted, so each call overwrites the
                // previous file.
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                // file path for save data exceal
                ExcelExport ex = new ExcelExport();
                ex.ExportDataTable(dt, path);

                // The caller receives the server-side file path, not the file contents.
                SolreraResult.data = path;

            }
            catch (System.Exception e)
            {
                // Any failure while writing the file is reported in the user's language instead of
                // being thrown.
                SolreraResult.success = false;
                SolreraResult.message = GetMessage.GetMessageWithParam("000005", user.LangId, e.Message);
            }

            return SolreraResult;
        }
    }
}
