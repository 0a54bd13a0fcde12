/*
 * Builds organization object trees, finds root objects, lists context menu entries and runs
 * authorization-filtered searches over ORM objects and relationships as of a key date.
 * GetRelObjectTreeAsync resolves the relation structure, picks roots through GetRootObjectOM and
 * loads the relationships, objects and icons that are valid on the date. It then returns either
 * the roots or one level of children built by GetNextRelObjectAsync, and GetObjectORM places that
 * child list under the requested object. SearchByObject filters PHROM0001 rows by date range and
 * prefixes, narrows them with the ObjectID list from GetORMAutorization, where "*" means
 * unrestricted, and pages the result. Dates are compared as strings with CompareTo, so every date
 * value must share one sortable format.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Business.AuthorizationObject;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Core.Application.Message;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {
        /// <summary>
        /// Returns an empty list when the token resolves to no user, so callers cannot tell an
        /// expired session from an empty tree.
        /// </summary>
        public List<ObjectTree> GetRelObjectTreeAsync(string @object, string @class, string rel_structure_code, string keyDate, string Token)
        {
            List<ObjectTree> resultTrees = new List<ObjectTree>();
            UserData user = UserData.GetByToken(Token);
            if (user != null)
            {
                try
                {
                    // An empty keyDate falls back to today's date in the DB8 string format, and
                    // every validity filter below compares against this value.
                    string now8 = (keyDate != "" ? keyDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now));
                    var relStructureRoot = GetRelStructurePath(rel_structure_code);
                    // Only rows with direction "A" are kept. If no path is left, First() throws
                    // InvalidOperationException, which reaches the caller through the rethrow
                    // below.
                    if (relStructureRoot.Count() > 0)
                        relStructureRoot = relStructureRoot.Where(x => x.RelationDirectory == "A").ToList();
                    RelStructurePath first_rel_structure_path = relStructureRoot.First();
                    // keyDate is passed unchanged because GetRootObjectOM applies the same
                    // empty-means-today default itself.
                    var om = @object != "" || @class != "" ? GetRootObjectOM(@object, @class, keyDate, first_rel_structure_path) : GetRootObjectOM("", @class, keyDate, first_rel_structure_path);
                    var AllOrmRelationship = instance.GetOrmRelationship(now8);
                    // Keeps relationships that match some structure row on class, direction, type
                    // and related class and are valid on now8. Validity is inclusive at both ends,
                    // so a row whose EndDate equals now8 is still included.
                    var ormRelationship = (from z in relStructureRoot
                                          from x in AllOrmRelationship
                                          where x.ObjectClass == z.ObjectClass &&
                                          x.RelationshipDirectory == z.RelationDirectory &&
                                          x.RelationshipType == z.RelationType &&
                                          x.RelationshipClass == z.RelationObjectClass &&
                                          (x.StartDate.CompareTo(now8) <= 0 && !(x.EndDate.CompareTo(now8) < 0))
                                          select x).ToList();
                    // Two fixed relationship sets are loaded once here, chosen by the literal
                    // arguments, and are handed to every GetNextRelObjectAsync call instead of
                    // being queried for each root.
                    var ormPosition = instance.GetOrmRelationship(now8, "O", "A", "002", "P");
                    var ormHolder = instance.GetOrmRelationship(now8, "P", "A", "003", "E");
                    var mdORMObject = instance.GetMdOrmObject(now8);
                    var phrcm0001 = instance.GetPhrcm0001();
                    // Objects of any class on either side of a structure row, valid on now8. The
                    // cross join can yield the same object once per matching row, which is why
                    // Distinct is applied.
                    var objects = (from z in relStructureRoot
                                  from x in mdORMObject
                                  where (x.ObjectClass == z.ObjectClass || x.ObjectClass == z.RelationObjectClass) &&
                                  (x.StartDate.CompareTo(now8) <= 0 && !(x.EndDate.CompareTo(now8) < 0))
                                  select x).Distinct().ToList();
                    // Icon rows are matched by class only, with no date filter.
                    var images = (from z in relStructureRoot
                                  from x in phrcm0001
                                  where x.ObjectClass == z.ObjectClass ||
                                  x.ObjectClass == z.RelationObjectClass
                                  select x).Distinct().ToList();

                    foreach (var item in om)
                    {
                        //Data Parent
                        ObjectTree pt = new ObjectTree();
                        // Id joins class and ID, so class "O" with ID "100" becomes "O100".
                        pt.Id = item.ObjectClass + item.ObjectID;
                        pt.CompanyID = item.CompanyID;
                        pt.ObjectId = item.ObjectID;
                        pt.ObjectType = item.ObjectClass;
                        pt.Text = item.ObjectID + " - " + item.ObjectDescription;
                        pt.TextObject = item.ObjectDescription;
                        pt.Abbreviation = item.Abbreviation;
                        // A root has no parent, so the parent link fields are left empty.
                        pt.RelDirToParent = "";
                        pt.RelTypeToParent = "";
                        pt.ParObjectType = "";
                        pt.ParObjectId = "";
                        pt.StartDate = item.StartDate;
                        pt.EndDate = item.EndDate;
                        // The first icon row for the class supplies the icon. With none, iconCls
                        // keeps its default.
                        var ic = images.Where(x => x.ObjectClass == item.ObjectClass).FirstOrDefault();
                        if (ic != null)
                        {
                            pt.iconCls = ic.Icon;
                        }

                        if (pt.ObjectType == "O")
                        {
                            // Only class "O" nodes carry a cost center, looked up for the same key
                            // date.
                            pt.CostCenter = GetCostCenter(pt.ObjectId, "O", now8);
                        }

                        // When a specific object is requested, the root node itself is not
                        // returned. It only serves as the parent from which its direct children
                        // are built.
                        if (!string.IsNullOrEmpty(@object))
                        {
                            //Rel Dir From Parent
                            var childs = GetNextRelObjectAsync(relStructureRoot, ormRelationship, ormPosition, ormHolder, objects, images, pt, keyDate);
                            if (childs.Count() == 0)
                                pt.leaf = true;
                            else
                                pt.leaf = false;
                            if (@class == "CG")
                            {
                                // For class "CG", children are grouped by ObjectType in descending
                                // order.
                                var temp = childs.OrderByDescending(a => a.ObjectType);
                                resultTrees.AddRange(temp);
                            }
                            else if (@class == "O")
                            {
                                var temp = childs.OrderByDescending(a => a.IsHeadPosition);
                                // The second sort re-sorts by ObjectType. LINQ ordering is stable,
                                // so within one ObjectType the head positions from the first sort
                                // stay first.
                                temp = temp.OrderByDescending(a => a.ObjectType);
                                resultTrees.AddRange(temp);
                            }
                            else
                            {
                                resultTrees.AddRange(childs);
                            }
                        }
                        else
                        {
                            // Without an object, each root object found becomes one top-level node
                            // with no children loaded.
                            resultTrees.Add(pt);
                        }
                    }
                }
                catch (Exception)
                {
                    // A bare throw rethrows with the original stack trace intact.
                    throw;
                }
            }
            return resultTrees;
        }

        /// <summary>
        /// Picks root objects valid on the key date. With an object ID, the caller's class is used
        /// and the list is filtered to that ID. Otherwise, objects of the structure's first class
        /// are kept unless they are the target of a valid relationship with that class, direction
        /// and type. For example, if some object relates to "200", then "200" is dropped and an
        /// unrelated "100" stays.
        /// </summary>
        public List<OrmObject> GetRootObjectOM(string @object, string @class, string keyDate, RelStructurePath first_rel_structure_path)
        {
            string now = (keyDate != "" ? keyDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now));
            List<OrmObject> result = new List<OrmObject>();
            string _class = first_rel_structure_path.ObjectClass;
            if (!string.IsNullOrEmpty(@object))
            {
                _class = @class;
            }
            var om = instance.GetMdOrmObject(now);
            var ormRelationship = instance.GetOrmRelationship(now);
            var om1 = om.Where(x => x.ObjectClass == _class && (x.StartDate.CompareTo(now) <= 0 && !(x.EndDate.CompareTo(now) < 0))).ToList();
            if (@object != "")
            {
                om1 = om1.Where(x => x.ObjectID == @object).ToList();
            }
            else
            {
                var objectNotAsRoot = ormRelationship.Where(z => z.RelationshipClass == first_rel_structure_path.ObjectClass &&
                                                                 z.RelationshipDirectory == first_rel_structure_path.RelationDirectory &&
                                                                 z.RelationshipType == first_rel_structure_path.RelationType && 
                                                                 (z.StartDate.CompareTo(now) <= 0 && !(z.EndDate.CompareTo(now) < 0)))
                                                     .Select(z => z.RelationshipObject)
                                                     .ToList();
                om1 = om1.Where(x => !objectNotAsRoot.Contains(x.ObjectID)).ToList();
            }
            return om1;
        }

        /// <summary>
        /// Wraps the requested object in a tree node whose children come from
        /// GetRelObjectTreeAsync. Failures are reported through errorMessage instead of being
        /// thrown.
        /// </summary>
        public List<ObjectTree> GetObjectORM(string @class, string @object, string tree_struct_code, string sdate, string edate, string Token, ref string errorMessage)
        {
            List<ObjectTree> lresult = new List<ObjectTree>();
            try
            {
                UserData user = UserData.GetByToken(Token);
                if (user == null)
                {
                    // A missing user returns an empty list with this message set.
                    errorMessage = "Session Expired";
                    return lresult;
                }
                var om = instance.GetMdOrmObject(sdate, @class, @object);
                var child = GetRelObjectTreeAsync(@object, @class, tree_struct_code, sdate, Token);
                var iconCls = GetPhrcm0001(@class).FirstOrDefault();
                // Versions are ordered by EndDate with the latest first. Every version receives
                // the same child list instance, computed once for sdate.
                var result = (from x in om.OrderByDescending(x => x.EndDate)
                                select new ObjectTree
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
                                    children = child,
                                    leaf = false
                                }).ToList();
                // lresult is only replaced after the projection succeeds, so an exception leaves
                // it empty.
                lresult = result;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            return lresult;
        }

        /// <summary>
        /// Counts phrom0002 rows with direction "A" for this object and class, and returns the
        /// count as a string.
        /// </summary>
        public string CountChild(string ObjectID, string ObjectClass)
        {
            List<WhereClause> whData = new List<WhereClause>();
            whData.Add(new WhereClause()
            {
                FieldName = "ObjectID",
                Operator = WhereClauseOperator.Equals,
                TargetValue = ObjectID,
            });
            whData.Add(new WhereClause()
            {
                FieldName = "ObjectClass",
                Operator = WhereClauseOperator.Equals,
                TargetValue = ObjectClass,
            });
            whData.Add(new WhereClause()
            {
                FieldName = "RelationshipDirectory",
                Operator = WhereClauseOperator.Equals,
                TargetValue = "A"
            });
            var a = db.GetDataCountExistRecord("phrom0002", whData);
            return a.ToString();
        }

        /// <summary>
        /// Builds "Add &lt;description&gt; Below" entries by joining phrcm0003 rows for the class
        /// with the icon rows of their related class. Classes P, E, A and AP always get an empty
        /// menu.
        /// </summary>
        public List<ObjectContexMenu> GetContextMenuData(string @class)
        {
            List<ObjectContexMenu> model = new List<ObjectContexMenu>();
            var images = GetPhrcm0001();
            var phrcm0003 = GetPhrcm0003();
            var contextMenu = (from z in phrcm0003
                               from x in images
                               where z.RelationObjectClass == x.ObjectClass &&
                               z.ObjectClass == @class && z.ObjectClass != "P" && z.ObjectClass != "E" &&  z.ObjectClass != "A" && z.ObjectClass != "AP"
                               select new ObjectContexMenu
                               {
                                   ChildObj = z.RelationObjectClass,
                                   Text = "Add " + x.ObjectClassDescription + " Below",
                                   Des = x.ObjectClassDescription,
                               }).ToList();
            model.AddRange(contextMenu);
            return model;
        }

        public List<Dictionary<string, object>> GetORMAutorization(string ObjectClass, string MenuID, string Token)
        {
            // Restores '+' characters that turn into spaces when a token passes through URL query
            // decoding.
            Token = Token.Replace(' ', '+');
            List<Dictionary<string, object>> authlistORM = new List<Dictionary<string, object>>();
            bool autWeb = true;
            List<WhereClause> configWhere = new List<WhereClause>();
            configWhere.Add(new WhereClause { FieldName = "ConfigName", Operator = WhereClauseOperator.Equals, TargetValue = "SYSAUHTORIZATION" });
            configWhere.Add(new WhereClause { FieldName = "Active", Operator = WhereClauseOperator.Equals, TargetValue = "1" });
            configWhere.Add(new WhereClause { FieldName = "Value", Operator = WhereClauseOperator.Equals, TargetValue = "true" });
            // Authorization is enforced only when an active SYSAUHTORIZATION config row has Value
            // "true". Otherwise the result is a single wildcard entry.
            var configEpa = db.GetData("PCMEPAPPCONFIG", configWhere);
            if (configEpa.Count() == 0)
                autWeb = false;
            if (autWeb)
            {
                AuthObject _authObject = new AuthObject();
                var lObject = _authObject.ListObjectAuth(MenuID, Token);
                // Only authorization entries for the requested object class are considered.
                var objectau = lObject.Where(x => x["ObjectClass"].ToString() == ObjectClass).ToList();
                // If the user has no entries for this class, the list stays empty, and
                // SearchByObject then returns no data.
                if (objectau.Count > 0)
                {
                    #region ObjectID
                    // Entries exist for the class but none restrict ObjectID, so access falls back
                    // to the wildcard below.
                    var withObject = objectau.Where(x => x["FieldName"].ToString() == "ObjectID");
                    if (withObject.Count() > 0)
                    {
                        // A single "*" value overrides any explicit ID lists.
                        var withAsterisk = withObject.Where(x => x["Value"].ToString() == "*");
                        if (withAsterisk.Count() > 0)
                        {

                            Dictionary<string, object> a = new Dictionary<string, object>();
                            a.Add("ObjectID", "*");
                            authlistORM.Add(a);
                        }
                        else
                        {

                            var dAuthORM = withObject.ToList();
                            foreach (var item in dAuthORM)
                            {
                                // Each value holds comma-separated IDs, so "100,200" adds two
                                // entries. The parts are not trimmed, so "100, 200" yields " 200".
                                var authORM = item["Value"].ToString().Split(',');
                                for (int i = 0; i < authORM.Length; i++)
                                {
                                    var authB = new Dictionary<string, object>();
                                    authB.Add("ObjectID", authORM[i]);
                                    authlistORM.Add(authB);
                                }
                            }
                        }
                    }
                    else
                    {
                        Dictionary<string, object> a = new Dictionary<string, object>();
                        a.Add("ObjectID", "*");
                        authlistORM.Add(a);
                    }

                    #endregion
                }
            }
            else
            {
                Dictionary<string, object> a = new Dictionary<string, object>();
                a.Add("ObjectID", "*");
                authlistORM.Add(a);
            }

            return authlistORM;
        }

        /// <summary>
        /// Searches objects with optional prefix filters, keeps only the rows the user is
        /// authorized for, and returns one page together with the total match count.
        /// </summary>
        public SolreraResult SearchByObject(string StartDate, string EndDate, string ObjectID,string ObjectClass, string ObjectClassTarget, string ObjectDescription, string Abbreviation, string MenuID, string TreeStructCode, string page, string start, string limit, string Token)
        {
            SolreraResult res = new SolreraResult();
            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            List<WhereClause> whData = new List<WhereClause>();
            Token = Token.Replace(' ', '+');
            // An empty authorization list skips the query entirely and leaves res at its defaults.
            List<Dictionary<string, object>> authlistORM = GetORMAutorization(ObjectClass, MenuID, Token); 
            if (authlistORM.Count() > 0)
            { 
                // A row must start on or before StartDate and end on or after EndDate, so its
                // validity has to cover the whole requested range.
                whData.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqualsTo, TargetValue = StartDate });
                whData.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = EndDate });
                if (ObjectID != "")
                {
                    whData.Add(new WhereClause() { FieldName = "ObjectID", Operator = WhereClauseOperator.StartsWith, TargetValue = ObjectID });
                }
                if (ObjectClass != "")
                {
                    // The filter is added only when ObjectClass is set, but it matches on
                    // ObjectClassTarget. ObjectClass itself selects the authorization entries.
                    whData.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equals, TargetValue = ObjectClassTarget });
                }
                if (ObjectDescription != "")
                {
                    whData.Add(new WhereClause() { FieldName = "ObjectDescription", Operator = WhereClauseOperator.StartsWith, TargetValue = ObjectDescription });
                }
                if (Abbreviation != "")
                {
                    whData.Add(new WhereClause() { FieldName = "Abbreviation", Operator = WhereClauseOperator.StartsWith, TargetValue = Abbreviation });
                }
                var result = db.GetData("PHROM0001", whData);
                if (result.Count() > 0)
                {
                    // A wildcard entry admits every row without checking each one.
                    var withAsterisk = authlistORM.Where(x => x["ObjectID"].ToString() == "*");
                    if (withAsterisk.Count() > 0)
                    {
                        data = result.ToList();
                    }
                    else
                    {
                        foreach (var item in result)
                        {
                            var stop = false;
                            // Rows are checked one by one against the ID list and the tree
                            // structure, with a fresh stop flag for each row.
                            var authorised = CekORMAuth(StartDate, EndDate, authlistORM, item, TreeStructCode, ref stop);

                            if (authorised)
                            {                               
                                data.Add(item);
                            }
                        }
                    }
                }

            }

            if (data.Count() > 0)
            {              
                // totalRecords is counted before paging, so the client gets the full match count.
                // For example, 45 matches with start 20 and limit 20 return rows 21 to 40, with
                // totalRecords 45.
                res.totalRecords = data.Count();
                // start and limit are parsed only when data exists, and non-numeric values throw
                // FormatException.
                var st = int.Parse(start);
                var l = int.Parse(limit);
                data = data.Skip(st).Take(l).ToList();
                res.data = data;
            }
            
            // When nothing matches, res is returned with data and totalRecords left unset.
            return res;
            
        }
 
    }

}
