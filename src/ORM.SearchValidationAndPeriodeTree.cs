/*
 * Finds objects whose StartDate falls in a date window, keeps the ones the caller's authorization
 * rows allow and returns them one page at a time; it also builds object trees for a period along a
 * relationship structure. SearchByObjectValidation reads rows straight from the database. It then
 * either accepts them all, when an authorization row carries ObjectID "*", or asks CekORMAuth
 * about each row. GetObjectORMPeriode wraps the objects of one class in nodes whose children come
 * from GetRelObjectTreeAsyncPeriode. That method picks roots with GetRootObjectOMPeriode and
 * expands them with GetNextRelObjectAsync. The tree methods share the instance field, which
 * GetRelObjectTreeAsyncPeriode replaces with a new ORM before its lookups.
 */
using SoldeVex.PriveBex.Business.AuthorizationObject;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Data;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Core.Util;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {
        /// <summary>
        /// Returns the page in both mr and data. obj gets the comma-separated ObjectIDs of every
        /// accepted row, not only those on the page, and is appended to, so it starts from whatever
        /// the caller passed in.
        /// </summary>
        public SolreraResult SearchByObjectValidation(string StartDate, string EndDate, string ObjectID, string ObjectClass, string ObjectClassTarget, string ObjectDescription, string Abbreviation, string MenuID, string TreeStructCode, string page, string start, string limit, string Token, ref List<Dictionary<string, object>> data, ref string obj)
        {
            SolreraResult mr = new SolreraResult();
            data = new List<Dictionary<string, object>>();
            var k = new List<Dictionary<string, object>>();
            var whereClauses = new List<WhereClause>();
            // Puts back plus signs in the token, since URL form decoding turns '+' into a space.
            Token = Token.Replace(' ', '+');
            // These are the authorization rows for this class and menu; with none, the method
            // returns an empty result and leaves obj unchanged.
            var orm_auth = GetORMAutorization(ObjectClass, MenuID, Token);
            StringBuilder query = new StringBuilder();
            string errorMsg = string.Empty;
            
            if (orm_auth.Count() > 0)
            {
                #region where clause
                // Each filled filter becomes one WHERE condition, and an empty string means no
                // filter on that field. ObjectID and ObjectClass match exactly, while the two text
                // fields match by Contains.
                if (ObjectID != "")
                {
                    whereClauses.Add(new WhereClause { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = ObjectID });
                }
                if (ObjectClass != "")
                {
                    // This condition is switched on by ObjectClass, while the value compared is
                    // ObjectClassTarget.
                    whereClauses.Add(new WhereClause { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = ObjectClassTarget });
                }
                if (ObjectDescription != "")
                {
                    whereClauses.Add(new WhereClause { FieldName = "ObjectDescription", Operator = WhereClauseOperator.Contains, TargetValue = ObjectDescription });
                }
                if (Abbreviation != "")
                {
                    whereClauses.Add(new WhereClause { FieldName = "Abbreviation", Operator = WhereClauseOperator.Contains, TargetValue = Abbreviation });
                }
                #endregion

                // The date window sits in an inner query aliased tblr, so the generated WHERE text
                // can be appended after it. Both bounds are inclusive: bounds A and B keep every
                // row with A <= StartDate <= B.
                string jvSql = string.Format(" SELECT * FROM (SELECT * FROM PHROM0001 WITH (NOLOCK) WHERE StartDate >= '{0}' AND StartDate <= '{1}') AS tblr ", EscapeSqlValue(StartDate), EscapeSqlValue(EndDate));
                
                DbParameter[] dbParameterValue = new DbParameter[0];
                DbParameter[] dbParameterResult = new DbParameter[0];

                // Builds the WHERE text and fills dbParameterValue by reference with the values it
                // needs. The text is built even with no conditions, but it is only appended when
                // there is at least one.
                string jvFormat = db.ConstructSQLQueryWhereClause(whereClauses, ref dbParameterValue);

                query.Append(jvSql);
                if (whereClauses.Count > 0)
                {
                    query.Append(jvFormat);
                }

                // Connects through a separate DbAccess built from the SolreraDataAccess config
                // section. If the section is missing, it is null here and the next line throws a
                // NullReferenceException.
                DataConfigSection section = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
                DbAccess access = new DbAccess(section.DatabaseType, section.Server, section.Database, section.User, section.Password);

                // Runs the composed query with the parameters from ConstructSQLQueryWhereClause;
                // errorMsg receives any error text.
                var objData = access.ExecuteToDictionary(dbParameterValue, ref dbParameterResult, query.ToString(), ref errorMsg);
                if (objData.Count() > 0)
                {
                    // An authorization row whose ObjectID is "*" grants every fetched row, so the
                    // per-row check is skipped.
                    var withAsterisk = orm_auth.Where(x => x["ObjectID"].ToString() == "*");
                    if (withAsterisk.Count() > 0)
                    {
                        k = objData.ToList();
                        foreach (Dictionary<string, object> item in objData)
                        {
                            if (obj == "")
                            {
                                obj = item["ObjectID"].ToString();
                            }
                            else
                            {
                                obj = obj + "," + item["ObjectID"].ToString();
                            }
                        }
                    }
                    else
                    {
                        // Without a wildcard, a row is kept only when CekORMAuth accepts it, and
                        // kept rows stay in database order.
                        foreach (Dictionary<string, object> item in objData)
                        {
                            bool stop = false;
                            // Each row is checked against the authorization rows within the date
                            // range and tree structure; stop is required by the call but its value
                            // is not used here.
                            bool filter = CekORMAuth(StartDate, EndDate, orm_auth, item, TreeStructCode, ref stop);
                            if (filter)
                            {
                                k.Add(item);
                                if (obj == "")
                                {
                                    obj = item["ObjectID"].ToString();
                                }
                                else
                                {
                                    obj = obj + "," + item["ObjectID"].ToString();
                                }
                            }
                        }
                    }
                }
            }
            // totalRecords is the count before paging. Example: 25 accepted rows with start "20"
            // and limit "10" give rows 20 to 24 and totalRecords 25.
            if (k.Count() > 0)
            {
                mr.totalRecords = k.Count();
                // start and limit are parsed only when something matched; text that is not an
                // integer throws FormatException out of the method.
                int i = int.Parse(start);
                int count = int.Parse(limit);
                k = k.Skip(i).Take(count).ToList();
                mr.data = k;
                data = k;
            }
            // With no match, mr keeps its default values and data stays the empty list created
            // above.
            return mr;
        }

        /// <summary>
        /// Returns one node per object of the class in the period, newest EndDate first. An unknown
        /// token or any exception yields an empty list with errorMessage set.
        /// </summary>
        public List<ObjectTree> GetObjectORMPeriode(string @class, string @object, string tree_struct_code, string sdate, string edate, string Token, ref string errorMessage)
        {
            var result = new List<ObjectTree>();
            try
            {
                UserData UserData = UserData.GetByToken(Token);

                if (UserData == null)
                {
                    errorMessage = "Session Expired";
                    return result;
                }

                // Reads the objects of the given class and id within sdate to edate through the
                // shared instance field.
                var OrmObjects = instance.GetMdOrmObjectPeriode(sdate, edate, @class,@object);
                // The children are computed once for this class, object and structure, then
                // attached to every node below.
                var child_ = GetRelObjectTreeAsyncPeriode(@object, @class, tree_struct_code, sdate, edate, Token);
                // Without a Phrcm0001 row for the class the nodes get no icon.
                var Phrcm0001 = GetPhrcm0001(@class).FirstOrDefault();

                // All nodes share the same child_ list instance, so changing one node's children
                // changes them for all.
                var childs = OrmObjects.OrderByDescending(x => x.EndDate)
                    .Select(x => new ObjectTree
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
                        iconCls = Phrcm0001?.Icon,
                        children = child_,
                        leaf = false
                    }).ToList();

                result = childs;
            }
            catch (Exception Ex)
            {
                // Exceptions from the child tree end up here as errorMessage, for example a
                // structure with no direction "A" path.
                errorMessage = Ex.Message;
            }

            return result;
        }
        /// <summary>
        /// Builds the related objects for a structure and period. Returns an empty list for an
        /// unknown token; any exception goes to the caller.
        /// </summary>
        public List<ObjectTree> GetRelObjectTreeAsyncPeriode(string @object, string @class, string rel_structure_code, string keyStartDate, string keyEndDate, string Token)
        {
            var result = new List<ObjectTree>();
            var p = UserData.GetByToken(Token);
            if (p == null)
            {
                return result;
            }
            try
            {
                // An empty period bound falls back to today's date, in the string form
                // DatetimeToDateStrDB8 gives.
                keyStartDate = keyStartDate != "" ? keyStartDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
                keyEndDate = keyEndDate != "" ? keyEndDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

                var RelStructurePaths = GetRelStructurePath(rel_structure_code);
                if (RelStructurePaths.Count() > 0)
                {
                    // Only paths with relation direction "A" are used for the roots,
                    // relationships, objects and icons below.
                    RelStructurePaths = RelStructurePaths.Where(x => x.RelationDirectory == "A").ToList();
                }

                // Throws when the structure has no direction "A" path.
                RelStructurePath first_rel_structure_path = RelStructurePaths.First();

                // Replaces the shared instance field; the lookups below and GetRootObjectOMPeriode
                // read through this new object.
                instance = new ORM();
                List<OrmObject> root = ((@object != "") || (@class != "")) ? GetRootObjectOMPeriode(@object, @class, keyStartDate, keyEndDate, first_rel_structure_path) : GetRootObjectOMPeriode("", @class, keyStartDate, keyEndDate, first_rel_structure_path);
                
                List<OrmRelationship> AllOrmRelationship = instance.GetOrmRelationshipPeriode(keyStartDate, keyEndDate);
                // Pairs each path with every relationship in the period and keeps the
                // relationships whose class, direction, type and related class match a path. A
                // relationship matching two paths therefore appears twice, and the work grows with
                // paths times relationships.
                List<OrmRelationship> OrmRelationship = RelStructurePaths
                    .SelectMany(z => AllOrmRelationship, (z, x) => new { z, x })
                    .Where(a => a.x.ObjectClass == a.z.ObjectClass && a.x.RelationshipDirectory == a.z.RelationDirectory
                    && a.x.RelationshipType == a.z.RelationType && a.x.RelationshipClass == a.z.RelationObjectClass)
                    .Select(a => a.x).ToList();

                // Two extra relationship sets, fetched with fixed filter values, are passed to
                // GetNextRelObjectAsync; only the second is narrowed to @object.
                List<OrmRelationship> OrmRelationshipNonFormal = instance.GetOrmRelationshipPeriode(keyStartDate, keyEndDate, "O", "A", "002", "P", "");
                List<OrmRelationship> OrmRelationshipNonJobPosition = instance.GetOrmRelationshipPeriode(keyStartDate, keyEndDate, "P", "A", "003", "E", @object);

                List<OrmObject> MdOrmObject = instance.GetMdOrmObjectPeriode(keyStartDate, keyEndDate);
                List<Phrcm0001> AllPhrcm0001 = instance.GetPhrcm0001();

                // Keeps objects whose class is on either side of any path. Distinct, using the
                // type's equality, removes the repeats that arise when an object matches several
                // paths.
                List<OrmObject> OrmObjects = RelStructurePaths
                    .SelectMany(z => MdOrmObject, (z, x) => new { z, x })
                    .Where(a => a.x.ObjectClass == a.z.ObjectClass || a.x.ObjectClass == a.z.RelationObjectClass)
                    .Select(a => a.x).Distinct().ToList();

                // Icon rows are chosen the same way as the objects above and looked up per node by
                // class.
                List<Phrcm0001> Phrcm0001 = RelStructurePaths.SelectMany(z => AllPhrcm0001, (z, x) => new { z, x }).Where(a => a.x.ObjectClass == a.z.ObjectClass || a.x.ObjectClass == a.z.RelationObjectClass).Select(a => a.x).Distinct().ToList();
                // Each root becomes a node with empty parent fields, since it has no parent in
                // this tree.
                foreach (OrmObject item in root)
                {
                    var temp = new ObjectTree();
                    temp.Id = item.ObjectClass + item.ObjectID;
                    temp.CompanyID = item.CompanyID;
                    temp.ObjectId = item.ObjectID;
                    temp.ObjectType = item.ObjectClass;
                    temp.Text = item.ObjectID + " - " + item.ObjectDescription;
                    temp.TextObject = item.ObjectDescription;
                    temp.Abbreviation = item.Abbreviation;
                    temp.RelDirToParent = "";
                    temp.RelTypeToParent = "";
                    temp.ParObjectType = "";
                    temp.ParObjectId = "";
                    temp.StartDate = item.StartDate;
                    temp.EndDate = item.EndDate;

                    var icn = Phrcm0001.Where(x => x.ObjectClass == item.ObjectClass).FirstOrDefault();
                    if (icn != null) temp.iconCls = icn.Icon;

                    // Only nodes of class "O" get a cost center, looked up at the start of the
                    // period.
                    if (temp.ObjectType == "O")
                    {
                        temp.CostCenter = GetCostCenter(temp.ObjectId, "O", keyStartDate);
                    }

                    // When an object is given, the root itself is not returned. It is passed as
                    // the parent to GetNextRelObjectAsync, and its children go into the result.
                    // Without an object, the root nodes themselves are returned.
                    if (!string.IsNullOrEmpty(@object))
                    {
                        var temp_child = GetNextRelObjectAsync(RelStructurePaths, OrmRelationship, OrmRelationshipNonFormal, OrmRelationshipNonJobPosition, OrmObjects, Phrcm0001, temp, keyStartDate);
                        if (temp_child.Count() == 0) temp.leaf = true; else temp.leaf = false;

                        if (@class == "CG")
                        {
                            // The final sort by ObjectId is stable, so the orders chosen here only
                            // decide among nodes with the same ObjectId.
                            var temp_child_mod = temp_child.OrderByDescending(a => a.ObjectType);
                            result.AddRange(temp_child_mod);
                        }
                        else if (@class == "O")
                        {
                            // OrderByDescending is a stable sort, so the second sort orders by
                            // ObjectType while keeping head positions first among equal types. For
                            // example, two nodes of the same type, one a head, come out with the
                            // head first.
                            var temp_child_mod = temp_child.OrderByDescending(a => a.IsHeadPosition);
                            temp_child_mod = temp_child_mod.OrderByDescending(a => a.ObjectType);
                            result.AddRange(temp_child_mod);
                        }
                        else
                        {
                            result.AddRange(temp_child);
                        }
                    }
                    else
                    {
                        result.Add(temp);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so the exception reaches the caller.
                throw;
            }

            // With an object, only nodes linked to their parent with direction "A" are kept;
            // without one, the roots are kept. Either way sorted by ObjectId.
            result = result.Where(x=>x.RelDirToParent == "A" || string.IsNullOrEmpty(@object)).OrderBy(x=>x.ObjectId).ToList();
            return result;
        }
        /// <summary>
        /// Picks the tree roots for the period. When an object is given, the root is that object in
        /// the given class. Otherwise the roots are every object of the first path's class except
        /// those listed as RelationshipObject by a relationship matching that path's class,
        /// direction and type. If object 10 is listed that way, 10 is left out.
        /// </summary>
        public List<OrmObject> GetRootObjectOMPeriode(string @object, string @class, string stDate, string enDate, RelStructurePath first_rel_structure_path)
        {
            string StartDate = stDate != "" ? stDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            String enddate = enDate != "" ? enDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            var _class = first_rel_structure_path.ObjectClass;
            if (!string.IsNullOrEmpty(@object))
            {
                _class = @class;
            } 
            // All objects and relationships of the period are loaded, then filtered in memory.
            var OrmObject = instance.GetMdOrmObjectPeriode(StartDate, enddate);
            var OrmRelationship = instance.GetOrmRelationshipPeriode(StartDate, enddate);
            var Root = OrmObject.Where(x => x.ObjectClass == _class).ToList();
            if (@object != "")
            {
                Root = Root.Where(x => x.ObjectID == @object).ToList();
            }
            else
            {
                List<string> objectNotAsRoot = OrmRelationship.Where(z => z.RelationshipClass == first_rel_structure_path.ObjectClass &&
                    z.RelationshipDirectory == first_rel_structure_path.RelationDirectory &&
                    z.RelationshipType == first_rel_structure_path.RelationType).Select(z => z.RelationshipObject).ToList();

                Root = Root.Where(x => !objectNotAsRoot.Contains(x.ObjectID)).ToList();
            }
            return Root;
        }
    }
}
