/*
 * Checks whether an object is covered by a user's organisational authorisation by climbing parent
 * relationships, and builds MPP tree nodes for a root or for a given object at a key date.
 * CekORMAuth reads one relationship row per level from PHROM0002 and compares it with the assigned
 * IDs. On no match it calls itself on the parent until it finds a match or reaches the top,
 * sharing a ref Stop flag across the recursion. GetRelObjectTreeAsyncMPP resolves the caller by
 * token and loads objects, relationships and structure-master rows, filtered by the relationship
 * structure path and the key date. It then turns each class "O" root into a node or, when an
 * object is given, into that object's child nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Business.AuthorizationObject;
using SoldeVex.PriveBex.Business.Budget;
namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {     
        #region Cek Authorization Object
        /// <summary>
        /// untuk mengecek data organisasi berdasarkan data authorization user dengan relationship father - child, relationship antar O unit
        /// </summary>
        /// <param name="StartDate">start date</param>
        /// <param name="EndDate">end date</param>
        /// <param name="dataAuth">data org auth (list of data yg telah di assign pada user, meliputi ObjectID dan ObjectClass)</param>
        /// <param name="CekData">data yang akan di cek apakah mempunyai relationship dengan data organisasi pada authorization user</param>
        /// <param name="TreeStructCode">Tree structure code</param>
        /// <param name="Stop">flag stop</param>
        public bool CekORMAuth(string StartDate, string EndDate, List<Dictionary<string, object>> dataAuth, Dictionary<string, object> CekData, string TreeStructCode, ref bool Stop)
        {
            // Starts false so the loop below keeps checking assigned entries until one grants
            // access.
            bool AuthResult = false;

            // Parent class to look for; it stays "O" when the checked class is first in the
            // structure code or absent from it.
            string cekFirst = "O";
            string cekLast = CekData["ObjectClass"].ToString();

            string[] TCode = TreeStructCode.Split('-');

            // Walks the dash-separated structure code from its second element, so the parent class
            // is the element just before the checked class; e.g. with code "O-P-E" and class "E",
            // cekFirst becomes "P".
            for (int i = 1; i < TCode.Length; i++)
            {
                if (cekLast == TCode[i])
                {
                    cekFirst = TCode[i - 1];
                    break;
                }
            }

            List<WhereClause> clauses = new List<WhereClause>();

            // Together with the next clause, this keeps relationship rows whose validity overlaps
            // the StartDate to EndDate range, not only rows that lie wholly inside it.
            clauses.Add(new WhereClause { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = EndDate });
            clauses.Add(new WhereClause { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = StartDate});

            clauses.Add(new WhereClause { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = CekData["ObjectID"].ToString() });
            clauses.Add(new WhereClause { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = CekData["ObjectClass"].ToString()});

            // Only direction "B" rows pointing to the parent class are read, so each call climbs
            // exactly one level.
            clauses.Add(new WhereClause { FieldName = "RelationshipDirectory", Operator = WhereClauseOperator.Equal, TargetValue = "B" });
            clauses.Add(new WhereClause { FieldName = "RelationshipClass", Operator = WhereClauseOperator.Equal, TargetValue = cekFirst });

            IEnumerable<Dictionary<string, object>> ddOrmR = db.GetData("PHROM0002", clauses);

            // When rows exist, only the first one is compared with the assigned entries; later
            // rows are not used.
            if (ddOrmR.Count() > 0)
            {
                foreach (Dictionary<string, object> da in dataAuth)
                {
                    // Once an entry has granted access, the remaining entries are skipped.
                    if (!AuthResult)
                    {
                        Dictionary<string, object> ormR = new Dictionary<string, object>(ddOrmR.FirstOrDefault());

                        // The row's ObjectID always equals the checked object's ID because the
                        // query filtered on it, so this branch matches when the checked object
                        // itself is assigned.
                        if (ormR["ObjectID"].ToString() == da["ObjectID"].ToString())
                        {
                            AuthResult = true;
                            Stop = true;
                        }
                        else if (ormR["RelationshipObject"].ToString() == da["ObjectID"].ToString())
                        {
                            // The direct parent is assigned, so access is granted without
                            // recursing.
                            AuthResult = true;
                            Stop = true;
                        }
                        else
                        {
                            // Stop is shared by ref through every recursion level. Once a deeper
                            // call has reached a match or the top, later entries at this level do
                            // not recurse again and are denied unless they match directly.
                            if (!Stop)
                            {
                                // The row's ObjectID and ObjectClass keys are removed first
                                // because Dictionary.Add throws on a duplicate key; the parent's
                                // ID and class then take their place in this entry's copy of the
                                // row, so the next entry still sees the checked object.
                                ormR.Remove("ObjectID");
                                ormR.Remove("ObjectClass");
                                ormR.Add("ObjectID", ormR["RelationshipObject"]);
                                ormR.Add("ObjectClass", ormR["RelationshipClass"]);

                                // The recursive call checks the parent against all assigned
                                // entries and may set Stop; its result becomes this level's
                                // result.
                                AuthResult = CekORMAuth(StartDate, EndDate, dataAuth, ormR, TreeStructCode, ref Stop);
                            }
                            else
                            {
                                AuthResult = false;
                                Stop = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // No relationship row means the top of the chain was reached: the check holds only
                // when the object itself is assigned, and Stop ends any enclosing walk.
                AuthResult = dataAuth.Any(da => CekData["ObjectID"].ToString() == da["ObjectID"].ToString());
                Stop = true;
            }

            // Callers should start with Stop false; if it starts true, an unmatched first level is
            // denied without climbing.
            return AuthResult;
        }
        #endregion
        

        #region MPP
        /// <summary>
        /// untuk mendapatkan object dari gambaran masa depan berdasarkan filter(asyncronus)
        /// </summary>
        public List<ObjectTreeMPP> GetRelObjectTreeAsyncMPP(string @object, string @class, string rel_structure_code, string keyDate, string Token)
        {
            // Returned empty when the token resolves to no user.
            List<ObjectTreeMPP> rObj = new List<ObjectTreeMPP>();

            UserData user = UserData.GetByToken(Token);
            if (user == null)
            {
                return rObj;
            }

            var mpp = new MPP();

            try
            {
                // An empty keyDate falls back to today's date from DateConverter; this value
                // drives every validity filter below, while the root lookup receives keyDate as
                // passed.
                string keyDate8 = keyDate != "" ? keyDate : DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);


                List<RelStructurePath> RelStructurePath = GetRelStructurePath(rel_structure_code);

                // Keeps only direction "A" steps of the path; when no step remains, First below
                // throws InvalidOperationException, which the catch passes on to the caller.
                if (RelStructurePath.Count() > 0)
                    RelStructurePath = RelStructurePath.Where(x => x.RelationDirectory == "A").ToList();

                var rSPath = RelStructurePath.First();

                List<OrmObject> rootMdOrmObject = (@object != "" || @class != "") ?
                                                  GetRootObjectOM(@object, @class, keyDate, rSPath) :
                                                  GetRootObjectOM("", @class, keyDate, rSPath);

                //filter object master
                List<OrmObjectMPP> MdOrmObject = GetMdOrmObjectMPP(keyDate8, "O", @object);

                // Pairs every root with every master record and keeps pairs with the same ObjectID
                // whose root class is "O"; a root listed twice yields its master record twice.
                List<OrmObjectMPP> mppOrmObject = rootMdOrmObject.SelectMany(x => MdOrmObject, (x, y) => new { x, y })
                                                                .Where(a => a.x.ObjectID == a.y.ObjectID && a.x.ObjectClass == "O")
                                                                .Select(a => a.y).ToList();

                //filter relationship master
                List<OrmRelationship> AllOrmRelationship = instance.GetOrmRelationship(keyDate8);

                // Keeps relationships that match any path step on class, direction, type and
                // related class and are valid at keyDate8; dates are compared as strings with
                // CompareTo.
                List<OrmRelationship> rOrmRel = RelStructurePath.SelectMany(z => AllOrmRelationship, (z, x) => new { z, x })
                                                                .Where(a => a.x.ObjectClass == a.z.ObjectClass &&
                                                                            a.x.RelationshipDirectory == a.z.RelationDirectory &&
                                                                            a.x.RelationshipType == a.z.RelationType &&
                                                                            a.x.RelationshipClass == a.z.RelationObjectClass &&
                                                                            a.x.StartDate.CompareTo(keyDate8) <= 0 &&
                                                                            a.x.EndDate.CompareTo(keyDate8) >= 0)
                                                                .Select(a => a.x).ToList();

                //filter relationship structure P-A-002-O / O-A-002-P
                List<OrmRelationship> rOrmRel002 = instance.GetOrmRelationship(keyDate8, "O", "A", "002", "P");

                //filter relationship structure E-A-003-P / P-A-003-E
                List<OrmRelationship> rOrmRel003 = instance.GetOrmRelationship(keyDate8, "P", "A", "003", "E");

                //List relationship structure master
                List<Phrcm0001> phrcm0001 = instance.GetPhrcm0001();


                //filter object mpp
                List<OrmObjectMPP> ormObjectMPP = RelStructurePath.SelectMany(z => MdOrmObject, (z, x) => new { z, x })
                                                .Where(a => (a.x.ObjectClass == a.z.ObjectClass || a.x.ObjectClass == a.z.RelationObjectClass)
                                                            && a.x.StartDate.CompareTo(keyDate8) <= 0
                                                            && a.x.EndDate.CompareTo(keyDate8) >= 0)
                                                .Select(a => a.x).Distinct().ToList();

                //filter structure path
                List<Phrcm0001> rPhrcm0001 = RelStructurePath.SelectMany(z => phrcm0001, (z, x) => new { z, x })
                                                            .Where(a => a.x.ObjectClass == a.z.ObjectClass || a.x.ObjectClass == a.z.RelationObjectClass)
                                                            .Select(a => a.x).Distinct().ToList();

                foreach (var item in mppOrmObject)
                {
                    ObjectTreeMPP it = new ObjectTreeMPP();
                    // The node ID joins class and ID; e.g. class "O" and ID "50000123" give
                    // "O50000123".
                    it.Id = item.ObjectClass + item.ObjectID;
                    it.CompanyID = item.CompanyID;
                    it.ObjectId = item.ObjectID;
                    it.ObjectType = item.ObjectClass;
                    it.Text = item.ObjectID + " - " + item.ObjectDescription;
                    it.TextObject = item.ObjectDescription;
                    it.Abbreviation = item.Abbreviation;

                    // Root nodes have no parent, so the parent fields are blank.
                    it.RelDirToParent = "";
                    it.RelTypeToParent = "";
                    it.ParObjectType = "";
                    it.ParObjectId = "";
                    it.StartDate = item.StartDate;
                    it.EndDate = item.EndDate;
                    // Counts are computed at the key date.
                    it.HeadCount = mpp.MPPHeadCount(keyDate8, item.ObjectClass, item.ObjectID).Count().ToString();
                    it.CountVacant = mpp.MPPVacant(keyDate8, item.ObjectClass, item.ObjectID).Count().ToString();
                    it.DraftVacant = mpp.MPPDraftVacant(keyDate8, item.ObjectClass, item.ObjectID).Count().ToString();

                    // The icon comes from the first structure-master row of the node's class; with
                    // no such row, iconCls is left unset.
                    var phrcm = rPhrcm0001.Where(x => x.ObjectClass == item.ObjectClass).FirstOrDefault();

                    if (phrcm != null)
                    {
                        it.iconCls = phrcm.Icon;
                    }

                    // A cost centre is looked up only for class "O" nodes.
                    if (it.ObjectType == "O")
                    {
                        it.CostCenter = GetCostCenter(it.ObjectId , "O", keyDate8);
                    }

                    // With an object given, this node is not returned itself; its children are,
                    // and the node only serves as their parent and receives the leaf flag. Without
                    // an object, the root node is returned.
                    if (!String.IsNullOrEmpty(@object))
                    {
                        List<ObjectTreeMPP> nextChild = GetNextRelObjectAsyncMPP(RelStructurePath,
                                                          rOrmRel, rOrmRel002, rOrmRel003,
                                                          ormObjectMPP, rPhrcm0001,
                                                          it, keyDate);

                        if (nextChild.Count() == 0)
                            it.leaf = true;
                        else
                            it.leaf = false;

                        if (@class == "CG")
                        {
                            // For class "CG", children are sorted by ObjectType, descending.
                            var n2 = nextChild.OrderByDescending(a => a.ObjectType);
                            rObj.AddRange(n2);
                        }
                        else if (@class == "O")
                        {
                            var n2 = nextChild.OrderByDescending(a => a.IsHeadPosition);
                            // Enumerable.OrderByDescending is a stable sort, so this second sort
                            // makes ObjectType the primary key and keeps IsHeadPosition,
                            // descending, as the tie-breaker within each type.
                            n2 = n2.OrderByDescending(a => a.ObjectType);
                            rObj.AddRange(n2);
                        }
                        else
                        {
                            // Other classes keep the order returned by GetNextRelObjectAsyncMPP.
                            rObj.AddRange(nextChild);
                        }
                    }
                    else
                    {
                        rObj.Add(it);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }

            return rObj;
        }

        #endregion
    }
}
