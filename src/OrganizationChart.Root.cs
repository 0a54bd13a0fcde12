/*
 * Builds the script text for one unit's boxes on an organization chart as primitives.orgdiagram
 * ItemConfig literals, plus ConnectorAnnotationConfig literals for dashed reporting lines, and
 * appends them to the Root and Annotations strings passed by ref. GetRoot resolves a unit, reads
 * the unit's row and its positions, and writes one box for the head position, or for the unit
 * itself when there is no head. In an in-unit call it then writes one box per other position and
 * recurses into the units of additional supervisors who are not yet on the chart. All calls share
 * LastID, which hands out box IDs, and tempList, which maps "O"+unit and "P"+position keys to box
 * IDs so later calls can attach to boxes already written. EncodeScriptString escapes every text
 * placed between double quotes.
 */
using SoldeVex.PriveBex.Common;
using System;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Element;
using System.Collections.Generic;
using System.Data;
using SoldeVex.PriveBex.Business.Budget;
using System.Linq;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class OrganizationChart : IOrganizationChart
    {
        /// <summary>
        /// Writes the boxes of one unit and, through recursion, of the units its additional
        /// supervisors sit in. On return Root holds this call's boxes followed by those of its
        /// nested calls, Annotations has gained this call's connectors, LastID is the highest ID
        /// handed out, and tempList holds every key placed. A top-level call with LastID 0 makes
        /// its box the chart root with id 0. Every nested call passes InUnit false, so it resolves
        /// a position to its unit and writes neither staff boxes nor connectors.
        /// </summary>
        public void GetRoot(string StartDate, string EndDate, string ObjectID, bool WithStaff, bool ReportingLine, IEnumerable<Dictionary<string, object>> LevelColor, IEnumerable<Dictionary<string, object>> Template, List<OrgChartContractSetting> ChartSetting, ref string Root, ref int LastID
               , ref List<OrgChartContract> tempList, ref string Annotations, bool InUnit, bool Download, string[] layer_type, int temp_looping)
        {
            // The employee whose photo the head or unit box shows: the unit row's holder, the head
            // position's holder, or an acting employee. While it stays empty, no image property is
            // written for the box.
            string EmployeeID = "";
            // Collects the Root text each nested call leaves behind, in the order the calls ran;
            // it is appended after this call's own boxes at the end.
            string tempRoot = string.Empty;
            // DataTable.Select filter that picks staff rows from the unit's positions. It keeps
            // every row with a non-empty ObjectID until a head position is found, and then becomes
            // PositionHead <>'1' so the head row is not drawn a second time as staff.
            string otherRoot = "ObjectID <>''";
            // Filter list reused by the db.GetData lookups; each lookup clears it first, or right
            // after its query, so conditions from an earlier query never leak into the next one.
            List<WhereClause> wc = new List<WhereClause>();

            // Connector literals made by this call only; they are added to Annotations once, at
            // the end, after the nested calls have added theirs.
            StringBuilder AnnotationsList = new StringBuilder();
            // Box literals made by this call only. Each ItemConfig ends in "}),", so successive
            // literals and the nested calls' output can be joined by plain concatenation.
            StringBuilder OrganizationList = new StringBuilder();

            // The query builder returns SQL text and fills sqlParameters by ref; the second
            // builder call refills the same variable before the positions query runs.
            IQueryString sSQL = QueryFactory.Get();
            DbParameter[] sqlParameters = null;

            int parent = 0;
            // Target box ID of the latest connector: either a box already listed in tempList or
            // the box a nested call has just written.
            int parentreportline = 0;
            // 99999999 means that no parent box has been found. It stays so when LastID is 0, or
            // when LastID is non-zero but tempList is empty, and the box is then written as id 0
            // with parent null. Once the box is written, the variable takes that box's own ID, and
            // the staff boxes hang under it.
            int parentBoxID = 99999999;
            // Used when no LevelColor entry matches; it yields itemTitleColor
            // primitives.common.Colors.black for every box of this unit.
            string color = "black";

            // Employee text shared by the head and staff boxes: "ID - FullName" for a holder,
            // "Vacant", "* ID-FullName" for an acting employee, or empty. Any slot whose setting
            // field is "Employee" shows this text instead of a column value.
            string title = string.Empty;
            // These eight texts hold the column values for the eight slots of the box being
            // written: title, description and Custom1 to Custom6. They are recomputed for every
            // box, so no value carries over from the previous box.
            string TitleText = string.Empty;
            string DescriptionText = string.Empty;
            string Custom1Text = string.Empty;
            string Custom2Text = string.Empty;
            string Custom3Text = string.Empty;
            string Custom4Text = string.Empty;
            string Custom5Text = string.Empty;
            string Custom6Text = string.Empty;

            // Each of the eight sections gets two field names. The L name comes from the first
            // setting with PositionHead "1" and is used for head boxes and for a unit box without
            // a head. The S name comes from the first other setting and is used for staff boxes. A
            // field names a column read from a row, or is "Employee" to show title.
            var _setSectionEmpL = ChartSetting.Where(x => x.section == "Employee" && x.PositionHead == "1").ToList().FirstOrDefault();
            // "nan" stands when the section has no setting. Because it never equals "Employee",
            // such a slot takes the column path when the box is written.
            string EmployeeL = "nan";
            if (_setSectionEmpL != null) { EmployeeL = _setSectionEmpL.field.ToString(); }

            // PositionHead != "1" also matches null or any other value, so every setting that is
            // not marked as head counts as a staff setting, and the first one in list order wins.
            var _setSectionEmpS = ChartSetting.Where(x => x.section == "Employee" && x.PositionHead != "1").ToList().FirstOrDefault();
            string EmployeeS = "nan";
            if (_setSectionEmpS != null) { EmployeeS = _setSectionEmpS.field.ToString(); }

            var _setSectionTL = ChartSetting.Where(x => x.section == "Title" && x.PositionHead == "1").ToList().FirstOrDefault();
            string TitleL = "nan";
            if (_setSectionTL != null) { TitleL = _setSectionTL.field.ToString(); }

            var _setSectionTS = ChartSetting.Where(x => x.section == "Title" && x.PositionHead != "1").ToList().FirstOrDefault();
            string TitleS = "nan";
            if (_setSectionTS != null) { TitleS = _setSectionTS.field.ToString(); }

            var _setSectionDescL = ChartSetting.Where(x => x.section == "Description" && x.PositionHead == "1").ToList().FirstOrDefault();
            string DescriptionL = "nan";
            if (_setSectionDescL != null) { DescriptionL = _setSectionDescL.field.ToString(); }

            var _setSectionDescS = ChartSetting.Where(x => x.section == "Description" && x.PositionHead != "1").ToList().FirstOrDefault();
            string DescriptionS = "nan";
            if (_setSectionDescS != null) { DescriptionS = _setSectionDescS.field.ToString(); }

            var _setSectionC1L = ChartSetting.Where(x => x.section == "Custom1" && x.PositionHead == "1").ToList().FirstOrDefault();
            string Custom1L = "nan";
            if (_setSectionC1L != null) { Custom1L = _setSectionC1L.field.ToString(); }

            var _setSectionC1S = ChartSetting.Where(x => x.section == "Custom1" && x.PositionHead != "1").ToList().FirstOrDefault();
            string Custom1S = "nan";
            if (_setSectionC1S != null) { Custom1S = _setSectionC1S.field.ToString(); }

            var _setSectionC2L = ChartSetting.Where(x => x.section == "Custom2" && x.PositionHead == "1").ToList().FirstOrDefault();
            string Custom2L = "nan";
            if (_setSectionC2L != null) { Custom2L = _setSectionC2L.field.ToString(); }

            var _setSectionC2S = ChartSetting.Where(x => x.section == "Custom2" && x.PositionHead != "1").ToList().FirstOrDefault();
            string Custom2S = "nan";
            if (_setSectionC2S != null) { Custom2S = _setSectionC2S.field.ToString(); }

            var _setSectionC3L = ChartSetting.Where(x => x.section == "Custom3" && x.PositionHead == "1").ToList().FirstOrDefault();
            string Custom3L = "nan";
            if (_setSectionC3L != null) { Custom3L = _setSectionC3L.field.ToString(); }

            var _setSectionC3S = ChartSetting.Where(x => x.section == "Custom3" && x.PositionHead != "1").ToList().FirstOrDefault();
            string Custom3S = "nan";
            if (_setSectionC3S != null) { Custom3S = _setSectionC3S.field.ToString(); }

            var _setSectionC4L = ChartSetting.Where(x => x.section == "Custom4" && x.PositionHead == "1").ToList().FirstOrDefault();
            string Custom4L = "nan";
            if (_setSectionC4L != null) { Custom4L = _setSectionC4L.field.ToString(); }

            var _setSectionC4S = ChartSetting.Where(x => x.section == "Custom4" && x.PositionHead != "1").ToList().FirstOrDefault();
            string Custom4S = "nan";
            if (_setSectionC4S != null) { Custom4S = _setSectionC4S.field.ToString(); }

            var _setSectionC5L = ChartSetting.Where(x => x.section == "Custom5" && x.PositionHead == "1").ToList().FirstOrDefault();
            string Custom5L = "nan";
            if (_setSectionC5L != null) { Custom5L = _setSectionC5L.field.ToString(); }

            var _setSectionC5S = ChartSetting.Where(x => x.section == "Custom5" && x.PositionHead != "1").ToList().FirstOrDefault();
            string Custom5S = "nan";
            if (_setSectionC5S != null) { Custom5S = _setSectionC5S.field.ToString(); }

            var _setSectionC6L = ChartSetting.Where(x => x.section == "Custom6" && x.PositionHead == "1").ToList().FirstOrDefault();
            string Custom6L = "nan";
            if (_setSectionC6L != null) { Custom6L = _setSectionC6L.field.ToString(); }

            var _setSectionC6S = ChartSetting.Where(x => x.section == "Custom6" && x.PositionHead != "1").ToList().FirstOrDefault();
            string Custom6S = "nan";
            if (_setSectionC6S != null) { Custom6S = _setSectionC6S.field.ToString(); }

            //Get Employee
            if (!InUnit)
            {
                //find position
                wc.Add(new WhereClause() { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = ObjectID });
                // When InUnit is false, ObjectID names a position. This lookup finds its
                // relationship row of class P to O in direction B, and RelationshipObject then
                // replaces ObjectID with the unit. Nested calls rely on this step, since they pass
                // a supervisor's position ID rather than a unit ID.
                wc.Add(new WhereClause() { FieldName = "ObjectClass", Operator = WhereClauseOperator.Equal, TargetValue = "P" });
                wc.Add(new WhereClause() { FieldName = "RelationshipClass", Operator = WhereClauseOperator.Equal, TargetValue = "O" });
                wc.Add(new WhereClause() { FieldName = "RelationshipDirectory", Operator = WhereClauseOperator.Equal, TargetValue = "B" });
                // Both date bounds are compared with StartDate, so a relationship counts only if
                // it is valid on that single day; the range's EndDate plays no part in this
                // lookup.
                wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });

                // Only the first matching row is used. With no match, ObjectID is kept as passed
                // and is treated as a unit ID from here on.
                var qPosition = db.GetData("PHROM0002", wc).FirstOrDefault();
                wc.Clear();

                if (qPosition != null) ObjectID = qPosition["RelationshipObject"].ToString();
            }

            //take last ID
            if (LastID != 0)
            {
                // Only later calls, with LastID non-zero, look for a parent box, and they search
                // by the unit key "O"+ObjectID. With LastID 0, or with an empty tempList,
                // parentBoxID keeps its sentinel and this call's box becomes a root.
                if (tempList.Count > 0)
                {
                    // If the unit key was added more than once, the entry added first is the one
                    // used.
                    var tempObject = tempList.Where(x => x.ObjectID == "O" + ObjectID).ToList().FirstOrDefault();
                    // A unit not yet on the chart hangs under the chart's root box.
                    parentBoxID = tempObject != null ? tempObject.ID : 0;
                }
            }
            try
            {
                // Reads the unit's row for the dates. Its columns feed the box: OrganizationLevel,
                // EmployeeID, FullName, ObjectID, and any column that a chart setting names.
                string sQRoot = sSQL.QueryRootDescripton(ObjectID, StartDate, EndDate, ref sqlParameters);
                // Filled by ref by the dataset calls; a non-empty value is treated as a failed
                // query.
                string ErrorMessage = string.Empty;

                var dsRoot = db.GetDataSetByQuery(false, sQRoot, ref ErrorMessage, sqlParameters);
                // A query error or an empty result leaves Root empty and writes nothing else.
                // LastID, tempList and Annotations are unchanged, so a caller's connector keeps
                // the ID it reserved before calling, and no box carries that ID.
                if (!string.IsNullOrEmpty(ErrorMessage) || dsRoot.Tables[0].Rows.Count == 0)
                {
                    Root = "";
                }
                else
                {
                    // Only the first row of the unit result is used, even if the query returns
                    // several.
                    var dataRoot = dsRoot.Tables[0].Select().FirstOrDefault();
                    if (dataRoot != null)
                    {
                        // Picks the colour entry whose OrganizationLevel equals the unit's level.
                        // The "as string" cast means an entry that holds a non-string level never
                        // matches a non-null level.
                        var l_color = LevelColor.AsParallel().Where(x => x["OrganizationLevel"] as string == JSONHelper.GetFieldValueAsString(dataRoot, "OrganizationLevel")).Select(x => x).FirstOrDefault();
                        if (l_color != null)
                        {
                            // The colour name is later appended to "primitives.common.Colors.", so
                            // the stored text must be a member name there; for example, Green
                            // gives primitives.common.Colors.Green.
                            color = l_color["Color"].ToString();
                        }

                        // Reads the unit's positions for the dates. The head row and all staff
                        // rows come from this one result.
                        sQRoot = sSQL.QueryGetPositionInUnit(ObjectID, StartDate, EndDate, ref sqlParameters);
                        var dsPosition = db.GetDataSetByQuery(false, sQRoot, ref ErrorMessage, sqlParameters);

                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {

                        }
                        else
                        {
                            if (dsPosition != null)
                            {
                                // The first row flagged PositionHead '1' is the head position.
                                // Without one, the else branch draws a box for the unit itself and
                                // every position with an ObjectID counts as staff.
                                var dataPosition = dsPosition.Tables[0].Select("PositionHead='1'").FirstOrDefault();
                                if (dataPosition != null)
                                {
                                    OrganizationList.Append(Environment.NewLine + "new primitives.orgdiagram.ItemConfig({");
                                    // Root case: the box takes id 0 without advancing LastID, so
                                    // on a first call with LastID 0 the next box handed out gets
                                    // id 1.
                                    if (parentBoxID == 99999999)
                                    {
                                        OrganizationList.Append(string.Format(Environment.NewLine + "id:{0},", 0));
                                        OrganizationList.Append(Environment.NewLine + "parent: null,");
                                        // Setting parentBoxID to 0 makes the staff boxes of the
                                        // root unit hang under the box with id 0.
                                        parentBoxID = 0;

                                    }
                                    else
                                    {
                                        // A non-root head box takes the next ID and hangs under
                                        // the box found in tempList. parentBoxID then becomes its own
                                        // ID, so this unit's staff hang under it.
                                        LastID += 1;
                                        OrganizationList.Append(string.Format(Environment.NewLine + "id:{0},", LastID));
                                        OrganizationList.Append(string.Format(Environment.NewLine + "parent: {0},", parentBoxID));
                                        parentBoxID = LastID;
                                    }
                                    // layer_type is indexed by temp_looping. An index at or past
                                    // its length leaves the default placement, and only the value
                                    // "V" changes anything: it asks for this box's children to be
                                    // stacked vertically.
                                    if (temp_looping < layer_type.Count())
                                    {
                                        var _type = layer_type[temp_looping];
                                        if (_type == "V")
                                        {
                                            OrganizationList.Append(string.Format(Environment.NewLine + "childrenPlacementType:{0},", "primitives.common.ChildrenPlacementType.Vertical"));
                                        }
                                    }
                                    //************* EmployeeID *************
                                    //(Condition) P + 1 = 2 Employee empty change to Vacant OK.

                                    if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, "EmployeeID")))
                                    {
                                        // A holder on the unit row wins over everything else. For
                                        // example, EmployeeID E1 with FullName N gives the title
                                        // "E1 - N", and neither the head position's holder nor the
                                        // acting lookups are consulted.
                                        title = JSONHelper.GetFieldValueAsString(dataRoot, "EmployeeID") + " - " + JSONHelper.GetFieldValueAsString(dataRoot, "FullName");
                                        EmployeeID = JSONHelper.GetFieldValueAsString(dataRoot, "EmployeeID");
                                    }
                                    else
                                    {
                                        title = "";
                                        // Otherwise the head position's holder becomes EmployeeID
                                        // even when it is empty. Only an empty holder marks the
                                        // box Vacant; a holder found here leaves title empty but
                                        // still allows a photo.
                                        EmployeeID = JSONHelper.GetFieldValueAsString(dataPosition, "EmployeeID");
                                        if (string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, "EmployeeID")))
                                        {
                                            title = "Vacant";
                                        }


                                        //Find to Acting
                                        wc.Clear();
                                        // Acting lookup, all valid on StartDate: first an acting
                                        // record for this position and its Parent unit, then an
                                        // employee record with status "01", then the record
                                        // carrying FullName. Only when all three are found does
                                        // the acting employee replace title and EmployeeID;
                                        // otherwise the values set above stand.
                                        wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                        wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                        wc.Add(new WhereClause() { FieldName = "Position", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dataPosition, "ObjectID") });
                                        wc.Add(new WhereClause() { FieldName = "Organization", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dataPosition, "Parent") });


                                        // Only the first acting record is used when several match
                                        // the position and unit.
                                        var qActing = db.GetData("PHRPA0055", wc).FirstOrDefault();
                                        if (qActing != null && dataPosition != null)
                                        {
                                            wc.Clear();
                                            wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                            wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                            wc.Add(new WhereClause() { FieldName = "EmployeeStatus", Operator = WhereClauseOperator.Equal, TargetValue = "01" });
                                            wc.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = qActing["EmployeeID"].ToString() });


                                            var qactemployee = db.GetData("PHRPA0002", wc).FirstOrDefault();
                                            // The Count check treats an empty row like a missing
                                            // one, so the title is changed only from a row that
                                            // has fields.
                                            if (qactemployee != null && qactemployee.Count > 0)
                                            {

                                                wc.Clear();
                                                wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                                wc.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = qActing["EmployeeID"].ToString() });

                                                var qActing1 = db.GetData("PHRPA0001", wc).FirstOrDefault();
                                                if (qActing1 != null && qActing1.Count > 0)
                                                {
                                                    // Acting titles use a leading "* " and a bare
                                                    // hyphen, for example "* E2-N", unlike the "E1 - N"
                                                    // form written for a holder.
                                                    title = "* " + qActing["EmployeeID"].ToString() + "-" + qActing1["FullName"].ToString();
                                                    EmployeeID = qActing["EmployeeID"].ToString();
                                                }
                                            }
                                        }
                                    }

                                    //*************End Get EmployeeID/Title *************

                                    //Title Large
                                    TitleText = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, TitleL)) ? JSONHelper.GetFieldValueAsString(dataRoot, TitleL) : JSONHelper.GetFieldValueAsString(dataPosition, TitleL);
                                    // Each head slot, title included, prefers the head position
                                    // row and falls back to the unit row when the position's value
                                    // is empty. For example, a Description column that is empty on
                                    // the position but set on the unit shows the unit's value.
                                    DescriptionText = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, DescriptionL)) ? JSONHelper.GetFieldValueAsString(dataRoot, DescriptionL) : JSONHelper.GetFieldValueAsString(dataPosition, DescriptionL);
                                    Custom1Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, Custom1L)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom1L) : JSONHelper.GetFieldValueAsString(dataPosition, Custom1L);
                                    Custom2Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, Custom2L)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom2L) : JSONHelper.GetFieldValueAsString(dataPosition, Custom2L);
                                    Custom3Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, Custom3L)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom3L) : JSONHelper.GetFieldValueAsString(dataPosition, Custom3L);
                                    Custom4Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, Custom4L)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom4L) : JSONHelper.GetFieldValueAsString(dataPosition, Custom4L);
                                    Custom5Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, Custom5L)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom5L) : JSONHelper.GetFieldValueAsString(dataPosition, Custom5L);
                                    Custom6Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, Custom6L)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom6L) : JSONHelper.GetFieldValueAsString(dataPosition, Custom6L);

                                    // With Download the photo is embedded in the text as a data
                                    // URI, so the box carries its own image bytes; otherwise the
                                    // box holds a file URL to be fetched later.
                                    if (Download)
                                    {
                                        // No image property is written for a box with no employee
                                        // or with the title Vacant, so such boxes show no photo at
                                        // all.
                                        if (EmployeeID != "" && title != "Vacant")
                                        {
                                            List<WhereClause> wEmp = new List<WhereClause>();
                                            string _img_base64 = "";
                                            wEmp.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
                                            wEmp.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                            // The personal record must cover the whole range: it
                                            // starts on or before StartDate and ends on or after
                                            // EndDate, unlike the single-day checks used elsewhere
                                            // in this method.
                                            wEmp.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = EndDate });
                                            var tempImg = db.GetData("PHRPA0001", wEmp).FirstOrDefault();
                                            // nophoto.gif is used when no personal record or no
                                            // picture name is found, so the catalogue lookup
                                            // always has a file name to search for.
                                            string picturename = "nophoto.gif";
                                            if (tempImg != null && tempImg["Picture"].ToString() != "") { picturename = tempImg["Picture"].ToString(); }

                                            wEmp.Clear();
                                            wEmp.Add(new WhereClause() { FieldName = "FileName", Operator = WhereClauseOperator.Equal, TargetValue = picturename });
                                            // The picture bytes come from the file catalogue row
                                            // whose FileName matches; when no row matches, the
                                            // branch below loads nophoto.gif instead.
                                            var getimg = db.GetData("SFILECATALOG", wEmp);
                                            var image = getimg.FirstOrDefault();

                                            if (image != null)
                                            {
                                                // FileData is cast straight to a byte array and read
                                                // as an image stream. The thumbnail size is fixed at
                                                // 50 by 60 pixels.
                                                byte[] fileContent = (byte[])image["FileData"];
                                                int thumbnailWidth = 50;
                                                int thumbnailHeight = 60;
                                                using MemoryStream ms = new MemoryStream(fileContent);
                                                using Image img = Image.FromStream(ms);

                                                using Bitmap bitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
                                                using Graphics graphic = Graphics.FromImage(bitmap);
                                                // The source image is stretched to fill the whole 50
                                                // by 60 bitmap, so its aspect ratio is not kept;
                                                // high interpolation smooths the scaling.
                                                graphic.InterpolationMode = InterpolationMode.High;
                                                graphic.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);


                                                // ImageConverter turns the bitmap into encoded
                                                // bytes. These are Base64-encoded and prefixed with
                                                // a PNG data URI header before being written as the
                                                // image property.
                                                ImageConverter converter = new ImageConverter();
                                                byte[] img_byte = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                                                _img_base64 = Convert.ToBase64String(img_byte);
                                                string format = "data:image/png;base64,";
                                                string image_show = format + _img_base64;
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", image_show));
                                            }
                                            else
                                            {
                                                // Fallback when the employee's picture is not in the
                                                // catalogue: the nophoto.gif entry is loaded and
                                                // scaled to the same 50 by 60 thumbnail.
                                                string picturename_empty = "nophoto.gif";
                                                string _img_base64_empty = "";
                                                wEmp.Clear();
                                                wEmp.Add(new WhereClause() { FieldName = "FileName", Operator = WhereClauseOperator.Equal, TargetValue = picturename_empty });
                                                var getimg_empty = db.GetData("SFILECATALOG", wEmp);
                                                var image_empty = getimg_empty.FirstOrDefault();
                                                byte[] fileContent = (byte[])image_empty["FileData"];
                                                int thumbnailWidth = 50;
                                                int thumbnailHeight = 60;
                                                using MemoryStream ms = new MemoryStream(fileContent);
                                                using Image img = Image.FromStream(ms);

                                                using Bitmap bitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
                                                using Graphics graphic = Graphics.FromImage(bitmap);
                                                graphic.InterpolationMode = InterpolationMode.High;
                                                graphic.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);


                                                ImageConverter converter = new ImageConverter();
                                                byte[] img_byte = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                                                _img_base64_empty = Convert.ToBase64String(img_byte);
                                                string format = "data:image/png;base64,";
                                                string image_show = format + _img_base64_empty;
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", image_show));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (EmployeeID != "" && title != "Vacant")
                                        {
                                            List<WhereClause> wEmp = new List<WhereClause>();
                                            wEmp.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
                                            wEmp.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                            wEmp.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = EndDate });
                                            var tempImg = db.GetData("PHRPA0001", wEmp).FirstOrDefault();
                                            if (tempImg != null && tempImg["Picture"].ToString() != "")
                                            {
                                                // The picture name is escaped with
                                                // Uri.EscapeDataString, so a name with spaces or
                                                // ampersands stays one query value; for example, "a
                                                // b.jpg" becomes "a%20b.jpg".
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", "/Devt/GetFileData?FileName=" + Uri.EscapeDataString(tempImg["Picture"].ToString()) + "&download=false"));
                                            }
                                            else
                                            {
                                                // Without a picture name, the box points at
                                                // nophoto.gif through the same file URL.
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", "/Devt/GetFileData?FileName=nophoto.gif&download=false"));
                                            }
                                        }
                                    }

                                    // Every text below goes through EncodeScriptString, because it
                                    // is placed inside a double-quoted script string in the
                                    // literal.
                                    OrganizationList.Append(string.Format(Environment.NewLine + "itemTitleColor: {0},", "primitives.common.Colors." + color));
                                    // A slot whose head field is "Employee" shows title. Any other
                                    // field shows its column text, with null written as an empty
                                    // string.
                                    OrganizationList.Append(string.Format(Environment.NewLine + "title:\"{0}\",", EncodeScriptString(TitleL == "Employee" ? title : string.IsNullOrEmpty(TitleText) ? "" : TitleText)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "description:\"{0}\",", EncodeScriptString(DescriptionL == "Employee" ? title : string.IsNullOrEmpty(DescriptionText) ? "" : DescriptionText)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom1:\"{0}\",", EncodeScriptString(Custom1L == "Employee" ? title : string.IsNullOrEmpty(Custom1Text) ? "" : Custom1Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom2:\"{0}\",", EncodeScriptString(Custom2L == "Employee" ? title : string.IsNullOrEmpty(Custom2Text) ? "" : Custom2Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom3:\"{0}\",", EncodeScriptString(Custom3L == "Employee" ? title : string.IsNullOrEmpty(Custom3Text) ? "" : Custom3Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom4:\"{0}\",", EncodeScriptString(Custom4L == "Employee" ? title : string.IsNullOrEmpty(Custom4Text) ? "" : Custom4Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom5:\"{0}\",", EncodeScriptString(Custom5L == "Employee" ? title : string.IsNullOrEmpty(Custom5Text) ? "" : Custom5Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom6:\"{0}\",", EncodeScriptString(Custom6L == "Employee" ? title : string.IsNullOrEmpty(Custom6Text) ? "" : Custom6Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "{0}", "}),"));

                                    // Both the unit key and the head position key map to this box,
                                    // so a later call finds it by unit as a parent and by position
                                    // as a reporting-line target. In the root case the ID is
                                    // LastID, which is 0 on a first call.
                                    OrgChartContract dLeader = new OrgChartContract();
                                    dLeader.ObjectID = "O" + JSONHelper.GetFieldValueAsString(dataRoot, "ObjectID");
                                    dLeader.ID = LastID;
                                    tempList.Add(dLeader);

                                    OrgChartContract dPosition = new OrgChartContract();
                                    dPosition.ObjectID = "P" + JSONHelper.GetFieldValueAsString(dataPosition, "ObjectID");
                                    dPosition.ID = LastID;
                                    tempList.Add(dPosition);

                                    // parent is the head box's ID. The head's dashed connectors
                                    // start from it; a staff box's start from the staff box.
                                    parent = LastID;
                                    // Head connectors are drawn only in an in-unit call. Nested
                                    // calls pass InUnit false, so they never add connectors of
                                    // their own.
                                    if (ReportingLine)
                                    {
                                        if (InUnit)
                                        {
                                            // Up to three additional supervisors are read from the
                                            // head position row. Each non-empty one gets its own
                                            // connector, and they are handled one after another in
                                            // the same way.
                                            string AdditionalSupervisor1 = JSONHelper.GetFieldValueAsString(dataPosition, "AdditionalSupervisor1");
                                            string AdditionalSupervisor2 = JSONHelper.GetFieldValueAsString(dataPosition, "AdditionalSupervisor2");
                                            string AdditionalSupervisor3 = JSONHelper.GetFieldValueAsString(dataPosition, "AdditionalSupervisor3");
                                            if (!string.IsNullOrEmpty(AdditionalSupervisor1))
                                            {
                                                // A supervisor position already on the chart becomes
                                                // the target directly, so no second box is drawn for
                                                // it.
                                                var _OAdditional1 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor1).ToList();
                                                if (_OAdditional1.Count() > 0)
                                                {
                                                    parentreportline = _OAdditional1.FirstOrDefault().ID;
                                                }
                                                else
                                                {
                                                    // Otherwise an ID is reserved and a nested call
                                                    // draws the supervisor's unit. The nested call
                                                    // advances LastID again for its own box, so the
                                                    // reserved ID gets no box: starting from LastID 4,
                                                    // the reservation makes 5 and the nested box gets 6.
                                                    LastID = LastID + 1;
                                                    // temp_looping grows with each nested call made
                                                    // here, and the new value stays for later siblings,
                                                    // so a second supervisor's unit reads layer_type one
                                                    // index further on.
                                                    temp_looping++;
                                                    // The nested call overwrites Root with its own
                                                    // output, so Root must be copied into tempRoot right
                                                    // after the call returns, before any further call.
                                                    GetRoot(StartDate, EndDate, AdditionalSupervisor1, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                    // A nested call writes only its head or unit box, so
                                                    // LastID afterwards is that box's ID, and the
                                                    // connector points to it.
                                                    parentreportline = LastID;
                                                    tempRoot += Root;
                                                }
                                                // Connector literal: a one-way green dashed line of
                                                // width 2 from the head box to the supervisor's box,
                                                // with offset -20, an 80 by 30 label area, and no
                                                // selection of the items.
                                                AnnotationsList.Append(Environment.NewLine + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                AnnotationsList.Append(Environment.NewLine + " annotationType: primitives.common.AnnotationType.Connector,");
                                                AnnotationsList.Append(Environment.NewLine + "fromItem:" + parent + " ,");
                                                AnnotationsList.Append(Environment.NewLine + "toItem: " + parentreportline + ",");
                                                AnnotationsList.Append(Environment.NewLine + "labelSize: { width: 80, height: 30 },");
                                                AnnotationsList.Append(Environment.NewLine + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                AnnotationsList.Append(Environment.NewLine + "color: primitives.common.Colors.Green,");
                                                AnnotationsList.Append(Environment.NewLine + "offset: -20,");
                                                AnnotationsList.Append(Environment.NewLine + "lineWidth: 2,");
                                                AnnotationsList.Append(Environment.NewLine + "lineType: primitives.common.LineType.Dashed,");
                                                AnnotationsList.Append(Environment.NewLine + "selectItems: false}),");
                                            }


                                            // Same steps as for the first supervisor.
                                            // parentreportline is overwritten, so each connector
                                            // uses the target found just before it.
                                            if (!string.IsNullOrEmpty(AdditionalSupervisor2))
                                            {
                                                var _OAdditional2 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor2).ToList();
                                                if (_OAdditional2.Count() > 0)
                                                {
                                                    parentreportline = _OAdditional2.FirstOrDefault().ID;
                                                }
                                                else
                                                {
                                                    LastID = LastID + 1;
                                                    temp_looping++;
                                                    GetRoot(StartDate, EndDate, AdditionalSupervisor2, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                    parentreportline = LastID;
                                                    tempRoot += Root;
                                                }
                                                AnnotationsList.Append(Environment.NewLine + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                AnnotationsList.Append(Environment.NewLine + " annotationType: primitives.common.AnnotationType.Connector,");
                                                AnnotationsList.Append(Environment.NewLine + "fromItem:" + parent + " ,");
                                                AnnotationsList.Append(Environment.NewLine + "toItem: " + parentreportline + ",");
                                                AnnotationsList.Append(Environment.NewLine + "labelSize: { width: 80, height: 30 },");
                                                AnnotationsList.Append(Environment.NewLine + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                AnnotationsList.Append(Environment.NewLine + "color: primitives.common.Colors.Green,");
                                                AnnotationsList.Append(Environment.NewLine + "offset: -20,");
                                                AnnotationsList.Append(Environment.NewLine + "lineWidth: 2,");
                                                AnnotationsList.Append(Environment.NewLine + "lineType: primitives.common.LineType.Dashed,");
                                                AnnotationsList.Append(Environment.NewLine + "selectItems: false}),");
                                            }
                                            // The third supervisor repeats the same steps,
                                            // possibly with a further nested call and a further
                                            // layer_type index.
                                            if (!string.IsNullOrEmpty(AdditionalSupervisor3))
                                            {
                                                var _OAdditional3 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor3).ToList();
                                                if (_OAdditional3.Count() > 0)
                                                {
                                                    parentreportline = _OAdditional3.FirstOrDefault().ID;
                                                }
                                                else
                                                {
                                                    LastID = LastID + 1;
                                                    temp_looping++;
                                                    GetRoot(StartDate, EndDate, AdditionalSupervisor3, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                    parentreportline = LastID;
                                                    tempRoot += Root;
                                                }

                                                AnnotationsList.Append(Environment.NewLine + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                AnnotationsList.Append(Environment.NewLine + " annotationType: primitives.common.AnnotationType.Connector,");
                                                AnnotationsList.Append(Environment.NewLine + "fromItem:" + parent + " ,");
                                                AnnotationsList.Append(Environment.NewLine + "toItem: " + parentreportline + ",");
                                                AnnotationsList.Append(Environment.NewLine + "labelSize: { width: 80, height: 30 },");
                                                AnnotationsList.Append(Environment.NewLine + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                AnnotationsList.Append(Environment.NewLine + "color: primitives.common.Colors.Green,");
                                                AnnotationsList.Append(Environment.NewLine + "offset: -20,");
                                                AnnotationsList.Append(Environment.NewLine + "lineWidth: 2,");
                                                AnnotationsList.Append(Environment.NewLine + "lineType: primitives.common.LineType.Dashed,");
                                                AnnotationsList.Append(Environment.NewLine + "selectItems: false}),");
                                            }
                                        }
                                    }

                                    otherRoot = "PositionHead <>'1'";
                                }
                                else
                                {
                                    // No head position: a single box stands for the unit itself.
                                    // It is placed and numbered the same way as a head box, with
                                    // the root case giving id 0.
                                    OrganizationList.Append(Environment.NewLine + "new primitives.orgdiagram.ItemConfig({");
                                    if (parentBoxID == 99999999)
                                    {
                                        OrganizationList.Append(string.Format(Environment.NewLine + "id:{0},", 0));
                                        OrganizationList.Append(Environment.NewLine + "parent: null,");
                                        parentBoxID = 0;

                                    }
                                    else
                                    {
                                        LastID += 1;
                                        OrganizationList.Append(string.Format(Environment.NewLine + "id:{0},", LastID));
                                        OrganizationList.Append(string.Format(Environment.NewLine + "parent: {0},", parentBoxID));
                                        parentBoxID = LastID;
                                    }
                                    if (temp_looping < layer_type.Count())
                                    {
                                        var _type = layer_type[temp_looping];
                                        if (_type == "V")
                                        {
                                            OrganizationList.Append(string.Format(Environment.NewLine + "childrenPlacementType:{0},", "primitives.common.ChildrenPlacementType.Vertical"));
                                        }
                                    }
                                    //************* EmployeeID *************
                                    //(Condition) P + 1 = 2 Employee empty change to Vacant OK.

                                    if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, "EmployeeID")))
                                    {
                                        title = JSONHelper.GetFieldValueAsString(dataRoot, "EmployeeID") + " - " + JSONHelper.GetFieldValueAsString(dataRoot, "FullName");
                                        EmployeeID = JSONHelper.GetFieldValueAsString(dataRoot, "EmployeeID");
                                    }
                                    else
                                    {
                                        title = "";
                                        if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataPosition, "Position")))
                                        {
                                            title = "Vacant";
                                        }

                                        //Find to Acting
                                        wc.Clear();
                                        wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                        wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                        wc.Add(new WhereClause() { FieldName = "Position", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dataPosition, "ObjectID") });
                                        wc.Add(new WhereClause() { FieldName = "Organization", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dataPosition, "Parent") });


                                        var qActing = db.GetData("PHRPA0055", wc).FirstOrDefault();
                                        if (qActing != null && dataPosition != null)
                                        {
                                            wc.Clear();
                                            wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                            wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                            wc.Add(new WhereClause() { FieldName = "EmployeeStatus", Operator = WhereClauseOperator.Equal, TargetValue = "01" });
                                            wc.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = qActing["EmployeeID"].ToString() });


                                            var qactemployee = db.GetData("PHRPA0002", wc).FirstOrDefault();
                                            if (qactemployee != null && qactemployee.Count > 0)
                                            {

                                                wc.Clear();
                                                wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                                wc.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = qActing["EmployeeID"].ToString() });

                                                var qActing1 = db.GetData("PHRPA0001", wc).FirstOrDefault();
                                                if (qActing1 != null && qActing1.Count > 0)
                                                {
                                                    title = "* " + qActing["EmployeeID"].ToString() + "-" + qActing1["FullName"].ToString();
                                                    EmployeeID = qActing["EmployeeID"].ToString();
                                                }
                                            }
                                        }
                                    }
                                    //*************End Get EmployeeID/Title *************

                                    //Get Title
                                    TitleText = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, TitleL)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, TitleL);
                                    // Without a head position, every slot text comes from the unit
                                    // row alone, and empty values are written as empty strings.
                                    DescriptionText = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, DescriptionL)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, DescriptionL);
                                    Custom1Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, Custom1L)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, Custom1L);
                                    Custom2Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, Custom2L)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, Custom2L);
                                    Custom3Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, Custom3L)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, Custom3L);
                                    Custom4Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, Custom4L)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, Custom4L);
                                    Custom5Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, Custom5L)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, Custom5L);
                                    Custom6Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dataRoot, Custom6L)) ? "" : JSONHelper.GetFieldValueAsString(dataRoot, Custom6L);

                                    // Photo handling matches the head box and is keyed on
                                    // EmployeeID as it stands after the lookups above.
                                    if (Download)
                                    {
                                        if (EmployeeID != "" && title != "Vacant")
                                        {
                                            List<WhereClause> wEmp = new List<WhereClause>();
                                            string _img_base64 = "";
                                            wEmp.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
                                            wEmp.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                            wEmp.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = EndDate });
                                            var tempImg = db.GetData("PHRPA0001", wEmp).FirstOrDefault();
                                            string picturename = "nophoto.gif";
                                            if (tempImg != null && tempImg["Picture"].ToString() != "") { picturename = tempImg["Picture"].ToString(); }

                                            wEmp.Clear();
                                            wEmp.Add(new WhereClause() { FieldName = "FileName", Operator = WhereClauseOperator.Equal, TargetValue = picturename });
                                            var getimg = db.GetData("SFILECATALOG", wEmp);
                                            var image = getimg.FirstOrDefault();

                                            if (image != null)
                                            {
                                                byte[] fileContent = (byte[])image["FileData"];
                                                int thumbnailWidth = 50;
                                                int thumbnailHeight = 60;
                                                using MemoryStream ms = new MemoryStream(fileContent);
                                                using Image img = Image.FromStream(ms);

                                                using Bitmap bitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
                                                using Graphics graphic = Graphics.FromImage(bitmap);
                                                graphic.InterpolationMode = InterpolationMode.High;
                                                graphic.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);


                                                ImageConverter converter = new ImageConverter();
                                                byte[] img_byte = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                                                _img_base64 = Convert.ToBase64String(img_byte);
                                                string format = "data:image/png;base64,";
                                                string image_show = format + _img_base64;
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", image_show));
                                            }
                                            else
                                            {
                                                string picturename_empty = "nophoto.gif";
                                                string _img_base64_empty = "";
                                                wEmp.Clear();
                                                wEmp.Add(new WhereClause() { FieldName = "FileName", Operator = WhereClauseOperator.Equal, TargetValue = picturename_empty });
                                                var getimg_empty = db.GetData("SFILECATALOG", wEmp);
                                                var image_empty = getimg_empty.FirstOrDefault();
                                                byte[] fileContent = (byte[])image_empty["FileData"];
                                                int thumbnailWidth = 50;
                                                int thumbnailHeight = 60;
                                                using MemoryStream ms = new MemoryStream(fileContent);
                                                using Image img = Image.FromStream(ms);

                                                using Bitmap bitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
                                                using Graphics graphic = Graphics.FromImage(bitmap);
                                                graphic.InterpolationMode = InterpolationMode.High;
                                                graphic.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);


                                                ImageConverter converter = new ImageConverter();
                                                byte[] img_byte = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                                                _img_base64_empty = Convert.ToBase64String(img_byte);
                                                string format = "data:image/png;base64,";
                                                string image_show = format + _img_base64_empty;
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", image_show));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (EmployeeID != "" && title != "Vacant")
                                        {
                                            List<WhereClause> wEmp = new List<WhereClause>();
                                            wEmp.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = EmployeeID });
                                            wEmp.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                            wEmp.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = EndDate });
                                            var tempImg = db.GetData("PHRPA0001", wEmp).FirstOrDefault();
                                            if (tempImg != null && tempImg["Picture"].ToString() != "")
                                            {
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", "/Devt/GetFileData?FileName=" + Uri.EscapeDataString(tempImg["Picture"].ToString()) + "&download=false"));
                                            }
                                            else
                                            {
                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", "/Devt/GetFileData?FileName=nophoto.gif&download=false"));
                                            }
                                        }
                                    }

                                    // The unit box uses the head (L) settings for its slots, the
                                    // same as a head box.
                                    OrganizationList.Append(string.Format(Environment.NewLine + "itemTitleColor: {0},", "primitives.common.Colors." + color));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "title:\"{0}\",", EncodeScriptString(TitleL == "Employee" ? title : string.IsNullOrEmpty(TitleText) ? "" : TitleText)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "description:\"{0}\",", EncodeScriptString(DescriptionL == "Employee" ? title : string.IsNullOrEmpty(DescriptionText) ? "" : DescriptionText)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom1:\"{0}\",", EncodeScriptString(Custom1L == "Employee" ? title : string.IsNullOrEmpty(Custom1Text) ? "" : Custom1Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom2:\"{0}\",", EncodeScriptString(Custom2L == "Employee" ? title : string.IsNullOrEmpty(Custom2Text) ? "" : Custom2Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom3:\"{0}\",", EncodeScriptString(Custom3L == "Employee" ? title : string.IsNullOrEmpty(Custom3Text) ? "" : Custom3Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom4:\"{0}\",", EncodeScriptString(Custom4L == "Employee" ? title : string.IsNullOrEmpty(Custom4Text) ? "" : Custom4Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom5:\"{0}\",", EncodeScriptString(Custom5L == "Employee" ? title : string.IsNullOrEmpty(Custom5Text) ? "" : Custom5Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom6:\"{0}\",", EncodeScriptString(Custom6L == "Employee" ? title : string.IsNullOrEmpty(Custom6Text) ? "" : Custom6Text)));
                                    OrganizationList.Append(string.Format(Environment.NewLine + "{0}", "}),"));

                                    //Check Leader
                                    OrgChartContract dLeader = new OrgChartContract();
                                    // The unit key maps to this box so that later calls can hang
                                    // under it, and parent becomes its ID.
                                    dLeader.ObjectID = "O" + JSONHelper.GetFieldValueAsString(dataRoot, "ObjectID");
                                    dLeader.ID = LastID;
                                    tempList.Add(dLeader);
                                    parent = LastID;

                                    OrgChartContract dLeader1 = new OrgChartContract();
                                    dLeader1.ObjectID = "O" + JSONHelper.GetFieldValueAsString(dataRoot, "ObjectID");
                                    dLeader1.ID = LastID;
                                    tempList.Add(dLeader1);
                                    parent = LastID;
                                }

                                // Staff boxes are drawn only when WithStaff is set and the call is
                                // in-unit. A nested call with WithStaff set records nothing for
                                // its staff positions, so a later reference to one of them
                                // triggers another nested call.
                                if (WithStaff)
                                {
                                    if (InUnit)
                                    {
                                        if (dsPosition != null)
                                        {
                                            // Rows matching otherRoot, in the order the table
                                            // returns them; each one becomes a staff box.
                                            var dataemp = dsPosition.Tables[0].Select(otherRoot).ToArray();
                                            if (dataemp != null)
                                            {
                                                foreach (var dEmp in dataemp)
                                                {
                                                    // Each staff row's own supervisors are read before
                                                    // its box is written; their connectors start from
                                                    // this staff box.
                                                    string AdditionalSupervisor1 = JSONHelper.GetFieldValueAsString(dEmp, "AdditionalSupervisor1");
                                                    string AdditionalSupervisor2 = JSONHelper.GetFieldValueAsString(dEmp, "AdditionalSupervisor2");
                                                    string AdditionalSupervisor3 = JSONHelper.GetFieldValueAsString(dEmp, "AdditionalSupervisor3");
                                                    //Employee in Position
                                                    if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, "EmployeeID")))
                                                    {
                                                        // A holder on the staff row gives "ID - FullName".
                                                        // title is set again for each row, so no text
                                                        // carries over from the previous box.
                                                        title = JSONHelper.GetFieldValueAsString(dEmp, "EmployeeID") + " - " + JSONHelper.GetFieldValueAsString(dEmp, "FullName");
                                                    }
                                                    else
                                                    {
                                                        title = "";
                                                        // A row without a holder is Vacant when its Position
                                                        // column is set; otherwise it keeps an empty title
                                                        // unless an acting employee is found.
                                                        if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, "Position")))
                                                        {
                                                            title = "Vacant";
                                                        }

                                                        //Find to Acting
                                                        wc.Clear();
                                                        // For a staff position, the acting lookup filters on
                                                        // the unit ID itself rather than on a Parent column
                                                        // of the row.
                                                        wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                        wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                                        wc.Add(new WhereClause() { FieldName = "Position", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dEmp, "ObjectID") });
                                                        wc.Add(new WhereClause() { FieldName = "Organization", Operator = WhereClauseOperator.Equal, TargetValue = ObjectID });


                                                        var qActing = db.GetData("PHRPA0055", wc).FirstOrDefault();
                                                        if (qActing != null && dEmp != null)
                                                        {
                                                            wc.Clear();
                                                            wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                            wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                                            wc.Add(new WhereClause() { FieldName = "EmployeeStatus", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = "01" });
                                                            wc.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = qActing["EmployeeID"].ToString() });


                                                            var qactemployee = db.GetData("PHRPA0002", wc).FirstOrDefault();
                                                            if (qactemployee != null && qactemployee.Count > 0)
                                                            {

                                                                wc.Clear();
                                                                wc.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                                wc.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = StartDate });
                                                                wc.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = qActing["EmployeeID"].ToString() });

                                                                var qActing1 = db.GetData("PHRPA0001", wc).FirstOrDefault();
                                                                if (qActing1 != null && qActing1.Count > 0)
                                                                {
                                                                    // Unlike the head box, an acting staff employee
                                                                    // changes only the title. The staff photo is still
                                                                    // keyed on the row's own EmployeeID.
                                                                    title = "* " + qActing["EmployeeID"].ToString() + "-" + qActing1["FullName"].ToString();
                                                                }
                                                            }
                                                        }
                                                    }

                                                    //Title
                                                    TitleText = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, TitleS)) ? JSONHelper.GetFieldValueAsString(dataRoot, TitleS) : JSONHelper.GetFieldValueAsString(dEmp, TitleS);
                                                    DescriptionText = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, DescriptionS)) ? JSONHelper.GetFieldValueAsString(dataRoot, DescriptionS) : JSONHelper.GetFieldValueAsString(dEmp, DescriptionS);
                                                    Custom1Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, Custom1S)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom1S) : JSONHelper.GetFieldValueAsString(dEmp, Custom1S);
                                                    Custom2Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, Custom2S)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom2S) : JSONHelper.GetFieldValueAsString(dEmp, Custom2S);
                                                    Custom3Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, Custom3S)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom3S) : JSONHelper.GetFieldValueAsString(dEmp, Custom3S);
                                                    Custom4Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, Custom4S)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom4S) : JSONHelper.GetFieldValueAsString(dEmp, Custom4S);
                                                    Custom5Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, Custom5S)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom5S) : JSONHelper.GetFieldValueAsString(dEmp, Custom5S);
                                                    Custom6Text = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(dEmp, Custom6S)) ? JSONHelper.GetFieldValueAsString(dataRoot, Custom6S) : JSONHelper.GetFieldValueAsString(dEmp, Custom6S);
                                                    OrganizationList.Append(Environment.NewLine + "new primitives.orgdiagram.ItemConfig({");
                                                    // Staff boxes all hang under parentBoxID, the head box's
                                                    // ID or 0 for the root. Each takes the next LastID,
                                                    // written here as a quoted string.
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "parent: {0},", parentBoxID));
                                                    // LastID advances before use, so staff boxes get
                                                    // consecutive IDs unless a nested call takes some in
                                                    // between. For example: root 0, first staff 1, then
                                                    // a nested unit reserves 2 and draws 3, and the next
                                                    // staff box gets 4.
                                                    LastID += 1;
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "id:\"{0}\",", LastID));

                                                    if (Download)
                                                    {
                                                        // A staff photo is looked up when the row has its own
                                                        // holder.
                                                        if (JSONHelper.GetFieldValueAsString(dEmp, "EmployeeID") != "")
                                                        {
                                                            // The photo is found by the row's own EmployeeID,
                                                            // with the same whole-range date test and the same
                                                            // catalogue fallback as the head box.
                                                            List<WhereClause> wEmp = new List<WhereClause>();
                                                            string _img_base64 = "";
                                                            wEmp.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dEmp, "EmployeeID") });
                                                            wEmp.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                            wEmp.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = EndDate });
                                                            var tempImg = db.GetData("PHRPA0001", wEmp).FirstOrDefault();
                                                            string picturename = "nophoto.gif";
                                                            if (tempImg != null && tempImg["Picture"].ToString() != "") { picturename = tempImg["Picture"].ToString(); }

                                                            wEmp.Clear();
                                                            wEmp.Add(new WhereClause() { FieldName = "FileName", Operator = WhereClauseOperator.Equal, TargetValue = picturename });
                                                            var getimg = db.GetData("SFILECATALOG", wEmp);
                                                            var image = getimg.FirstOrDefault();

                                                            if (image != null)
                                                            {
                                                                byte[] fileContent = (byte[])image["FileData"];
                                                                int thumbnailWidth = 50;
                                                                int thumbnailHeight = 60;
                                                                using MemoryStream ms = new MemoryStream(fileContent);
                                                                using Image img = Image.FromStream(ms);

                                                                using Bitmap bitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
                                                                using Graphics graphic = Graphics.FromImage(bitmap);
                                                                graphic.InterpolationMode = InterpolationMode.High;
                                                                graphic.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);


                                                                ImageConverter converter = new ImageConverter();
                                                                byte[] img_byte = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                                                                _img_base64 = Convert.ToBase64String(img_byte);
                                                                string format = "data:image/png;base64,";
                                                                string image_show = format + _img_base64;
                                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", image_show));
                                                            }
                                                            else
                                                            {
                                                                string picturename_empty = "nophoto.gif";
                                                                string _img_base64_empty = "";
                                                                wEmp.Clear();
                                                                wEmp.Add(new WhereClause() { FieldName = "FileName", Operator = WhereClauseOperator.Equal, TargetValue = picturename_empty });
                                                                var getimg_empty = db.GetData("SFILECATALOG", wEmp);
                                                                var image_empty = getimg_empty.FirstOrDefault();
                                                                byte[] fileContent = (byte[])image_empty["FileData"];
                                                                int thumbnailWidth = 50;
                                                                int thumbnailHeight = 60;
                                                                using MemoryStream ms = new MemoryStream(fileContent);
                                                                using Image img = Image.FromStream(ms);

                                                                using Bitmap bitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
                                                                using Graphics graphic = Graphics.FromImage(bitmap);
                                                                graphic.InterpolationMode = InterpolationMode.High;
                                                                graphic.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);


                                                                ImageConverter converter = new ImageConverter();
                                                                byte[] img_byte = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                                                                _img_base64_empty = Convert.ToBase64String(img_byte);
                                                                string format = "data:image/png;base64,";
                                                                string image_show = format + _img_base64_empty;
                                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", image_show));
                                                            }


                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (JSONHelper.GetFieldValueAsString(dEmp, "EmployeeID") != "")
                                                        {
                                                            List<WhereClause> wEmp = new List<WhereClause>();
                                                            wEmp.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = JSONHelper.GetFieldValueAsString(dEmp, "EmployeeID") });
                                                            wEmp.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanAndEqual, TargetValue = StartDate });
                                                            wEmp.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanAndEqual, TargetValue = EndDate });
                                                            var tempImg = db.GetData("PHRPA0001", wEmp).FirstOrDefault();
                                                            if (tempImg != null && tempImg["Picture"].ToString() != "")
                                                            {
                                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", "/Devt/GetFileData?FileName=" + Uri.EscapeDataString(tempImg["Picture"].ToString()) + "&download=false"));
                                                            }
                                                            else
                                                            {
                                                                OrganizationList.Append(string.Format(Environment.NewLine + "image:\"{0}\",", "/Devt/GetFileData?FileName=nophoto.gif&download=false"));
                                                            }
                                                        }
                                                    }
                                                    // Staff boxes share the unit's title colour, which
                                                    // comes from the unit's OrganizationLevel.
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "itemTitleColor: {0},", "primitives.common.Colors." + color));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "title:\"{0}\",", EncodeScriptString(TitleS == "Employee" ? title : string.IsNullOrEmpty(TitleText) ? "" : TitleText)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "description:\"{0}\",", EncodeScriptString(DescriptionS == "Employee" ? title : string.IsNullOrEmpty(DescriptionText) ? "" : DescriptionText)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom1:\"{0}\",", EncodeScriptString(Custom1S == "Employee" ? title : string.IsNullOrEmpty(Custom1Text) ? "" : Custom1Text)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom2:\"{0}\",", EncodeScriptString(Custom2S == "Employee" ? title : string.IsNullOrEmpty(Custom2Text) ? "" : Custom2Text)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom3:\"{0}\",", EncodeScriptString(Custom3S == "Employee" ? title : string.IsNullOrEmpty(Custom3Text) ? "" : Custom3Text)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom4:\"{0}\",", EncodeScriptString(Custom4S == "Employee" ? title : string.IsNullOrEmpty(Custom4Text) ? "" : Custom4Text)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom5:\"{0}\",", EncodeScriptString(Custom5S == "Employee" ? title : string.IsNullOrEmpty(Custom5Text) ? "" : Custom5Text)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "Custom6:\"{0}\",", EncodeScriptString(Custom6S == "Employee" ? title : string.IsNullOrEmpty(Custom6Text) ? "" : Custom6Text)));
                                                    OrganizationList.Append(string.Format(Environment.NewLine + "{0}", "}),"));


                                                    // The staff position key maps to this box, so later
                                                    // reporting lines that name this position link to it
                                                    // instead of drawing its unit again.
                                                    OrgChartContract dtempList = new OrgChartContract();
                                                    dtempList.ObjectID = "P" + JSONHelper.GetFieldValueAsString(dEmp, "ObjectID");
                                                    dtempList.ID = LastID;
                                                    tempList.Add(dtempList);

                                                    // Staff connectors follow the same three-supervisor
                                                    // steps as the head's, but they start from this
                                                    // staff box's ID.
                                                    if (ReportingLine)
                                                    {
                                                        //Reporting Line
                                                        if (!string.IsNullOrEmpty(AdditionalSupervisor1))
                                                        {
                                                            var _OAdditional1 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor1).ToList();
                                                            if (_OAdditional1.Count() > 0)
                                                            {
                                                                parentreportline = _OAdditional1.FirstOrDefault().ID;
                                                            }
                                                            else
                                                            {
                                                                // The same reserve-then-recurse step as for the
                                                                // head. Later staff boxes take IDs after the nested
                                                                // box.
                                                                LastID = LastID + 1;
                                                                temp_looping++;
                                                                GetRoot(StartDate, EndDate, AdditionalSupervisor1, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                                parentreportline = LastID;
                                                                tempRoot += Root;
                                                            }
                                                            AnnotationsList.Append(Environment.NewLine + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                            AnnotationsList.Append(Environment.NewLine + " annotationType: primitives.common.AnnotationType.Connector,");
                                                            AnnotationsList.Append(Environment.NewLine + "fromItem:" + dtempList.ID + " ,");
                                                            AnnotationsList.Append(Environment.NewLine + "toItem: " + parentreportline + ",");
                                                            AnnotationsList.Append(Environment.NewLine + "labelSize: { width: 80, height: 30 },");
                                                            AnnotationsList.Append(Environment.NewLine + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                            AnnotationsList.Append(Environment.NewLine + "color: primitives.common.Colors.Green,");
                                                            AnnotationsList.Append(Environment.NewLine + "offset: -20,");
                                                            AnnotationsList.Append(Environment.NewLine + "lineWidth: 2,");
                                                            AnnotationsList.Append(Environment.NewLine + "lineType: primitives.common.LineType.Dashed,");
                                                            AnnotationsList.Append(Environment.NewLine + "selectItems: false}),");
                                                        }
                                                        if (!string.IsNullOrEmpty(AdditionalSupervisor2))
                                                        {
                                                            var _OAdditional2 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor2).ToList();
                                                            if (_OAdditional2.Count() > 0)
                                                            {
                                                                parentreportline = _OAdditional2.FirstOrDefault().ID;
                                                            }
                                                            else
                                                            {
                                                                LastID = LastID + 1;
                                                                temp_looping++;
                                                                GetRoot(StartDate, EndDate, AdditionalSupervisor2, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                                parentreportline = LastID;
                                                                tempRoot += Root;
                                                            }
                                                            AnnotationsList.Append(Environment.NewLine + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                            AnnotationsList.Append(Environment.NewLine + " annotationType: primitives.common.AnnotationType.Connector,");
                                                            AnnotationsList.Append(Environment.NewLine + "fromItem:" + dtempList.ID + " ,");
                                                            AnnotationsList.Append(Environment.NewLine + "toItem: " + parentreportline + ",");
                                                            AnnotationsList.Append(Environment.NewLine + "labelSize: { width: 80, height: 30 },");
                                                            AnnotationsList.Append(Environment.NewLine + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                            AnnotationsList.Append(Environment.NewLine + "color: primitives.common.Colors.Green,");
                                                            AnnotationsList.Append(Environment.NewLine + "offset: -20,");
                                                            AnnotationsList.Append(Environment.NewLine + "lineWidth: 2,");
                                                            AnnotationsList.Append(Environment.NewLine + "lineType: primitives.common.LineType.Dashed,");
                                                            AnnotationsList.Append(Environment.NewLine + "selectItems: false}),");
                                                        }
                                                        if (!string.IsNullOrEmpty(AdditionalSupervisor3))
                                                        {
                                                            var _OAdditional3 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor3).ToList();
                                                            if (_OAdditional3.Count() > 0)
                                                            {
                                                                parentreportline = _OAdditional3.FirstOrDefault().ID;
                                                            }
                                                            else
                                                            {
                                                                LastID = LastID + 1;
                                                                temp_looping++;
                                                                GetRoot(StartDate, EndDate, AdditionalSupervisor3, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                                parentreportline = LastID;
                                                                tempRoot += Root;
                                                            }
                                                            AnnotationsList.Append(Environment.NewLine + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                            AnnotationsList.Append(Environment.NewLine + " annotationType: primitives.common.AnnotationType.Connector,");
                                                            AnnotationsList.Append(Environment.NewLine + "fromItem:" + dtempList.ID + " ,");
                                                            AnnotationsList.Append(Environment.NewLine + "toItem: " + parentreportline + ",");
                                                            AnnotationsList.Append(Environment.NewLine + "labelSize: { width: 80, height: 30 },");
                                                            AnnotationsList.Append(Environment.NewLine + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                            AnnotationsList.Append(Environment.NewLine + "color: primitives.common.Colors.Green,");
                                                            AnnotationsList.Append(Environment.NewLine + "offset: -20,");
                                                            AnnotationsList.Append(Environment.NewLine + "lineWidth: 2,");
                                                            AnnotationsList.Append(Environment.NewLine + "lineType: primitives.common.LineType.Dashed,");
                                                            AnnotationsList.Append(Environment.NewLine + "selectItems: false}),");
                                                        }
                                                    }

                                                }
                                            }

                                        }

                                    }

                                }
                                else
                                {
                                    // Without staff boxes, a reporting line to a staff position
                                    // ends on its unit's box.
                                    foreach (var dEmp in dsPosition.Tables[0].Select(otherRoot))
                                        tempList.Add(new OrgChartContract { ObjectID = "P" + JSONHelper.GetFieldValueAsString(dEmp, "ObjectID"), ID = parentBoxID });
                                }

                                // This call's connectors are added to those nested calls stored.
                                Annotations += AnnotationsList.ToString();
                                // This call's boxes come first, followed by each nested call's
                                // output in the order the calls ran. A caller that is itself
                                // nested picks this value up from Root straight after the call.
                                Root = OrganizationList.ToString() + tempRoot;
                            }

                        }

                    }
                    else
                    {
                        // A result set without a first row also leaves Root empty.
                        Root = "";
                    }
                }

            }
            catch
            {
                // Exceptions pass up unchanged. Whatever this call or its nested calls have
                // already added to LastID, tempList or Annotations stays in place.
                throw;
            }

        }

        private static string EncodeScriptString(string value)
        {
            // Null or empty input is returned as it is; string.Format writes a null argument as an
            // empty string, so the literal becomes "".
            if (string.IsNullOrEmpty(value)) return value;
            // The output is at least as long as the input, so the input length is a lower bound
            // for the capacity.
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    // Single quotes are escaped too, so the result also fits inside a
                    // single-quoted literal.
                    case '\'': sb.Append("\\'"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20 || c == '<' || c == '>' || c == '&' || c == ')' || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
