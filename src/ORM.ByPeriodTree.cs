/*
 * Turns a relation path and a date range into tree nodes: GetRelObjectTreeAsyncByPeriod keeps the
 * path's direction "A" steps, gets root objects from GetRootObjectOMByPeriod, then returns either
 * those roots as nodes or, given an object, the children from GetNextRelObjectAsyncByPeriod.
 * Objects (table PHROM0001) and relationships (table PHROM0002) come from two loaders that keep
 * only rows whose validity overlaps the range, comparing dates as strings. GetRootObjectOMByPeriod
 * replaces the shared instance field, and the tree method then loads through that field, so the
 * root call must come first. When the related class is "E", employee relationship rows with a
 * terminate or pension movement are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Business.AuthorizationObject;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {
        public List<ObjectTree> GetRelObjectTreeAsyncByPeriod(string @object, string @class, string rel_structure_code
            , string StartDate, string EndDate,string Token)
        {
            var result = new List<ObjectTree>();
            // A token with no UserData skips all work; the final filter then runs on an empty list
            // and returns it.
            UserData userdata = UserData.GetByToken(Token);
            if (userdata != null)
            {
                try
                {
                    
                    // Dates stay strings from here on, and the period filters compare them as
                    // text. The default from DatetimeToDateStrDB8 and any given date must
                    // therefore share one format in which text order is date order.
                    StartDate = StartDate != "" ? StartDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
                    EndDate = EndDate != "" ? EndDate : StartDate;

                    var rel_structures = GetRelStructurePath(rel_structure_code);
                    if (rel_structures.Count() > 0)
                    {
                        // Only steps with direction "A" are used from here on: for the roots, for
                        // the matched relationships in OR and for the object and icon lists. The
                        // first of them fixes the root class.
                        rel_structures = rel_structures.Where(x => x.RelationDirectory == "A").ToList();
                    }
                    // First() throws when the path is empty or has no "A" steps; the exception goes
                    // to the caller.
                    RelStructurePath first_rel_structure_path = rel_structures.First();

                    // With @object empty, the root class comes from the first path step, so @class
                    // alone does not change which roots are found.
                    var OMData = (@object != "" || @class != "")
                        ? GetRootObjectOMByPeriod(@object, @class, StartDate, EndDate, first_rel_structure_path)
                        : GetRootObjectOMByPeriod("", @class, StartDate, EndDate, first_rel_structure_path);

                    // instance here is the ORM that GetRootObjectOMByPeriod has just stored in the
                    // field. With all five filters empty, this call loads every relationship in
                    // the period.
                    List<OrmRelationship> AllOrmRelationship = instance.GetOrmRelationshipByPeriod(StartDate, EndDate, "", "", "", "", "");

                    // Cross joins the path steps with all relationships and keeps those whose
                    // class, direction, type and related class match a step. There is no Distinct,
                    // so a relationship matching two identical steps would appear twice.
                    List<OrmRelationship> OR = rel_structures.SelectMany(z => AllOrmRelationship, (z, x) => new { z, x }).Where(a => a.x.ObjectClass == a.z.ObjectClass && a.x.RelationshipDirectory == a.z.RelationDirectory && a.x.RelationshipType == a.z.RelationType && a.x.RelationshipClass == a.z.RelationObjectClass).Select(a => a.x).ToList();
                    // Relationships of class "O", direction "A", type "002" to class "P". A
                    // non-empty @object keeps only rows whose ObjectID is @object; an empty one
                    // keeps all of them.
                    List<OrmRelationship> ORO = instance.GetOrmRelationshipByPeriod(StartDate, EndDate, "O", "A", "002", "P", @object);
                    // Same for class "P", type "003" to class "E". Because the related class is
                    // "E", this call also runs the per-row movement lookups in the loader.
                    List<OrmRelationship> ORP = instance.GetOrmRelationshipByPeriod(StartDate, EndDate, "P", "A", "003", "E", @object);
                    List<OrmObject> MdOrmObject = instance.GetMdOrmObjectByPeriod(StartDate, EndDate, "", "");
                    List<Phrcm0001> Phrcm0001 = instance.GetPhrcm0001();

                    // Keeps objects whose class is the source or target class of any step. The
                    // cross join repeats the same OrmObject reference once per matching step, and
                    // Distinct folds those repeats.
                    List<OrmObject> OrmObject = rel_structures.SelectMany(z => MdOrmObject, (z, x) => new { z, x }).Where(a => a.x.ObjectClass == a.z.ObjectClass || a.x.ObjectClass == a.z.RelationObjectClass).Select(a => a.x).Distinct().ToList();
                    // The same join and Distinct pick the icon rows for the classes on the path.
                    List<Phrcm0001> Picon = rel_structures.SelectMany(z => Phrcm0001, (z, x) => new { z, x }).Where(a => a.x.ObjectClass == a.z.ObjectClass || a.x.ObjectClass == a.z.RelationObjectClass).Select(a => a.x).Distinct().ToList();

                    foreach (var item in OMData)
                    {
                        ObjectTree data = new ObjectTree();
                        // Id joins class and ID with no separator, so class "O" and ID "1001" give
                        // "O1001".
                        data.Id = item.ObjectClass + item.ObjectID;
                        data.CompanyID = item.CompanyID;
                        data.ObjectId = item.ObjectID;
                        data.ObjectType = item.ObjectClass;
                        data.Text = item.ObjectID + " - " + item.ObjectDescription;
                        data.TextObject = item.ObjectDescription;
                        data.Abbreviation = item.Abbreviation;
                        // A root node has no parent, so all four parent fields are empty.
                        data.RelDirToParent = "";
                        data.RelTypeToParent = "";
                        data.ParObjectType = "";
                        data.ParObjectId = "";
                        data.StartDate = item.StartDate;
                        data.EndDate = item.EndDate;

                        // The first icon row for the class wins; with none, iconCls stays unset.
                        Phrcm0001 iconOrm = Picon.Where(x => x.ObjectClass == item.ObjectClass).FirstOrDefault();
                        if (iconOrm != null)
                        {
                            data.iconCls = iconOrm.Icon;
                        }

                        // Only class "O" nodes get a cost center, and it is looked up for
                        // StartDate alone, not EndDate.
                        if (data.ObjectType == "O")
                        {
                            data.CostCenter = GetCostCenter(data.ObjectId, "O", StartDate);

                        }

                        // In this branch the root node itself is not added. It serves as the
                        // parent passed to GetNextRelObjectAsyncByPeriod, and only the children it
                        // returns go into the result.
                        if (!string.IsNullOrEmpty(@object))
                        {
                            List<ObjectTree> _nextData = GetNextRelObjectAsyncByPeriod(rel_structures, OR, ORO, ORP, OrmObject, Picon, data, StartDate, EndDate);
                            if (_nextData.Count() == 0)
                            {
                                data.leaf = true;
                                _nextData = _nextData.OrderBy(x => x.ObjectId).ToList();
                            }
                            else
                            {
                                data.leaf = false;
                            }
                            if (@class == "CG")
                            {
                                // For "CG", children are grouped by ObjectType, with higher type
                                // codes first.
                                var temp = _nextData.OrderByDescending(a => a.ObjectType);
                                result.AddRange(temp);
                            }
                            else if (@class == "O")
                            {
                                // The second OrderByDescending re-sorts by ObjectType. LINQ
                                // sorting is stable, so IsHeadPosition order survives only among
                                // nodes of one type. Example: types P, P, E with heads false,
                                // true, false give P(true), P(false), E. The final ObjectId sort
                                // is stable too, so this order remains only among nodes with equal
                                // ObjectId.
                                var temp = _nextData.OrderByDescending(a => a.IsHeadPosition);
                                temp = temp.OrderByDescending(a => a.ObjectType);
                                result.AddRange(temp);
                            }
                            else
                            {
                                result.AddRange(_nextData);
                            }
                        }
                        else
                        {
                            // Without @object, each root is returned as a node and its children
                            // are not looked up, so leaf keeps its default.
                            result.Add(data);
                        }
                    }
                }
                catch (Exception)
                {
                    // Rethrows with the original stack trace; the catch adds no handling of its
                    // own.
                    throw;
                }
            }
            // With an object, only children reached through direction "A" are kept; without one,
            // the roots. Whatever order was set above is replaced by ObjectId order.
            result = result.Where(x => x.RelDirToParent == "A" || string.IsNullOrEmpty(@object)).OrderBy(x => x.ObjectId).ToList();
            return result;
        }
        public List<OrmObject> GetRootObjectOMByPeriod(string @object, string @class, string StartDate, string EndDate, RelStructurePath first_rel_structure_path)
        {
            StartDate = StartDate != "" ? StartDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            EndDate = EndDate != "" ? EndDate : StartDate;
            List<OrmObject> result = new List<OrmObject>();
            string _class = first_rel_structure_path.ObjectClass;
            if (@object != "" && @object != null)
                _class = @class;

            // Replaces the shared instance field with a fresh ORM before loading. Both the loads
            // here and the caller's later loads go through this new ORM.
            instance = new ORM();
            List<OrmObject> MdOrmObject = instance.GetMdOrmObjectByPeriod(StartDate, EndDate, "", "");
            // Every relationship in the period; it is used only when no @object is given.
            List<OrmRelationship> ORperiod = instance.GetOrmRelationshipByPeriod(StartDate, EndDate, "", "", "", "", "");
            var OMData = MdOrmObject.Where(x => x.ObjectClass == _class).ToList();
            if (@object != "")
            {
                OMData = OMData.Where(x => x.ObjectID == @object).ToList();
            }
            else
            {
                // Collects the IDs that are RelationshipObject of a relationship with the first
                // step's direction and type whose related class is that step's class; the source
                // class is not checked. Such objects sit below another object and are removed.
                // Example: if O100 links to O200 this way, only O100 stays a root.
                var objectNotAsRoot = ORperiod.Where(z => z.RelationshipClass == first_rel_structure_path.ObjectClass && z.RelationshipDirectory == first_rel_structure_path.RelationDirectory && z.RelationshipType == first_rel_structure_path.RelationType).Select(z => z.RelationshipObject).ToList();
                OMData = OMData.Where(x => !objectNotAsRoot.Contains(x.ObjectID)).ToList();
            }
            return OMData;
        }
        /// <summary>
        /// Loads objects valid in a period from PHROM0001, with optional exact filters on ObjectID
        /// and ObjectClass. An empty argument adds no filter, so passing both empty returns every
        /// class. Each column is copied as a string into a new OrmObject.
        /// </summary>
        public List<OrmObject> GetMdOrmObjectByPeriod(string StartDate, string EndDate, string ObjectID, string ObjectClass)
        {
            List<OrmObject> result = new List<OrmObject>();
            var whereClause = new List<WhereClause>();

            if (!string.IsNullOrEmpty(ObjectID))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "ObjectID",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = ObjectID
                });
            }

            if (!string.IsNullOrEmpty(ObjectClass))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "ObjectClass",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = ObjectClass
                });
            }
            // The date limits are applied in memory after the query, not in the where clauses.
            var OrmObjectDict = db.GetData("PHROM0001", whereClause);
            // A row passes if it is valid on StartDate, valid on EndDate, or lies wholly inside
            // the range; together these tests cover every overlap when StartDate is not after
            // EndDate. Example with range 10–20: row 5–12 passes the first test, 15–25 the second,
            // 12–18 the third, and 21–30 none. An empty EndDate compares below any text, so only
            // rows valid on StartDate pass.
            OrmObjectDict = OrmObjectDict.Where(a => (a["StartDate"].ToString().CompareTo(StartDate) <= 0 && a["EndDate"].ToString().CompareTo(StartDate) >= 0) || (a["StartDate"].ToString().CompareTo(EndDate) <= 0 && a["EndDate"].ToString().CompareTo(EndDate) >= 0) || (a["StartDate"].ToString().CompareTo(StartDate) >= 0 && a["EndDate"].ToString().CompareTo(EndDate) <= 0));

            if (OrmObjectDict.Count() > 0)
            {
                foreach (var _dict in OrmObjectDict)
                {
                    OrmObject _object = new OrmObject();
                    _object.CompanyID = _dict["CompanyID"].ToString();
                    _object.StartDate = _dict["StartDate"].ToString();
                    _object.EndDate = _dict["EndDate"].ToString();
                    _object.ObjectID = _dict["ObjectID"].ToString();
                    _object.ObjectClass = _dict["ObjectClass"].ToString();
                    _object.ObjectDescription = _dict["ObjectDescription"].ToString();
                    _object.Abbreviation = _dict["Abbreviation"].ToString();
                    _object.Notes = _dict["Notes"].ToString();
                    _object.CreateBy = _dict["CreateBy"].ToString();
                    _object.CreateDate = _dict["CreateDate"].ToString();
                    _object.ChangeBy = _dict["ChangeBy"].ToString();
                    _object.ChangeDate = _dict["ChangeDate"].ToString();
                    _object.PositionHead = _dict["PositionHead"].ToString();
                    result.Add(_object);
                }
            }
            return result;
        }
        /// <summary>
        /// Loads relationships valid in a period from PHROM0002, with optional exact filters on
        /// ObjectID, ObjectClass, direction, type and related class; an empty argument adds no
        /// filter. When RelationObjectClass is "E", each row must also pass movement checks before
        /// it is copied into an OrmRelationship.
        /// </summary>
        public List<OrmRelationship> GetOrmRelationshipByPeriod(string StartDate, string EndDate, string ObjectClass, string RelationDirectory, string RelationType, string RelationObjectClass, string ObjectID)
        {
            List<OrmRelationship> result = new List<OrmRelationship>();
            var whereClause = new List<WhereClause>();
            //untuk filter rel berdasarkan active,inactive atau semua
            string isfilter = "1";

            //untuk mendapatkan tanggal untuk filter
            string _start = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            // Only StartDate gets a default here. An empty EndDate then limits the period filter
            // to rows valid on StartDate.
            if (String.IsNullOrEmpty(StartDate))
                StartDate = _start;

            if (!string.IsNullOrEmpty(ObjectID))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "ObjectID",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = ObjectID
                });
            }
            if (!string.IsNullOrEmpty(ObjectClass))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "ObjectClass",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = ObjectClass
                });
            }

            if (!string.IsNullOrEmpty(RelationDirectory))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "RelationshipDirectory",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = RelationDirectory
                });
            }
            if (!string.IsNullOrEmpty(RelationType))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "RelationshipType",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = RelationType
                });
            }
            if (!string.IsNullOrEmpty(RelationObjectClass))
            {
                whereClause.Add(new WhereClause
                {
                    FieldName = "RelationshipClass",
                    Operator = WhereClauseOperator.OpEqual,
                    TargetValue = RelationObjectClass
                });
            }
            // Uses the same in-memory overlap test as GetMdOrmObjectByPeriod.
            var OrmRelationshipDict = db.GetData("PHROM0002", whereClause);
            OrmRelationshipDict = OrmRelationshipDict.Where(a => (a["StartDate"].ToString().CompareTo(StartDate) <= 0 && a["EndDate"].ToString().CompareTo(StartDate) >= 0) || (a["StartDate"].ToString().CompareTo(EndDate) <= 0 && a["EndDate"].ToString().CompareTo(EndDate) >= 0) || (a["StartDate"].ToString().CompareTo(StartDate) >= 0 && a["EndDate"].ToString().CompareTo(EndDate) <= 0));

            if (OrmRelationshipDict.Count() > 0)
            {
                foreach (var _dict in OrmRelationshipDict)
                {
                // isfilter is reset for each row: "1" keeps the row and "0" drops it.
                isfilter = "1";
                //RESCUE MOVEMENT;check terminte/pension to prevent show up in human resource filter
                if (RelationObjectClass == "E")
                {
                    // The check keys on the RelationObjectClass argument, not on the row, so every
                    // row of such a call is checked. The one whereClause list is cleared and
                    // reused for each lookup, and each row can cost up to four more queries.
                    whereClause.Clear();

                    //rescue terminate
                    whereClause.Add(new WhereClause
                    {
                        FieldName = "Parameter",
                        Operator = WhereClauseOperator.OpEqual,
                        TargetValue = "HR_MOV_TYPE_TERMINATE"
                    });
                    // Without the parameter row the code is null, so no movement matches it and
                    // only the pension check applies.
                    var movetypeterminate = db.GetData("PCMEPGENPARAM", whereClause).FirstOrDefault();
                    string movetypeterminatecode = movetypeterminate?["Value1"].ToString();
                    whereClause.Clear();

                    // The row's RelationshipObject is used as the employee ID and is passed as
                    // read, without ToString.
                    var empcode = _dict["RelationshipObject"];


                    //last movement of employee by period
                    whereClause.Add(new WhereClause
                    {
                        FieldName = "EmployeeID",
                        Operator = WhereClauseOperator.OpEqual,
                        TargetValue = empcode
                    });
                    // The movement must be valid on StartDate: it starts on or before it and ends
                    // on or after it.
                    whereClause.Add(new WhereClause
                    {
                        FieldName = "StartDate",
                        Operator = WhereClauseOperator.OpLowerEqualThan,
                        TargetValue = StartDate
                    });
                    whereClause.Add(new WhereClause
                    {
                        FieldName = "EndDate",
                        Operator = WhereClauseOperator.OpGreaterEqualThan,
                        TargetValue = StartDate
                    });
                    whereClause.Add(new WhereClause
                    {
                        FieldName = "MovementType",
                        Operator = WhereClauseOperator.OpEqual,
                        TargetValue = movetypeterminatecode
                    });
                    // One matching terminate movement is enough to drop the row, and the EndDate
                    // of the range is not consulted.
                    var last_terminate_data = db.GetData("PHRPA0002", whereClause);
                    if (last_terminate_data.Count() != 0) //if terminate movement is exist, won't show up in employee filter
                        isfilter = "0";

                    else
                    {
                        whereClause.Clear();

                        //rescue pension 
                        whereClause.Add(new WhereClause
                        {
                            FieldName = "Parameter",
                            Operator = WhereClauseOperator.OpEqual,
                            TargetValue = "HR_MOV_TYPE_PENSION"
                        });
                        // The pension parameter is looked up only when no terminate movement was
                        // found.
                        var movetypecsp = db.GetData("PCMEPGENPARAM", whereClause);
                        whereClause.Clear();

                        // Without a pension parameter row, the pension check is skipped and the
                        // row is kept.
                        if (movetypecsp.Count() > 0)
                        {
                            var _movetypecsp = movetypecsp.FirstOrDefault();
                            string code_movetypecsp = _movetypecsp["Value1"].ToString();

                            //last movement of employee by period
                            whereClause.Add(new WhereClause
                            {
                                FieldName = "EmployeeID",
                                Operator = WhereClauseOperator.OpEqual,
                                TargetValue = empcode
                            });
                            whereClause.Add(new WhereClause
                            {
                                FieldName = "StartDate",
                                Operator = WhereClauseOperator.OpLowerEqualThan,
                                TargetValue = StartDate
                            });
                            whereClause.Add(new WhereClause
                            {
                                FieldName = "EndDate",
                                Operator = WhereClauseOperator.OpGreaterEqualThan,
                                TargetValue = StartDate
                            });
                            whereClause.Add(new WhereClause
                            {
                                FieldName = "MovementType",
                                Operator = WhereClauseOperator.OpEqual,
                                TargetValue = code_movetypecsp
                            });
                            var last_csp_data = db.GetData("PHRPA0002", whereClause);
                            if (last_csp_data.Count() != 0) //if csp movement is exist, won't show up in employee filter
                                isfilter = "0";
                        }
                    }

                }

                // Kept rows are copied column by column as strings, in the order the filtered
                // query yields them.
                if (isfilter == "1")
                {

                        OrmRelationship _Relationship = new OrmRelationship();
                        _Relationship.StartDate = _dict["StartDate"].ToString();
                        _Relationship.EndDate = _dict["EndDate"].ToString();
                        _Relationship.ObjectID = _dict["ObjectID"].ToString();
                        _Relationship.ObjectClass = _dict["ObjectClass"].ToString();
                        _Relationship.RelationshipDirectory = _dict["RelationshipDirectory"].ToString();
                        _Relationship.RelationshipType = _dict["RelationshipType"].ToString();
                        _Relationship.Sequence = _dict["Sequence"].ToString();
                        _Relationship.RelationshipClass = _dict["RelationshipClass"].ToString();
                        _Relationship.RelationshipObject = _dict["RelationshipObject"].ToString();
                        _Relationship.Notes = _dict["Notes"].ToString();
                        _Relationship.CreateBy = _dict["CreateBy"].ToString();
                        _Relationship.CreateDate = _dict["CreateDate"].ToString();
                        _Relationship.ChangeBy = _dict["ChangeBy"].ToString();
                        _Relationship.ChangeDate = _dict["ChangeDate"].ToString();
                        result.Add(_Relationship);
                }
                }
            }
            return result;
        }
    }
}
