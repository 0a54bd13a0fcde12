/*
 * Builds one level of an organization tree for a key date. It picks the child objects of a node
 * through relationship records that match the allowed structure paths for the node's class. Under
 * a position it also adds employee and applicant nodes. Each child then gets a leaf flag, an icon,
 * a cost center and, for positions, a vacancy flag and a job. Date ranges are compared as
 * 8-character date strings, so lexical order must match date order. Cost centers come from
 * date-bounded detail rows and fall back up the org hierarchy when an object has none of its own.
 */
using SoldeVex.PriveBex.Business.AuthorizationObject;
using SoldeVex.PriveBex.Business.Budget;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;



namespace SoldeVex.PriveBex.Business.ORM
{
    /// <summary>
    /// Manage Data Access Object
    /// </summary>
    public partial class ORM
    {
        #region Key-date children

        #region Prom0006

        /// <summary>
        /// Returns the PHROM0006 rows whose StartDate to EndDate range contains the date string
        /// now. When ObjectID is given, the rows are also narrowed by ObjectID with the Like
        /// operator. A null or empty ObjectID drops that filter, so every object valid on that date
        /// comes back. GetNextRelObjectAsync and GetCostCenter call this and then filter the rows
        /// again in memory by ObjectID and date.
        /// </summary>
        public List<Phrom0006> GetPhrom0006(string now, string ObjectID)
        {
            List<Phrom0006> res = new List<Phrom0006>();
            List<WhereClause> wheres = new List<WhereClause>();
            if (!string.IsNullOrEmpty(ObjectID))
            {
                wheres.Add(new WhereClause
                {
                    FieldName = "ObjectID",
                    Operator = WhereClauseOperator.Like,
                    TargetValue = ObjectID
                });
            }

            // Both bounds are inclusive, so a row that starts or ends exactly on the key date is
            // still included; this only works if now has the same string format as the stored
            // dates.
            wheres.Add(new WhereClause
            {
                FieldName = "StartDate",
                Operator = WhereClauseOperator.LessThanEqual,
                TargetValue = now
            });

            wheres.Add(new WhereClause
            {
                FieldName = "EndDate",
                Operator = WhereClauseOperator.GreaterThanEqual,
                TargetValue = now
            });
            var result = db.GetData("PHROM0006", wheres);
            // With no matching rows the method returns an empty list, never null, so callers can
            // filter it without a null check.
            if (result.Count() > 0)
            {
                foreach (Dictionary<string, Object> column in result)
                {
                    Phrom0006 dt = new Phrom0006();
                    dt.StartDate = column["StartDate"].ToString();
                    dt.EndDate = column["EndDate"].ToString();
                    dt.ObjectID = column["ObjectID"].ToString();
                    dt.ObjectClass = column["ObjectClass"].ToString();
                    dt.CostCenter = column["CostCenter"].ToString();
                    dt.EmployeeType = column["EmployeeType"].ToString();
                    dt.EmployeeSubType = column["EmployeeSubType"].ToString();
                    dt.CostElement = column["CostElement"].ToString();
                    dt.PositionType = column["PositionType"].ToString();
                    dt.StructureType = column["StructureType"].ToString();
                    dt.VacancyStatus = column["VacancyStatus"].ToString();
                    dt.Job = column["Job"].ToString();
                    dt.WorkLocation = column["WorkLocation"].ToString();
                    dt.Notes = column["Notes"].ToString();
                    dt.CreateBy = column["CreateBy"].ToString();
                    dt.CreateDate = column["CreateDate"].ToString();
                    dt.ChangeBy = column["ChangeBy"].ToString();
                    dt.ChangeDate = column["ChangeDate"].ToString();
                    res.Add(dt);
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the direct children of objTree as new ObjectTree nodes. The work runs
        /// synchronously over the lists passed in, plus further reads for employee and applicant
        /// masters, child counts, parameters, cost centers and vacancy. RelStructurePath decides
        /// which relationships are followed from the parent's class, OrmObject supplies the object
        /// details, OrmPosEmp supplies position-to-person relations, and ObjectCatalog supplies
        /// icons per class.
        /// </summary>
        public static List<ObjectTree> GetNextRelObjectAsync(
                                                List<RelStructurePath> RelStructurePath,
                                                List<OrmRelationship> OrmRelationship,
                                                List<OrmRelationship> OrmOrgPosHead,
                                                List<OrmRelationship> OrmPosEmp,
                                                List<OrmObject> OrmObject,
                                                List<Phrcm0001> ObjectCatalog,
                                                ObjectTree objTree,
                                                string keyDate)
        {
            // An empty keyDate means today, converted to the same 8-character form used in every
            // date comparison below.
            string now8 = keyDate != "" ? keyDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            var paths = RelStructurePath.Where(x => x.ObjectClass == objTree.ObjectType).ToList();
            // Cross-joins the allowed paths with all relationships and keeps those leaving this
            // parent whose direction, type and target class match a path. The results are ordered
            // by Sequence, which fixes the child order. A relationship that matches two paths
            // appears once per match.
            var children = paths.SelectMany(z => OrmRelationship, (z, x) => new { z, x })
                                                                        .Where(a => a.x.ObjectID == objTree.ObjectId
                                                                        && a.x.ObjectClass == objTree.ObjectType
                                                                        && a.x.ObjectClass == a.z.ObjectClass
                                                                        && a.x.RelationshipDirectory == a.z.RelationDirectory
                                                                        && a.x.RelationshipType == a.z.RelationType
                                                                        && a.x.RelationshipClass == a.z.RelationObjectClass)
                                                                        .OrderBy(a => a.x.Sequence)
                                                                        .Select(a => a.x)
                                                                        .ToList();

            // These stay null unless the parent is a position; later code reads them only inside
            // the same position check.
            List<OrmRelationship> employeeRelExt = null;
            List<OrmRelationship> applicantRelExt = null;
            if (objTree.ObjectType == "P")
            {
                // Position-to-person relations from this position that match any allowed path,
                // later joined to employee master rows.
                employeeRelExt = paths.SelectMany(z => OrmPosEmp, (z, x) => new { z, x })
                                           .Where(a => a.x.ObjectID == objTree.ObjectId
                                                    && a.x.ObjectClass == a.z.ObjectClass
                                                    && a.x.RelationshipDirectory == a.z.RelationDirectory
                                                    && a.x.RelationshipType == a.z.RelationType
                                                    && a.x.RelationshipClass == a.z.RelationObjectClass)
                                            .Select(a => a.x)
                                            .ToList();

                // A narrower subset of the same relations: from class P, type 004, to class A,
                // later joined to applicant master rows.
                applicantRelExt = paths.SelectMany(z => OrmPosEmp, (z, x) => new { z, x })
                                       .Where(a => a.x.ObjectID == objTree.ObjectId
                                                && a.x.ObjectClass == a.z.ObjectClass
                                                && a.x.RelationshipDirectory == a.z.RelationDirectory
                                                && a.x.RelationshipType == a.z.RelationType
                                                && a.x.RelationshipClass == a.z.RelationObjectClass
                                                && a.x.ObjectClass == "P"
                                                && a.x.RelationshipType == "004" //พนักงาน
                                                && a.x.RelationshipClass == "A")
                                       .Select(a => a.x)
                                       .ToList();
            }

            // Joins each child relationship to its object record by id and class; a relationship
            // with no matching object record produces no node. Id is the class followed by the
            // object id, so class O with id 100 gives O100. IsHeadPosition is true only when
            // PositionHead is the string 1.
            List<ObjectTree> ObjTreeSubOrgUnit = children.SelectMany(x => OrmObject, (x, y) => new { x, y })
                .Where(a => a.x.RelationshipObject == a.y.ObjectID
                         && a.x.RelationshipClass == a.y.ObjectClass)
                .Select(a => new ObjectTree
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
                IsHeadPosition = a.y.PositionHead == "1"
            }).ToList();

            List<ObjectTree> ObjTreeEmployeeRel = null;
            List<ObjectTree> ObjTreeApplicantRel = null;
            if (objTree.ObjectType == "P")
            {
                if (employeeRelExt.Count > 0)
                {
                    // Employee master rows for the key date, checked again against their own
                    // validity range. The node's dates come from the relationship, not from the
                    // employee record, and its Id is prefixed with E.
                    List<PHRPA0001> Md0001 = instance.GetPHRPA0001(now8);
                    ObjTreeEmployeeRel = employeeRelExt.SelectMany(x => Md0001, (x, y) => new { x, y })
                                .Where(a => a.x.RelationshipObject == a.y.EmployeeID
                                         && a.y.StartDate.CompareTo(now8) <= 0
                                         && a.y.EndDate.CompareTo(now8) >= 0)
                                .Select(a => new ObjectTree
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
                                    EndDate = a.x.EndDate
                                }).ToList();
                    // Employee nodes are appended after the object children, so they come after
                    // them in the returned list.
                    ObjTreeSubOrgUnit.AddRange(ObjTreeEmployeeRel);
                }

                if (applicantRelExt.Count > 0)
                {
                    // Same join for applicants against their master data, producing nodes of type
                    // A with Ids prefixed by A.
                    List<PHRRC0001> AppMd1 = instance.GetPHRRC0001(now8);
                    ObjTreeApplicantRel = applicantRelExt.SelectMany(x => AppMd1, (x, y) => new { x, y })
                                .Where(a => a.x.RelationshipObject == a.y.EmployeeID
                                         && a.y.StartDate.CompareTo(now8) <= 0
                                         && a.y.EndDate.CompareTo(now8) >= 0)
                                .Select(a => new ObjectTree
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
                                }).ToList();
                    ObjTreeSubOrgUnit.AddRange(ObjTreeApplicantRel);
                }
            }

            // Enriches every node, employees and applicants included. For positions each node
            // triggers several separate reads, so cost grows with the number of children.
            foreach (var item in ObjTreeSubOrgUnit)
            {
                bool isLeaf = false;
                string CountChild = instance.CountChild(item.ObjectId, item.ObjectType);
                // A node is a leaf only when the count comes back as the exact string 0; any other
                // value, empty included, leaves it expandable.
                if (CountChild == "0")
                {
                   isLeaf = true;
                }
                item.leaf = isLeaf;
                // Without a catalog entry for the node's class, the icon stays unset and the head
                // flag keeps its earlier value.
                List<Phrcm0001> OCLs = ObjectCatalog.Where(x => x.ObjectClass == item.ObjectType).ToList();
                if (OCLs.Count > 0)
                {
                    // Head icons apply only to positions directly under an org unit. Every other
                    // node with a catalog entry has its head flag cleared here, which limits the
                    // reordering at the end to such positions.
                    if (item.ParObjectType == "O" && item.ObjectType == "P")
                    {
                        Phrcm0001 OCL = OCLs.FirstOrDefault();
                        if (item.IsHeadPosition)
                        {
                            if (OCL != null)
                            {
                                item.iconCls = OCL.IconHead;
                            }
                        }
                        else
                        {
                            if (OCL != null)
                            {
                                item.iconCls = OCL.Icon;
                            }
                        }
                    }
                    else
                    {
                        item.IsHeadPosition = false;
                        item.iconCls = OCLs.First().Icon;
                    }
                }
                if (item.ObjectType == "O")
                {
                    // For org units GetCostCenter walks up parent org units until it finds a cost
                    // center.
                    item.CostCenter = Instance.GetCostCenter(item.ObjectId, "O", now8);
                }
                else if (item.ObjectType == "P") //เอา CostCenter จาก pos
                {
                    // Person relations whose source is this position.
                    var relPosToEmp = OrmPosEmp.Where(x => x.ObjectID == item.ObjectId).AsEnumerable();

                    // The terminate status may be missing, in which case the null-conditional
                    // leaves the code null and no status is excluded by it.
                    PCMEPGENPARAM emp_stat_terminate_code = instance.GetPCMEPGENPARAM("EMPSTATTERMINATECODE").FirstOrDefault();
                    string emp_stat_code_terminate = emp_stat_terminate_code?.Value1;
                    PCMEPGENPARAM range_day = instance.GetPCMEPGENPARAM("OCCUPIEDRANGEDAYFROMVACANT").FirstOrDefault();
                    string str_range_day = range_day.Value1;
                    // A blank or non-numeric day range counts as 0, so the check date equals the
                    // key date.
                    int row_day;
                    if (string.IsNullOrWhiteSpace(str_range_day)) row_day = 0;
                    else
                    {
                        if (!int.TryParse(str_range_day, out row_day)) row_day = 0;
                    }
                    DateTime _keyDate = string.IsNullOrWhiteSpace(keyDate) ? DateTime.Today : DateConverter.Instance.DateStrDB8ToDatetime(keyDate);
                    // Shifts the check date forward by the configured days; with a range of 30 the
                    // assignment rows are checked 30 days after the key date.
                    string vac_date_should_be = DateConverter.Instance.DatetimeToDateStrDB8(_keyDate.AddDays(row_day));
                    var dataPHRPA0002 = instance.GetPHRPA0002(now8, item.ObjectId);
                    // Assignment rows for this position that are valid on the shifted date and
                    // whose status is not the terminate code.
                    var VacantEmp = dataPHRPA0002.Where(x => x.StartDate.CompareTo(vac_date_should_be) <= 0
                                                    && x.EndDate.CompareTo(vac_date_should_be) >= 0

                                                    && x.Position == item.ObjectId
                                                    && x.EmployeeStatus != emp_stat_code_terminate);

                    var VacantEmpAssgin = VacantEmp.AsEnumerable().SelectMany(x => relPosToEmp, (x, y) => new { x, y })
                                                   .Where(a => a.x.EmployeeID == a.y.RelationshipObject)
                                                   .Select(a => a.x);

                    //เช็ค ตำแหน่งว่างได้
                    bool IsVacant = true;
                    // Reads the same terminate parameter straight from the database; its Value1 is
                    // treated as a comma-separated list of status codes.
                    string vEmployeeStatusPending = "SELECT  Value1  FROM    dbo.PCMEPGENPARAM  WHERE   Parameter = 'EMPSTATTERMINATECODE'";
                    string error = "";
                    // Connection settings come from the SolreraDataAccess configuration section,
                    // and a new DbAccess is built for each position node.
                    DataConfigSection config = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
                    DbParameter[] inParams = new DbParameter[0];
                    DbParameter[] outParams = new DbParameter[0];
                    DbAccess dbAccess = new DbAccess(config.DatabaseType, config.Server, config.Database, config.User, config.Password);
                    var resPending = dbAccess.ExecuteToDictionary(inParams, ref outParams, vEmployeeStatusPending, ref error);
                    string emp_status_pending = "";
                    if (resPending.Count() > 0)
                    {
                        // Builds a quoted list for the NOT IN clause; Value1 of X,Y becomes
                        // 'X','Y', with any single quote inside a code doubled by EscapeSqlValue.
                        foreach (var dataEmpStat in resPending.FirstOrDefault()["Value1"].ToString().Split(','))
                        {
                            if (emp_status_pending == "")
                            {
                                emp_status_pending = "'" + EscapeSqlValue(dataEmpStat) + "'";
                            }
                            else
                            {
                                emp_status_pending = emp_status_pending + ",'" + EscapeSqlValue(dataEmpStat) + "'";
                            }
                        }
                    }
                    // Looks for assignment rows valid on the unshifted key date for this position
                    // whose status is not in the list. Values are placed inside quoted literals
                    // after their quotes are doubled.
                    string queryVacantPost = "SELECT  *   FROM    dbo.PHRPA0002   WHERE   StartDate <= '" + EscapeSqlValue(now8) + "'           AND EndDate >= '" + EscapeSqlValue(now8) + "'           AND Position = '" + EscapeSqlValue(item.ObjectId) + "'           AND EmployeeStatus NOT IN (" + emp_status_pending + " )";
                    var resVacantPost = dbAccess.ExecuteToDictionary(inParams, ref outParams, queryVacantPost, ref error);
                    // A database error reported through error is raised as an exception and ends
                    // the whole call, not only this node.
                    if (!string.IsNullOrEmpty(error))
                        throw new Exception(error);
                    // A position counts as vacant only when no such assignment row exists.
                    if (resVacantPost.Count() == 0)
                    {
                        IsVacant = true;
                    }
                    else {
                        IsVacant = false;
                    }
                    item.IsVacant = IsVacant;

                    // For positions the cost center comes from the position's own PHROM0006 row
                    // first, otherwise from the org unit that holds it.
                    item.CostCenter = Instance.GetCostCenter(item.ObjectId, "P", now8);

                    //เอา Job จาก Prom0006
                    var detailPosData = instance.GetPhrom0006(now8, item.ObjectId);
                    // Takes the job from the first PHROM0006 row valid on the key date. No row
                    // leaves Job unset, and a row with an empty job sets it to an empty string.
                    var job = detailPosData.Where(x => x.ObjectID == item.ObjectId
                            && x.StartDate.CompareTo(now8) <= 0
                            && x.EndDate.CompareTo(now8) >= 0).Select(x => x.Job).FirstOrDefault();
                    if (job != null)
                    {
                        item.Job = string.IsNullOrEmpty(job) ? "" : job;
                    }
                }
            }
            // Moves the first head position to the front; all other nodes keep their relative
            // order.
            var firstHead = ObjTreeSubOrgUnit.Where(x => x.IsHeadPosition == true).FirstOrDefault();
            if (firstHead != null)
            {
                ObjTreeSubOrgUnit.Remove(firstHead);
                ObjTreeSubOrgUnit.Insert(0, firstHead);
            }

            return ObjTreeSubOrgUnit;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; null becomes
        /// an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Resolves the cost center with the full upward walk through parent org units.
        /// </summary>
        public string GetCostCenter(string _object, string _class, string keyDate)
        {
            return GetCostCenter(_object, _class, keyDate, false);
        }
        /// <summary>
        /// For a position it uses the CostCenter of its own PHROM0006 row valid on keyDate. Failing
        /// that, it takes the first org unit linked to it by an O, A, 001, P relationship and
        /// resolves that org instead. For an org unit it uses its own PHROM0004 row, then the
        /// parent org by an O, A, 001, O relationship, recursing. The walk stops only at an org
        /// with its own cost center or with no parent. For example, a position without a cost
        /// center sits under org O1, which has none, whose parent O2 has one: O2's value is
        /// returned. With isOneLevel true no parent is consulted, and an empty string comes back.
        /// </summary>
        public string GetCostCenter(string _object, string _class, string keyDate, bool isOneLevel)
        {
            string res = "";
            if (_class.CompareTo("P") == 0) //ดูใน PRom0006 ก่อนใส่ CC ไม่มี ให้ดึงจาก ORG 
            {
                var prom0006 = instance.GetPhrom0006(keyDate, _object);
                var cost_center = prom0006.Where(x => x.ObjectID == _object
                        && x.StartDate.CompareTo(keyDate) <= 0
                        && x.EndDate.CompareTo(keyDate) >= 0)
                    .Select(x => x.CostCenter).FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(cost_center))
                {
                    res = cost_center;
                }
                else
                {
                    // Loads every O, A, 001, P relationship for the key date and then filters in
                    // memory for the one whose target is this position; if several match, the
                    // first wins.
                    var ormPosOrg = instance.GetOrmRelationship(keyDate, "O", "A", "001", "P");
                    var org = ormPosOrg.Where(x => x.ObjectClass == "O" 
                                            && x.RelationshipDirectory == "A"
                                            && x.RelationshipType == "001"
                                            && x.RelationshipClass == "P"

                                            && x.RelationshipObject == _object

                                            && x.StartDate.CompareTo(keyDate) <= 0
                                            && x.EndDate.CompareTo(keyDate) >= 0)
                        .Select(x => x.ObjectID).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(org))
                    {
                        // The recursion uses the three-argument overload, so the upward walk is
                        // never limited once it reaches the org level.
                        if(!isOneLevel) res = GetCostCenter(org, "O", keyDate);
                    }
                }
            }
            // Class P never equals O, so at most one branch runs. Any other class skips both
            // branches and returns an empty string.
            if (_class.CompareTo("O") == 0)             //ดูใน PRom0004 ก่อนใส่ CC ไม่มี ให้ดึงจาก ORG 
            {
                var prom0004 = instance.GetPhrom0004(keyDate, _object);
                var cost_center = prom0004.Where(x => x.ObjectID == _object
                        && x.StartDate.CompareTo(keyDate) <= 0
                        && x.EndDate.CompareTo(keyDate) >= 0)
                    .Select(x => x.CostCenter).FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(cost_center))
                {
                    res = cost_center;
                }
                else
                {
                    // Parent org lookup: an O, A, 001, O relationship whose target is this org
                    // unit and that is valid on keyDate.
                    var ormPosOrg = instance.GetOrmRelationship(keyDate, "O", "A", "001", "O");
                    var org = ormPosOrg.Where(x => x.ObjectClass == "O" 
                                            && x.RelationshipDirectory == "A"
                                            && x.RelationshipType == "001"
                                            && x.RelationshipClass == "O"

                                            && x.RelationshipObject == _object

                                            && x.StartDate.CompareTo(keyDate) <= 0
                                            && x.EndDate.CompareTo(keyDate) >= 0)
                        .Select(x => x.ObjectID).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(org))
                    {
                        if (!isOneLevel) res = GetCostCenter(org, "O", keyDate);
                    }
                }
            }
            // Returns an empty string when neither the object nor any org unit above it has a cost
            // center.
            return res;
        }
        #endregion

        #endregion
    }
}
