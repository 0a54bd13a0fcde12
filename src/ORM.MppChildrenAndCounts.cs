/*
 * Builds the nodes of a manpower-planning (MPP) organization tree, one level at a time, and loads
 * root and per-organization counts. GetNextRelObjectAsyncMPP takes a parent node and the preloaded
 * relationship, object and catalog lists. It turns matching relationships into child nodes, adds
 * employee and applicant nodes under a position, and then fills each node's leaf flag, icon, cost
 * center, vacancy and job. GetObjectORMMPP checks the token, then wraps the root object rows
 * around a child list from GetRelObjectTreeAsyncMPP. GetMdOrmObjectMPP runs one SQL batch that
 * sums head count and vacancies for an organization and all organizations below it.
 */
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Business.Budget;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using System.Configuration;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Core.Util;

namespace SoldeVex.PriveBex.Business.ORM
{
    /// <summary>
    /// Class untuk Menangani data ORM
    /// </summary>
    public partial class ORM
    {
        #region MPP

        /// <summary>
        /// Menangani data MPP
        /// </summary>
        /// <param name="keyDate"></param>
        /// <returns></returns>
        public static List<ObjectTreeMPP> GetNextRelObjectAsyncMPP(List<RelStructurePath> RelStructurePath, List<OrmRelationship> OrmRelationship, List<OrmRelationship> OrmOrgPosHead, List<OrmRelationship> OrmPosEmp, List<OrmObjectMPP> OrmObject, List<Phrcm0001> ObjectCatalog, ObjectTreeMPP objTree, string keyDate)
        {
            // now8 falls back to today in the 8-character DB form from DateConverter and drives
            // every validity filter here. The MPP count calls below get keyDate as passed, which
            // may be empty.
            string now8 = keyDate != ""
                                 ? keyDate
                                 : SoldeVex.PriveBex.Core.Util.DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            List<ObjectTreeMPP> lst = new List<ObjectTreeMPP>();
            List<OrmRelationship> lsRelPosToEmp = null;
            List<OrmRelationship> lsRelPosToApplicant = null;

            MPP MPP = new MPP();

            // Only path rows whose ObjectClass equals the parent's type take part. The joins below
            // test each relationship against every such path row, so a relationship that matches
            // two path rows is returned twice.
            List<RelStructurePath> paths = RelStructurePath.Where(x => x.ObjectClass
                                                    == objTree.ObjectType).ToList();

            // Children are relationships that leave this exact parent (ID and class) and whose
            // direction, type and related class match a path row. They are ordered by Sequence so
            // siblings keep their stored order.
            List<OrmRelationship> children = (from a in paths.SelectMany(z => OrmRelationship, (z, x) => new { z, x })
                                        where a.x.ObjectID == objTree.ObjectId && a.x.ObjectClass == objTree.ObjectType
                                            && a.x.ObjectClass == a.z.ObjectClass && a.x.RelationshipDirectory == a.z.RelationDirectory
                                            && a.x.RelationshipType == a.z.RelationType && a.x.RelationshipClass == a.z.RelationObjectClass
                                        orderby a.x.Sequence
                                        select a.x).ToList();


            // Only a position parent builds the employee and applicant lists. For other types both
            // stay null, and the later block behind the same "P" check is skipped, so they are
            // never read.
            if (objTree.ObjectType == "P")
            {
                lsRelPosToEmp = (from a in paths.SelectMany(z => OrmPosEmp, (z, x) => new { z, x })
                                  where a.x.ObjectID == objTree.ObjectId && a.x.ObjectClass == a.z.ObjectClass
                                      && a.x.RelationshipDirectory == a.z.RelationDirectory && a.x.RelationshipType == a.z.RelationType
                                      && a.x.RelationshipClass == a.z.RelationObjectClass
                                  select a.x).ToList();

                // Applicant relations use the same match, narrowed to relationship type "004" and
                // related class "A".
                lsRelPosToApplicant = (from a in paths.SelectMany(z => OrmPosEmp, (z, x) => new { z, x })
                                 where a.x.ObjectID == objTree.ObjectId && a.x.ObjectClass == a.z.ObjectClass
                                     && a.x.RelationshipDirectory == a.z.RelationDirectory && a.x.RelationshipType == a.z.RelationType
                                     && a.x.RelationshipClass == a.z.RelationObjectClass && a.x.ObjectClass == "P" && a.x.RelationshipType == "004"  //004-Formal
                                     && a.x.RelationshipClass == "A" //Organization Assignment
                                 select a.x).ToList();
            }


            // Each child relationship is joined to OrmObject on related ID and class, so a
            // relationship with no object row yields no node. Id joins class and ID, so class "O"
            // and ID "123" give "O123".
            lst = (from a in children.SelectMany(x => OrmObject, (x, y) => new { x, y })
                   where a.x.RelationshipObject == a.y.ObjectID && a.x.RelationshipClass == a.y.ObjectClass
                   select new ObjectTreeMPP()
                   {
                       Id = a.y.ObjectClass + a.y.ObjectID,
                       CompanyID = a.y.CompanyID,
                       ObjectId = a.y.ObjectID,
                       ObjectType = a.y.ObjectClass,
                       Text = a.y.ObjectID + " - " + a.y.ObjectDescription,
                       TextObject = a.y.ObjectDescription,
                       Abbreviation = a.y.Abbreviation,
                       RelDirToParent = a.x.RelationshipDirectory,
                       RelTypeToParent = a.x.RelationshipType,
                       ParObjectId = objTree.ObjectId,
                       ParObjectType = objTree.ObjectType,
                       StartDate = a.y.StartDate,
                       EndDate = a.y.EndDate,
                       HeadCount = (MPP.MPPHeadCount(keyDate, a.y.ObjectClass, a.y.ObjectID).Count()).ToString(),
                       CountVacant = (MPP.MPPVacant(keyDate, a.y.ObjectClass, a.y.ObjectID).Count()).ToString(),
                       DraftVacant = (MPP.MPPDraftVacant(keyDate, a.y.ObjectClass, a.y.ObjectID).Count()).ToString()
                   }).ToList();

            

            if (objTree.ObjectType == "P")
            {
                // Employee master data is loaded only when the position has employee relations,
                // once per call rather than once per relation.
                if (lsRelPosToEmp.Count > 0)
                {
                    List<PHRPA0001> Md0001 = instance.GetPHRPA0001(now8);

                    // An employee is kept only when the master record's StartDate/EndDate strings
                    // bracket now8. The node's dates come from the relationship, not from the
                    // employee record.
                    var lstEmployee = from a in lsRelPosToEmp.SelectMany(x => Md0001, (x, y) => new { x, y })
                                      where a.x.RelationshipObject == a.y.EmployeeID && a.y.StartDate.CompareTo(now8) <= 0
                                            && a.y.EndDate.CompareTo(now8) >= 0
                                      select new ObjectTreeMPP()
                                      {
                                          Id = "E" + a.y.EmployeeID,
                                          ObjectId = a.y.EmployeeID,
                                          ObjectType = "E",
                                          Text = a.y.EmployeeID + " - " + a.y.FullName,
                                          TextObject = a.y.FullName,
                                          RelDirToParent = a.x.RelationshipDirectory,
                                          RelTypeToParent = a.x.RelationshipType,
                                          ParObjectId = objTree.ObjectId,
                                          ParObjectType = objTree.ObjectType,
                                          StartDate = a.x.StartDate,
                                          EndDate = a.x.EndDate,
                                      };

                    lst.AddRange(lstEmployee);
                }
                if (lsRelPosToApplicant.Count > 0)
                {
                    // Applicant data is loaded the same way. Applicants become nodes with type and
                    // Id prefix "A".
                    List<PHRRC0001> AppMd1 = instance.GetPHRRC0001(now8);

                    var lstApplicant = from a in lsRelPosToApplicant.SelectMany(x => AppMd1, (x, y) => new { x, y })
                                       where a.x.RelationshipObject == a.y.EmployeeID && a.y.StartDate.CompareTo(now8) <= 0
                                            && a.y.EndDate.CompareTo(now8) >= 0
                                       select new ObjectTreeMPP()
                                       {
                                           Id = "A" + a.y.EmployeeID,
                                           ObjectId = a.y.EmployeeID,
                                           ObjectType = "A",
                                           Text = a.y.EmployeeID + " - " + a.y.FullName,
                                           TextObject = a.y.FullName,
                                           RelDirToParent = a.x.RelationshipDirectory,
                                           RelTypeToParent = a.x.RelationshipType,
                                           ParObjectId = objTree.ObjectId,
                                           ParObjectType = objTree.ObjectType,
                                           StartDate = a.x.StartDate,
                                           EndDate = a.x.EndDate
                                       };

                    lst.AddRange(lstApplicant);
                }
            }

            // Second pass over all nodes, including employee and applicant ones: leaf flag, icon,
            // cost center and, for positions, vacancy and job.
            foreach (ObjectTreeMPP item in lst)
            {
                bool leaf = false;
                // CountChild returns text, and only the exact string "0" marks a leaf. Any other
                // value, including an empty string, leaves leaf false.
                var countChild = instance.CountChild(item.ObjectId, item.ObjectType);
                if (countChild == "0")
                {
                    leaf = true;
                }
                item.leaf = leaf;

                // The icon comes from the first catalog row for the node's type. With no catalog
                // row, iconCls keeps whatever the initializer left.
                List<Phrcm0001> tempCata = ObjectCatalog.Where(x => x.ObjectClass == item.ObjectType).ToList();
                if (tempCata.Count > 0)
                {              
                        // A position directly under an organization gets IconHead when flagged as
                        // head position, otherwise Icon.
                        if (item.ParObjectType == "O" && item.ObjectType == "P")
                        {
                            Phrcm0001 tempCatalogHeadPos = tempCata.FirstOrDefault();

                            if (item.IsHeadPosition)
                            {
                                if (tempCatalogHeadPos != null)
                                {
                                  item.iconCls = tempCatalogHeadPos.IconHead;
                                }
                            }
                            else
                            {
                                if (tempCatalogHeadPos != null)
                                {
                                item.iconCls = tempCatalogHeadPos.Icon;
                                }
                            }
                        }
                        else
                        {
                                // Every other parent/child combination clears IsHeadPosition. The
                                // reordering at the end can therefore only pick a position under
                                // an organization.
                                item.IsHeadPosition = false;
                                item.iconCls = tempCata.First().Icon;

                        }
                              
                                                       
                }

                if (item.ObjectType == "O")
                {
                    // Cost centers are looked up per node with the node's own class code and now8.
                    item.CostCenter = Instance.GetCostCenter(item.ObjectId, "O", now8);
                }

                if (item.ObjectType == "P")
                {
                    // All relations in OrmPosEmp from this position, without the path or type
                    // filters used for lsRelPosToEmp.
                    var relPosToEmp = (from a in OrmPosEmp
                        where a.ObjectID == item.ObjectId
                        select a).AsEnumerable();

                    #region Membuat posisi vacant
                    // With no parameter row, the terminate code is null, and only a null
                    // EmployeeStatus would then be excluded below.
                    PCMEPGENPARAM enparam = instance.GetPCMEPGENPARAM("EMPSTATTERMINATECODE").FirstOrDefault();
                    string emp_stat_code_terminate = enparam?.Value1;

                    PCMEPGENPARAM param = instance.GetPCMEPGENPARAM("OCCUPIEDRANGEDAYFROMVACANT")
                                                                                         .FirstOrDefault();
                    string strParamValue = param.Value1;
                    int plusDayParamValue;
                    // A blank or non-integer parameter gives an offset of 0. A value "30" moves
                    // the check date 30 days past the key date.
                    if (string.IsNullOrWhiteSpace(strParamValue))
                        plusDayParamValue = 0;
                    else
                    {
                        if (!int.TryParse(strParamValue, out plusDayParamValue))
                            plusDayParamValue = 0;
                    }

                    // The vacancy check date is keyDate (or today) plus the offset. Job records
                    // are loaded with now8 but filtered by this shifted date.
                    DateTime currDate = string.IsNullOrWhiteSpace(keyDate) ? DateTime.Today : DateConverter.Instance.DateStrDB8ToDatetime(keyDate);
                    string vac_date_should_be = DateConverter.Instance.DatetimeToDateStrDB8(currDate.AddDays(plusDayParamValue));

                    List<PHRPA0002> lstPhrpa0002 = instance.GetPHRPA0002(now8, item.ObjectId);
                    var empJobInPositon = lstPhrpa0002.Where(x => x.StartDate.CompareTo(vac_date_should_be) <= 0
                                                                         && x.EndDate.CompareTo(vac_date_should_be) >= 0
                                                                         && x.Position == item.ObjectId
                                                                         && x.EmployeeStatus != emp_stat_code_terminate)
                                                                         .AsEnumerable();
                    // Keeps only job records whose employee is also a related object of this
                    // position. The query is lazy and runs when counted below.
                    empJobInPositon = (from a in empJobInPositon.SelectMany(x => relPosToEmp, (x, y) => new { x, y })
                                       where a.x.EmployeeID == a.y.RelationshipObject
                                       select a.x);
                    #endregion

                    // A position is vacant when it has no relations at all, or no matching job
                    // record. For example, a related employee whose status equals the terminate
                    // code leaves the position vacant.
                    item.IsVacant = (relPosToEmp.Count()) == 0 || (empJobInPositon.Count() == 0);

                    item.CostCenter = Instance.GetCostCenter(item.ObjectId, "P", now8);

                    List<Phrom0006> lstPhrom0006 = instance.GetPhrom0006(now8, item.ObjectId);
                    // Job is the first row for this position valid at now8.
                    string temp_Job = lstPhrom0006.Where(x => x.ObjectID == item.ObjectId
                                                                    && x.StartDate.CompareTo(now8) <= 0
                                                                    && x.EndDate.CompareTo(now8) >= 0)
                                                 .Select(x => x.Job).FirstOrDefault();
                    // Job is assigned only when a matching row exists; otherwise it stays as
                    // initialized.
                    if (temp_Job != null)
                    {
                        item.Job = (string.IsNullOrEmpty(temp_Job)) ? "" : temp_Job;
                    }
                }
            }

            // The first head-position node moves to the front, and the other nodes keep their
            // order.
            ObjectTreeMPP headLst = lst.Where(x => x.IsHeadPosition == true).FirstOrDefault();
            if (headLst != null)
            {
                lst.Remove(headLst);
                lst.Insert(0, headLst);
            }
            return lst;
        }


        /// <summary>
        /// Menangani data MPP Object ORN
        /// </summary>
        public List<ObjectTreeMPP> GetObjectORMMPP(string @class, string @object, string tree_struct_code, string sdate, string edate, string Token,ref string errorMessage)
        {
            // Stays empty on an expired session or on any exception, because it is only replaced
            // after the query finishes.
            var lst = new List<ObjectTreeMPP>();
            
            try
            {
                UserData userData = UserData.GetByToken(Token);
                MPP MPP = new MPP();
                // An unknown or expired token returns an empty list with a message instead of
                // throwing.
                if (userData == null)
                {
                    errorMessage = "Session Expired";
                }
                else
                {
                            List<OrmObjectMPP> Md = instance.GetMdOrmRootObjectMPP(sdate, @class, @object);

                            // The child list is built once, and the same list object is assigned
                            // as children of every root row.
                            List<ObjectTreeMPP> child_ = GetRelObjectTreeAsyncMPP(@object, @class, tree_struct_code, sdate, Token);
                            // Every root node uses the first catalog row's Icon for the requested
                            // class.
                            Phrcm0001 catalog = GetPhrcm0001(@class).FirstOrDefault();

                            // Root rows are ordered by EndDate descending as strings. Each node is
                            // expanded and never a leaf, so the tree shows the loaded children.
                            var query = from x in Md.OrderByDescending(x => x.EndDate)
                                        select new ObjectTreeMPP()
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
                                            iconCls = catalog.Icon,                                            
                                            HeadCount = (MPP.MPPHeadCount(sdate, x.ObjectClass, x.ObjectID).Count()).ToString(),
                                            CountVacant = (MPP.MPPVacant(sdate, x.ObjectClass, x.ObjectID).Count()).ToString(),
                                            DraftVacant = (MPP.MPPDraftVacant(sdate, x.ObjectClass, x.ObjectID).Count()).ToString(),
                                            children=child_,
                                            leaf=false
                                        };

                            lst = query.ToList();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the lazy query, becomes the error message, and
                // an empty list is returned.
                errorMessage = ex.Message;

            }
            return lst;        
        }
        #endregion


        #region Common
        /// <summary>
        /// Returns one row per organization: the given object and every organization below it, with
        /// head count, vacancies and additional vacancies valid at now.
        /// </summary>
        public List<OrmObjectMPP> GetMdOrmObjectMPP(string now,string ObjectClass,string ObjectID)
        {
            List<OrmObjectMPP> lsOrmObjectMPP = new List<OrmObjectMPP>();

            string errorMsg = string.Empty;

            // Connection settings come from the "SolreraDataAccess" configuration section.
            DataConfigSection config = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            // A new DbAccess is created on each call from the configured type, server, database
            // and credentials.
            DbAccess dbAccess = new DbAccess(config.DatabaseType, config.Server, config.Database, config.User, config.Password);

            // Class literals inlined into the SQL: "P" for the position-to-employee join and "O"
            // for the organization attribute join.
            string Position = "P";
            string Organization = "O";

            // Both parameter arrays stay empty, because all values are inlined into the SQL text.
            DbParameter[] filterParameters = new DbParameter[] { };
            DbParameter[] parameters = new DbParameter[] { };

            // Values are placed straight into the SQL text, so single quotes are doubled first to
            // keep each literal closed. A null becomes empty.
            string safeObjectID = EscapeSqlValue(ObjectID);
            string safeObjectClass = EscapeSqlValue(ObjectClass);
            string safeNow = EscapeSqlValue(now);

            // The batch fills @t with the requested ID and every organization below it from
            // dbo.GetObjectChildAll, then reads PHROM0002 rows of ObjectClass for those IDs valid
            // at now. Each row left-joins the related position's employee relation (class P,
            // related class E) and the organization's attributes. A row scores HeadCount 1 when
            // that relation's RelationshipObject is non-empty, else Vacant 1. With no match the
            // column is NULL, and NULL <> '' is not true, so the row counts as vacant. Rows are
            // summed per organization, and the count of PHRBUMPPADDVACANCY rows is left-joined as
            // AdditionalVacant.
            string strSQL = "DECLARE @t TABLE( organization VARCHAR(20))"
                            + " INSERT INTO @t"
                            + " SELECT '" + safeObjectID + "'"
                            + " INSERT INTO @t"
                            + " SELECT rel_obj FROM dbo.GetObjectChildAll('" + safeObjectID + "','O','O','" + safeNow + "')"
                            + " DECLARE @orgdesc VARCHAR(250), @orgabbr VARCHAR(250)"
                            + " (SELECT DISTINCT @orgdesc = ObjectDescription, @orgabbr = Abbreviation"
                            + " FROM PHROM0001 WHERE ObjectID = '" + safeObjectID + "'"
                            + " AND ObjectClass = '" + safeObjectClass + "'"
                            + " AND StartDate <= '" + safeNow + "'"
                            + " AND EndDate >= '" + safeNow + "')"
                            + " SELECT"
                            + " DISTINCT	TblOrg.*"
                            + " ,TblAV.AV AS AdditionalVacant"
                            + " FROM"
                            + " ("
                                + " SELECT"
                                + "  TblVac.StartDate"
                                + " ,TblVac.EndDate"
                                + " ,TblVac.ObjectID"
                                + " ,TblVac.ObjectClass"
                                + " ,TblVac.ObjectDescription"
                                + " ,TblVac.Abbreviation"
                                + " ,TblVac.CompanyID"
                                + " ,SUM(TblVac.HeadCount) AS HeadCount"
                                + " ,SUM(TblVac.Vacant) AS Vacant"
                                + " FROM"
                                + " ( 	"
                                + "        SELECT  DISTINCT"
                                + "		om1.StartDate"
                                + "         ,om1.EndDate"
                                + "         ,om2.ObjectID"
                                + "         ,om1.ObjectClass"
                                + "         ,om1.ObjectDescription"
                                + "         ,om1.Abbreviation"
                                + "         ,om1.CompanyID"
                                + "         ,om2.RelationshipObject AS Pos"
                                + "         ,om2pe.ObjectID AS Emp,"
                                + "         CASE WHEN om2pe.RelationshipObject <> ''"
                                + "                 THEN 1"
                                + "                 ELSE 0"
                                + "                 END AS HeadCount,"
                                + "         CASE WHEN om2pe.RelationshipObject <> ''"
                                + "                 THEN 0"
                                + "                 ELSE 1"
                                + "                 END AS Vacant"
                                + " FROM    PHROM0002 AS om2"
                                + " LEFT JOIN PHROM0002 AS om2pe ON om2pe.ObjectID = om2.RelationshipObject AND om2pe.ObjectClass = '" + Position + "' AND om2pe.RelationshipClass = 'E' AND om2pe.StartDate <= '" + safeNow + "'  AND om2pe.EndDate >= '" + safeNow + "'"
                                + " LEFT JOIN dbo.PHROM0001 AS om1 ON om1.ObjectID = om2.ObjectID AND om1.ObjectClass = '" + Organization + "' AND om1.StartDate <= '" + safeNow + "' AND om1.EndDate >= '" + safeNow + "'"
                                + " WHERE om2.ObjectClass = '" + safeObjectClass + "' AND om2.ObjectID IN ( SELECT DISTINCT * FROM @t )"
                                + " AND om2.StartDate <= '" + safeNow + "' AND om2.EndDate >= '" + safeNow + "'"
                                + " ) AS TblVac"
                                + " GROUP BY TblVac.StartDate"
                                + " ,TblVac.EndDate"
                                + " ,TblVac.ObjectID"
                                + " ,TblVac.ObjectClass "
                                + " ,TblVac.ObjectDescription "
                                + " ,TblVac.Abbreviation"
                                + " ,TblVac.CompanyID"
                                + " ) AS TblOrg"
                                + " LEFT JOIN ("
                                + " SELECT DISTINCT AV.Organization ,COUNT(AV.Sequence) AS AV"
                                + " FROM dbo.PHRBUMPPADDVACANCY AS AV"
                                + " WHERE Organization IN ( SELECT DISTINCT * FROM @t )"
                                + " GROUP BY AV.Organization ) AS TblAV"
                                + " ON TblAV.Organization = TblOrg.ObjectID";

            List<Dictionary<string, object>> result = dbAccess.ExecuteToDictionary(parameters, ref filterParameters, strSQL, ref errorMsg);
            // A non-empty error message from the query is raised as an exception, and no partial
            // list is returned.
            if (!string.IsNullOrEmpty(errorMsg))
                throw new Exception(errorMsg);

            // An empty result gives an empty list.
            if (result.Count > 0)
            {
                foreach (Dictionary<string,object> drresult in result)
                {
                    OrmObjectMPP OrmObjectMPP = new OrmObjectMPP();

                    // Columns are read by name, and a name missing from a row's dictionary throws
                    // KeyNotFoundException.
                    OrmObjectMPP.CompanyID = drresult["CompanyID"].ToString();
                    OrmObjectMPP.StartDate = drresult["StartDate"].ToString();
                    OrmObjectMPP.EndDate = drresult["EndDate"].ToString();
                    OrmObjectMPP.ObjectID = drresult["ObjectID"].ToString();
                    OrmObjectMPP.ObjectClass = drresult["ObjectClass"].ToString();
                    OrmObjectMPP.ObjectDescription = drresult["ObjectDescription"].ToString();
                    OrmObjectMPP.Abbreviation = drresult["Abbreviation"].ToString();
                    // Blank sums become "0". AdditionalVacant is blank for organizations without
                    // additional-vacancy rows because of the left join. Note the mapping:
                    // HeadCount goes to HeadCountVacant and AdditionalVacant goes to DraftVacant.
                    OrmObjectMPP.HeadCountVacant = !string.IsNullOrWhiteSpace(drresult["HeadCount"].ToString()) ? drresult["HeadCount"].ToString() : "0";
                    OrmObjectMPP.Vacant = !string.IsNullOrWhiteSpace(drresult["Vacant"].ToString()) ? drresult["Vacant"].ToString() : "0";
                    OrmObjectMPP.DraftVacant = !string.IsNullOrWhiteSpace(drresult["AdditionalVacant"].ToString()) ? drresult["AdditionalVacant"].ToString() : "0";

                    lsOrmObjectMPP.Add(OrmObjectMPP);
                }
            }

            return lsOrmObjectMPP;

        }
        #endregion
    }
}
