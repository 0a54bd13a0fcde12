/*
 * Imports a spreadsheet of master data for an ORM table row by row, and checks whether an object
 * can be deleted or has a valid object tree. The upload first reads table settings from
 * PCMEPORMMDLIST and an authorization structure code from PCMEPGENPARAM. It then loops over the
 * Excel rows, checks access for each object through SearchByObjectValidation, saves the allowed
 * rows through InsertData, and records a numbered result for every row. Both validation methods
 * query PHROM0002 for direction "A" relations of the given object. Each returns a SolreraResult
 * whose success flag is cleared when such relations or flagged child entries exist.
 */
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Data.Element;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class ORM
    {

        #region Master Data Upload

        /// <summary>
        /// Returns per-row outcomes and counts in an UploadResult, and reports file-level or
        /// unexpected failures through the ref message, which the loop also reuses for each row's
        /// save result.
        /// </summary>
        public UploadResult UploadORMMDTypeNew(string tableName, string tmpFilePath, string Token, bool forceAction, bool simulate, ref SolreraMessage message)
        {
            string objectClass = "";
            ArrayList listImportResult = new ArrayList();
            Dictionary<string, object> param = new Dictionary<string, object>();
            Dictionary<string, object> columnType = new Dictionary<string, object>();

            string strSQLDataNew = string.Empty;
            UploadResult uploadResult = new UploadResult();

            UserData user = UserData.GetByToken(Token);
            string authStructCode = "";
            string RelationStructureCode = "";

            // Running row number shown in the result list; it starts at 1 and goes up once per row
            // whatever the outcome, so three rows get numbers 1, 2 and 3.
            int NoData = 1;
            int countError = 0;
            int countSucces = 0;
            int countWarning = 0;
            List<WhereClause> whereClause = new List<WhereClause>();

            try
            {
                whereClause.Add(new WhereClause()
                {
                    FieldName = "TableName",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = tableName
                });

                // Reads the relation structure code and object class configured for the table;
                // with no matching row both stay empty strings, and the later lookups then run
                // with empty values.
                var resultDT = db.GetData("PCMEPORMMDLIST", whereClause);
                if (resultDT.Count() > 0)
                {
                    RelationStructureCode = resultDT.FirstOrDefault()["RelationStructureCode"].ToString();
                    objectClass = resultDT.FirstOrDefault()["ObjectClass"].ToString();
                }

                whereClause.Clear();
                whereClause.Add(new WhereClause()
                {
                    FieldName = "Parameter",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = "PHROMMDTYPE_IMPORT_MODULE"
                });
                whereClause.Add(new WhereClause()
                {
                    FieldName = "Module",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = "ORM"
                });
                whereClause.Add(new WhereClause()
                {
                    FieldName = "Value1",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = objectClass
                });

                // Value2 of the matching ORM import-module parameter for this object class becomes
                // the authorization structure code passed to the per-row access check.
                var resultDTParam = db.GetData("PCMEPGENPARAM", whereClause);
                if (resultDTParam.Count() > 0)
                {
                    authStructCode = resultDTParam.FirstOrDefault()["Value2"].ToString();
                }

                string messageByToken = "";

                String file = tmpFilePath;
                String errorMessages = "";
                // Reader errors come back through errorMessages rather than as an exception, so
                // they are checked before the table itself.
                DataTable dtItemList = GetData.Instance.GetDataFromExcel(file, ref errorMessages);
                if (!String.IsNullOrWhiteSpace(errorMessages))
                {
                    // On a read error no rows are processed and the result is returned with empty
                    // data and zero counts.
                    message = GetMessage.GetMessageWithParam("000005", user.LangId, errorMessages);
                }
                else
                {
                    if (dtItemList == null)
                    {
                        message = GetMessage.GetMessageWithParam("000005", user.LangId, "Unexpected File Format or Template.");
                        // Thrown so the catch below copies the same text into message.text and the
                        // method still returns an empty result.
                        throw new Exception(message.text);
                    }
                    foreach (DataRow row in dtItemList.Rows)
                    {
                        // param is passed into extraction and cleared right after, so every row's
                        // extraction starts from an empty parameter set.
                        var dicData = GetData.Instance.ExtractMDDataFromDataRow(tableName, row, param, columnType);
                        var dictFirst = dicData.FirstOrDefault();
                        param.Clear();

                        string objectClassGroup = string.Empty;

                        string strSQLObjectClass = $@" SELECT DISTINCT SUBSTRING(RelationStructureCode,1,2) AS ObjectClassGroup FROM PCMEPORMRELSTRPAT WITH(NOLOCK)  WHERE RelationObjectClass = '{objectClass.Replace("'", "''")}' AND RelationDirectory = 'A' AND RelationType = '001' ";
                        var objectClassGroupDic = db.GetDataDictionaryByQuery(strSQLObjectClass, out strSQLDataNew).FirstOrDefault();
                        if (objectClassGroupDic != null)
                        {
                            objectClassGroup = objectClassGroupDic["ObjectClassGroup"].ToString();
                        }
                        else
                        {
                            objectClassGroup = objectClass;
                        }


                        List<Dictionary<string, object>> dicListAuthData = new List<Dictionary<string, object>>();
                        messageByToken = "";

                        // Access check for this row's object, from its StartDate to the fixed end
                        // date 99991231; any entry placed in dicListAuthData counts as permission
                        // to save it.
                        SearchByObjectValidation(dictFirst["StartDate"].ToString(), "99991231", dictFirst["ObjectID"].ToString(), objectClass, objectClass, "", "", authStructCode, RelationStructureCode, "1", "0", "100000", Token, ref dicListAuthData, ref messageByToken);

                        if (dicListAuthData.Count() > 0)
                        {
                            // SaveTableData reports failure by setting text on the shared message,
                            // so an empty text afterwards means the row was saved or simulated
                            // without error.
                            InsertData.Instance.SaveTableData(tableName, dicData, ActionSave.New, forceAction, simulate, Token, ref message);

                            if (string.IsNullOrEmpty(message.text))
                            {
                                var item2 = new { No = NoData, ObjectID = dictFirst["ObjectID"].ToString(), Status = "Success", MessageID = "", Message = "" };
                                countSucces += 1;
                                listImportResult.Add(item2);

                                // Clearing id and text after every row keeps one row's error from
                                // being read as the next row's save result.
                                message.id = null;
                                message.text = null;
                                NoData++;
                            }
                            else
                            {
                                var item2 = new { No = NoData, ObjectID = dictFirst["ObjectID"].ToString(), Status = "Error", MessageID = message.id, Message = message.text };
                                countError += 1;
                                listImportResult.Add(item2);

                                message.id = null;
                                message.text = null;
                                NoData++;
                            }
                        }
                        else
                        {
                            // Rows that fail the access check are never saved; they are recorded
                            // as errors with the ORMUPLOADAUTH message for that ObjectID.
                            message = GetMessage.GetMessageWithParam("ORMUPLOADAUTH", user.LangId, dictFirst["ObjectID"].ToString());
                            var item2 = new { No = NoData, ObjectID = dictFirst["ObjectID"].ToString(), Status = "Error", MessageID = message.id, Message = message.text };
                            countError += 1;
                            listImportResult.Add(item2);

                            message.id = null;
                            message.text = null;
                            NoData++;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the one for a null table, ends the loop; rows already
                // handled stay in listImportResult and their counts are still returned.
                message.text = ex.Message;
            }

            uploadResult.data = listImportResult;
            uploadResult.totalError = countError;
            uploadResult.totalSucces = countSucces;
            // countWarning is returned as it stands.
            uploadResult.totalWarning = countWarning;

            // After a normal run the last row has cleared the message, so only file-level or
            // exception text reaches the caller here.
            uploadResult.message = message;

            return uploadResult;
        }

        #endregion

        #region General Module

        #region Delete Object
        /// <summary>
        /// Rejects deletion when the object still has relations in direction "A" in PHROM0002;
        /// success stays true only when none are found and the query does not throw.
        /// </summary>
        public SolreraResult DeleteObjectRelationValidation(string ObjectID, string ObjectClass, string Token)
        {
            UserData userData = UserData.GetByToken(Token);
            SolreraResult solreraResult = new SolreraResult();
            SolreraMessage message = new SolreraMessage();

            List<WhereClause> whereClause = new List<WhereClause>();

            solreraResult.success = true;
            // The warning type is the default; it is only replaced when a relation is found or the
            // query fails.
            message.type = MessageType.MsgWarning;
            try
            {
                whereClause.Add(new WhereClause()
                {
                    FieldName = "RelationshipDirectory",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = "A"
                });
                whereClause.Add(new WhereClause()
                {
                    FieldName = "ObjectID",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = ObjectID
                });
                whereClause.Add(new WhereClause()
                {
                    FieldName = "ObjectClass",
                    Operator = WhereClauseOperator.OperatorEqual,
                    TargetValue = ObjectClass
                });
                var resultDT1 = db.GetData("PHROM0002", whereClause);
                if (resultDT1.Count() > 0)
                {
                    // A single matching row is enough to block deletion with message OM0004.
                    message = GetMessage.Get("OM0004", userData.LangId);
                    solreraResult.success = false;
                    solreraResult.message = message;
                }
            }
            catch (Exception ex)
            {
                message.type = MessageType.MsgError;
                // Uses the deepest of at most two nested exceptions, so for an outer exception
                // wrapping A wrapping B the text comes from B, and with no inner exception it
                // comes from the outer one.
                message.text = ex.InnerException == null ? ex.Message : ex.InnerException.InnerException == null ? ex.InnerException.Message : ex.InnerException.InnerException.Message;
                solreraResult.success = false;
                solreraResult.message = message;
            }

            return solreraResult;
        }
        #endregion

        #region ValidasiObjectTree
        /// <summary>
        /// Checks the object's tree of direction "A" children for problems; unlike the delete check
        /// it has no catch, so query errors reach the caller.
        /// </summary>
        public SolreraResult ValidasiObjectTree(string ObjectID, string ObjectClass, string Token)
        {
            SolreraResult solreraResult = new SolreraResult();
            SolreraMessage message = new SolreraMessage();
            UserData userData = UserData.GetByToken(Token);

            List<WhereClause> whereClause = new List<WhereClause>();
            List<Dictionary<string, string>> dictObjValidation = new List<Dictionary<string, string>>();
            

            solreraResult.success = true;
            message.type = MessageType.MsgWarning;

            // Starts as success with a warning-typed message, which a later failure branch
            // replaces.
            solreraResult.message = message;

            whereClause.Add(new WhereClause()
            {
                FieldName = "ObjectID",
                Operator = WhereClauseOperator.OperatorEqual,
                TargetValue = ObjectID
            });
            whereClause.Add(new WhereClause()
            {
                FieldName = "ObjectClass",
                Operator = WhereClauseOperator.OperatorEqual,
                TargetValue = ObjectClass
            });
            whereClause.Add(new WhereClause()
            {
                FieldName = "RelationshipDirectory",
                Operator = WhereClauseOperator.OperatorEqual,
                TargetValue = "A"
            });

            // Only when the object has direct children is the tree walked; with none,
            // dictObjValidation stays empty and the result stays successful.
            var child = db.GetData("PHROM0002", whereClause);
            if (child.Count() > 0)
            {
                // GetObjectChild fills dictObjValidation from the children and may replace message
                // through ref.
                InsertData.Instance.GetObjectChild(db, child.ToList(), "", "", "", ref dictObjValidation, ref message);

                // A message type other than warning after the walk is treated as a failure and
                // returned as is.
                if (message.type != MessageType.MsgWarning)
                {
                    solreraResult.success = false;
                    solreraResult.message = message;
                }
            }

            // Counts validation entries that hold the value "E" in any field; one such entry is
            // enough to fail the check.
            int totalWarning = dictObjValidation.Where(a => a.Values.Contains("E")).Count();
            if (totalWarning > 0)
            {
                // OM0003 replaces any message set by the tree walk, so it wins when both failures
                // occur.
                message = GetMessage.Get("OM0003", userData.LangId);

                solreraResult.success = false;
                solreraResult.message = message;
            }

            return solreraResult;
        }
        #endregion

        #endregion
    }
}
