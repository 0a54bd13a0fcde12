/*
 * Builds the script text of an organization chart below one unit, going down the unit tree by
 * recursion, and writes it to per-root script files. GetChild queries the child units of a unit
 * and draws each unit's head position as an ItemConfig box. It can also draw the unit's staff
 * positions under that box and add dashed connectors to extra supervisors, calling GetRoot for
 * supervisors not yet on the chart. LastID, tempList, Root, Child and Annotations are passed by
 * ref and shared across the recursion: LastID hands out node ids, and tempList maps "O"- and
 * "P"-prefixed object ids to node ids. Each call ends by splitting Child into items and appending
 * the new ones to the root and annotations files; EncodeChartText escapes field text for the
 * script's string literals.
 */
using SoldeVex.PriveBex.Business.ORM;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Data.Access;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class OrganizationChart : IOrganizationChart
    {
        /// <summary>
        /// Adds chart items for each child unit that QueryGetUnitChild returns for ObjectID and the
        /// dates, adds connectors to Annotations, then recurses into each child unit. parent_ is
        /// the node id the child units' head boxes hang under, temp_looping picks the layer_type
        /// entry for this depth, and mainRoot names the output files. Download embeds 50x60 photos
        /// as data URIs instead of writing image URLs. ChartSetting decides which row field fills
        /// each box line. LastID must be the highest node id handed out so far, because each new
        /// box takes LastID + 1.
        /// </summary>
        public void GetChild(string StartDate, string EndDate, string ObjectID, int parent_, bool WithStaff, bool ReportingLine, IEnumerable<Dictionary<string, object>> LevelColor, IEnumerable<Dictionary<string, object>> Template, List<OrgChartContractSetting> ChartSetting, ref string Root, ref string Child, ref int LastID, ref List<OrgChartContract> tempList, ref string Annotations, bool Download, string[] layer_type, int temp_looping, string mainRoot)
        {
            // Set per box to the holder's employee id, or left empty. An empty value means the box
            // gets no image line at all, in both the Download and URL branches.
            string employeeID = "";
            // One list is reused for every db.GetData call. Each lookup first clears it or
            // replaces it, so criteria from an earlier lookup never leak into the next one.
            List<WhereClause> whereClauses = new List<WhereClause>();
            // Gathers the connector annotations for the current unit only. They are copied into
            // Annotations at the end of the unit.
            StringBuilder linkTemp = new StringBuilder();
            // Gathers ItemConfig text for the unit boxes, the staff boxes and any Root text
            // GetRoot returns for supervisors. This text is joined into Child once per unit.
            StringBuilder stringBuilder = new StringBuilder();
            IQueryString queryString = QueryFactory.Get();
            // Filled by each QueryGet… call through ref, so it always matches the query text built
            // just before it.
            DbParameter[] sqlParameters = null;
            string query = string.Empty;
            // Receives the database error text for GetDataSetByQuery. It must be empty before a
            // call, or a success would still look like a failure.
            string queryError = string.Empty;
            // Running totals of what Root and Child hold after each sibling's recursive call.
            // After each sibling they are copied back into Root and Child.
            string RootData = string.Empty;
            string ChildData = string.Empty;
            // Appended to "primitives.common.Colors." to form the itemTitleColor value. It is
            // reset for each unit.
            string colors = "black";
            // Node id that connectors start from (fromItem). It is set to the unit's box, or to a
            // box already drawn, and then moved to each staff box when ReportingLine is on.
            int parent_linkTo = 0;
            // Node id a connector points to (toItem): the supervisor position's box, whether found
            // in tempList or built by GetRoot.
            int parent_linkFrom = 0;
            // Text shown on lines whose setting field is "Employee". It holds "id - name", "*
            // id-name", "Vacant" or an empty string, and is reset after each unit.
            string titleParam = string.Empty;

            // Each section of ChartSetting gives two field names, one for head positions
            // (PositionHead == "1") and one for all others. The first match in list order wins,
            // and with no match the name stays "nan", so lookups use a column name that the rows
            // presumably lack.
            OrgChartContractSetting checkPosition1 = ChartSetting.Where(x => x.section == "Employee" && x.PositionHead == "1").ToList().FirstOrDefault();
            string EmployeeParam = "nan";
            if (checkPosition1 != null)
                EmployeeParam = checkPosition1.field.ToString();

            // Staff counterpart of the Employee setting: the first entry of that section whose
            // PositionHead is anything other than "1", including null.
            OrgChartContractSetting checkPosition2 = ChartSetting.Where(x => x.section == "Employee" && x.PositionHead != "1").ToList().FirstOrDefault();
            string EmployeeParam2 = "nan";
            if (checkPosition2 != null)
                EmployeeParam2 = checkPosition2.field.ToString();

            // Title line: TitlePosition1Param serves head boxes and TitlePosition2Param serves
            // staff boxes.
            OrgChartContractSetting checkPosition1_1 = ChartSetting.Where(x => x.section == "Title" && x.PositionHead == "1").ToList().FirstOrDefault();
            string TitlePosition1Param = "nan";
            if (checkPosition1_1 != null)
                TitlePosition1Param = checkPosition1_1.field.ToString();

            OrgChartContractSetting checkPosition2_1 = ChartSetting.Where(x => x.section == "Title" && x.PositionHead != "1").ToList().FirstOrDefault();
            string TitlePosition2Param = "nan";
            if (checkPosition2_1 != null)
                TitlePosition2Param = checkPosition2_1.field.ToString();

            // Description line: DescriptionPosition1Param serves head boxes and
            // DescriptionPosition2Param serves staff boxes.
            OrgChartContractSetting checkPosition1_2 = ChartSetting.Where(x => x.section == "Description" && x.PositionHead == "1").ToList().FirstOrDefault();
            string DescriptionPosition1Param = "nan";
            if (checkPosition1_2 != null)
                DescriptionPosition1Param = checkPosition1_2.field.ToString();

            OrgChartContractSetting checkPosition2_2 = ChartSetting.Where(x => x.section == "Description" && x.PositionHead != "1").ToList().FirstOrDefault();
            string DescriptionPosition2Param = "nan";
            if (checkPosition2_2 != null)
                DescriptionPosition2Param = checkPosition2_2.field.ToString();

            // The Custom variables alternate between head and staff. Custom1 uses 1 for heads and
            // 2 for staff, Custom2 uses 3 and 4, Custom3 uses 5 and 6, and so on up to Custom6
            // with 11 and 12. Odd numbers always serve head boxes and even numbers serve staff
            // boxes.
            OrgChartContractSetting checkPosition1_3 = ChartSetting.Where(x => x.section == "Custom1" && x.PositionHead == "1").ToList().FirstOrDefault();
            string CustomPosition1Param = "nan";
            if (checkPosition1_3 != null)
                CustomPosition1Param = checkPosition1_3.field.ToString();

            OrgChartContractSetting checkPosition2_3 = ChartSetting.Where(x => x.section == "Custom1" && x.PositionHead != "1").ToList().FirstOrDefault();
            string CustomPosition2Param = "nan";
            if (checkPosition2_3 != null)
                CustomPosition2Param = checkPosition2_3.field.ToString();

            // Custom2 line: CustomPosition3Param serves head boxes and CustomPosition4Param serves
            // staff boxes.
            OrgChartContractSetting checkPosition1_4 = ChartSetting.Where(x => x.section == "Custom2" && x.PositionHead == "1").ToList().FirstOrDefault();
            string CustomPosition3Param = "nan";
            if (checkPosition1_4 != null)
                CustomPosition3Param = checkPosition1_4.field.ToString();

            OrgChartContractSetting checkPosition2_4 = ChartSetting.Where(x => x.section == "Custom2" && x.PositionHead != "1").ToList().FirstOrDefault();
            string CustomPosition4Param = "nan";
            if (checkPosition2_4 != null)
                CustomPosition4Param = checkPosition2_4.field.ToString();

            // Custom3 line: CustomPosition5Param serves head boxes and CustomPosition6Param serves
            // staff boxes.
            OrgChartContractSetting checkPosition1_5 = ChartSetting.Where(x => x.section == "Custom3" && x.PositionHead == "1").ToList().FirstOrDefault();
            string CustomPosition5Param = "nan";
            if (checkPosition1_5 != null)
                CustomPosition5Param = checkPosition1_5.field.ToString();

            OrgChartContractSetting checkPosition2_5 = ChartSetting.Where(x => x.section == "Custom3" && x.PositionHead != "1").ToList().FirstOrDefault();
            string CustomPosition6Param = "nan";
            if (checkPosition2_5 != null)
                CustomPosition6Param = checkPosition2_5.field.ToString();

            // Custom4 line: CustomPosition7Param serves head boxes and CustomPosition8Param serves
            // staff boxes.
            OrgChartContractSetting checkPosition1_6 = ChartSetting.Where(x => x.section == "Custom4" && x.PositionHead == "1").ToList().FirstOrDefault();
            string CustomPosition7Param = "nan";
            if (checkPosition1_6 != null)
                CustomPosition7Param = checkPosition1_6.field.ToString();

            OrgChartContractSetting checkPosition2_6 = ChartSetting.Where(x => x.section == "Custom4" && x.PositionHead != "1").ToList().FirstOrDefault();
            string CustomPosition8Param = "nan";
            if (checkPosition2_6 != null)
                CustomPosition8Param = checkPosition2_6.field.ToString();

            // Custom5 line: CustomPosition9Param serves head boxes and CustomPosition10Param
            // serves staff boxes.
            OrgChartContractSetting checkPosition1_7 = ChartSetting.Where(x => x.section == "Custom5" && x.PositionHead == "1").ToList().FirstOrDefault();
            string CustomPosition9Param = "nan";
            if (checkPosition1_7 != null)
                CustomPosition9Param = checkPosition1_7.field.ToString();

            OrgChartContractSetting checkPosition2_7 = ChartSetting.Where(x => x.section == "Custom5" && x.PositionHead != "1").ToList().FirstOrDefault();
            string CustomPosition10Param = "nan";
            if (checkPosition2_7 != null)
                CustomPosition10Param = checkPosition2_7.field.ToString();

            // Custom6 line: CustomPosition11Param serves head boxes and CustomPosition12Param
            // serves staff boxes.
            OrgChartContractSetting checkPosition1_8 = ChartSetting.Where(x => x.section == "Custom6" && x.PositionHead == "1").ToList().FirstOrDefault();
            string CustomPosition11Param = "nan";
            if (checkPosition1_8 != null)
                CustomPosition11Param = checkPosition1_8.field.ToString();

            OrgChartContractSetting checkPosition2_8 = ChartSetting.Where(x => x.section == "Custom6" && x.PositionHead != "1").ToList().FirstOrDefault();
            string CustomPosition12Param = "nan";
            if (checkPosition2_8 != null)
                CustomPosition12Param = checkPosition2_8.field.ToString();

            // Any exception in this block goes to the caller. The ref values keep whatever was
            // appended before the failure, and files already written stay as they are.
            try
            {
                // Gets the child units of ObjectID. The date arguments are passed through as
                // strings, and sqlParameters is filled for this query.
                query = queryString.QueryGetUnitChild(ObjectID, StartDate, EndDate, ref sqlParameters);
                // The error text comes back through queryError. Only an empty queryError together
                // with a non-null DataSet counts as success.
                DataSet ds = this.db.GetDataSetByQuery(false, query, ref queryError, sqlParameters);

                if (string.IsNullOrEmpty(queryError) && ds != null)
                {
                    // Reads the first table only. Select() with no filter returns all rows in
                    // table order, and that order sets the order of the boxes and node ids.
                    DataRow[] datas = ds.Tables[0].Select();
                    // With no child units the loop is skipped, but the file step after it still
                    // runs on the Child text passed in by the caller.
                    if (datas.Count() > 0)
                    {
                        foreach (DataRow item in datas)
                        {
                            // Root starts empty per unit, so the total handed back below holds
                            // each unit's text once and the next sibling does not add it again.
                            Root = "";
                            // Finds the LevelColor entry whose "OrganizationLevel" equals the
                            // unit's level as a string. An entry whose value is not a string gives
                            // null through "as string" and never matches.
                            Dictionary<string, object> dictionary = ParallelEnumerable.AsParallel(LevelColor).Where(x => x["OrganizationLevel"] as string == JSONHelper.GetFieldValueAsString(item, "OrganizationLevel")).Select(x => x).FirstOrDefault();
                            // A unit whose level has no entry is drawn in "black".
                            colors = "black";
                            if (dictionary != null)
                            {
                                // The stored colour name is appended to primitives.common.Colors,
                                // so a value such as "Red" becomes primitives.common.Colors.Red in
                                // the script.
                                colors = dictionary["Color"].ToString();
                            }
                            // Reuses the query and sqlParameters variables for the positions of
                            // this child unit. The unit id comes from the row's ObjectID column.
                            query = queryString.QueryGetPositionInUnit(JSONHelper.GetFieldValueAsString(item, "ObjectID"), StartDate, EndDate, ref sqlParameters);
                            // queryError is cleared first so an error from an earlier query does
                            // not make this one look failed.
                            queryError = string.Empty;
                            DataSet ds_ = this.db.GetDataSetByQuery(false, query, ref queryError, sqlParameters);

                            if (string.IsNullOrEmpty(queryError) && ds_ != null)
                            {
                                // A DataTable filter expression that takes the first row whose
                                // PositionHead column equals the string '1'. That row supplies the
                                // unit box's text and its supervisor fields.
                                DataRow firstPosition = ds_.Tables[0].Select("PositionHead='1'").FirstOrDefault();
                                // A unit already on the chart through GetRoot is not drawn again;
                                // its staff and children hang under that node.
                                OrgChartContract drawnUnit = tempList.FirstOrDefault(x => x.ObjectID == "O" + JSONHelper.GetFieldValueAsString(item, "ObjectID"));

                                if (drawnUnit != null)
                                {
                                    // The existing node becomes the origin for this unit's
                                    // connectors and the parent of its staff. No ItemConfig and no
                                    // tempList entry are added for the unit here.
                                    parent_linkTo = drawnUnit.ID;
                                }
                                else if (firstPosition != null)
                                {
                                    // Reset so that the previous box's holder cannot give this box
                                    // an image.
                                    employeeID = "";
                                    if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, "EmployeeID")))
                                    {
                                        // Direct holder: the title reads "<EmployeeID> -
                                        // <FullName>", with spaces around the dash, for example
                                        // "1001 - A Name".
                                        titleParam = JSONHelper.GetFieldValueAsString(firstPosition, "EmployeeID") + " - " + JSONHelper.GetFieldValueAsString(firstPosition, "FullName");
                                        employeeID = JSONHelper.GetFieldValueAsString(firstPosition, "EmployeeID");
                                    }
                                    else
                                    {
                                        // No EmployeeID on the row: the text is "Vacant" when the
                                        // row names a position, otherwise empty. Either may be
                                        // replaced below by a holder found in PHRPA0055.
                                        titleParam = "";
                                        if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, "Position")))
                                        {
                                            titleParam = "Vacant";
                                        }

                                        // Asks PHRPA0055 for a record on this position and its
                                        // parent unit. Both date criteria compare against
                                        // StartDate, so the record must be in force on that single
                                        // day.
                                        whereClauses.Clear();
                                        whereClauses.Add(new WhereClause
                                        {
                                            FieldName = "StartDate",
                                            Operator = WhereClauseOperator.OperatorSmallerEqual,
                                            TargetValue = StartDate
                                        });
                                        whereClauses.Add(new WhereClause
                                        {
                                            FieldName = "EndDate",
                                            Operator = WhereClauseOperator.OperatorGreaterEqual,
                                            TargetValue = StartDate
                                        });
                                        whereClauses.Add(new WhereClause
                                        {
                                            FieldName = "Position",
                                            Operator = WhereClauseOperator.OperatorEqual,
                                            TargetValue = JSONHelper.GetFieldValueAsString(firstPosition, "ObjectID")
                                        });
                                        whereClauses.Add(new WhereClause
                                        {
                                            FieldName = "Organization",
                                            Operator = WhereClauseOperator.OperatorEqual,
                                            TargetValue = JSONHelper.GetFieldValueAsString(firstPosition, "Parent")
                                        });
                                        // Only the first matching record is used. With none,
                                        // titleParam stays "Vacant" or empty and employeeID stays
                                        // empty.
                                        Dictionary<string, object> employeeDataResult = Enumerable.FirstOrDefault(db.GetData("PHRPA0055", whereClauses));
                                        if (employeeDataResult != null)
                                        {
                                            if (firstPosition != null)
                                            {
                                                // Checks PHRPA0002 for the found EmployeeID on
                                                // StartDate, keeping only records whose
                                                // EmployeeStatus compares as a string at or below
                                                // "01".
                                                whereClauses.Clear();
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "StartDate",
                                                    Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                    TargetValue = StartDate
                                                });
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EndDate",
                                                    Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                    TargetValue = StartDate
                                                });
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EmployeeStatus",
                                                    Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                    TargetValue = "01"
                                                });
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EmployeeID",
                                                    Operator = WhereClauseOperator.OperatorEqual,
                                                    TargetValue = employeeDataResult["EmployeeID"].ToString()
                                                });
                                                Dictionary<string, object> concurrentPosition = Enumerable.FirstOrDefault(db.GetData("PHRPA0002", whereClauses));
                                                // A record with no columns counts as not found, the
                                                // same as null.
                                                if (concurrentPosition != null && Enumerable.Count(concurrentPosition) > 0)
                                                {
                                                    whereClauses.Clear();
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "StartDate",
                                                        Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                        TargetValue = StartDate
                                                    });
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "EndDate",
                                                        Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                        TargetValue = StartDate
                                                    });
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "EmployeeID",
                                                        Operator = WhereClauseOperator.OperatorEqual,
                                                        TargetValue = employeeDataResult["EmployeeID"].ToString()
                                                    });
                                                    // Reads the employee's FullName from PHRPA0001,
                                                    // again on StartDate alone.
                                                    Dictionary<string, object> dataConkurenEmployee = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                                    if (dataConkurenEmployee != null && Enumerable.Count(dataConkurenEmployee) > 0)
                                                    {
                                                        // A holder found this way is marked with a leading
                                                        // "* " and joined by a dash without spaces, for
                                                        // example "* 1001-A Name". This tells it apart from
                                                        // a direct holder.
                                                        titleParam = "* " + employeeDataResult["EmployeeID"].ToString() + "-" + dataConkurenEmployee["FullName"].ToString();
                                                        employeeID = employeeDataResult["EmployeeID"].ToString();
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    // Opens one box object. The fields follow as "key:value,"
                                    // lines and "})," closes it further down.
                                    stringBuilder.Append(Environment.NewLine
                                        + "new primitives.orgdiagram.ItemConfig({");
                                    // Incremented before use, so this box's id is one above the
                                    // highest id handed out so far. For example, LastID 10 gives
                                    // id 11.
                                    LastID += 1;
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "id:{0},", LastID));
                                    // The unit's box hangs under the node passed in as parent_,
                                    // which for the top call is the caller's root node.
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "parent: {0},", parent_));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "itemTitleColor: {0},"
                                        , "primitives.common.Colors." + colors));

                                    // Each line value is read from the head position row first and
                                    // falls back to the unit row when that is empty. For example,
                                    // with Title mapped to "Name", an empty position "Name" makes
                                    // the unit's "Name" the title.
                                    string TitlePosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, TitlePosition1Param)) ? JSONHelper.GetFieldValueAsString(item, TitlePosition1Param) : JSONHelper.GetFieldValueAsString(firstPosition, TitlePosition1Param);
                                    string DescriptionPosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, DescriptionPosition1Param)) ? JSONHelper.GetFieldValueAsString(item, DescriptionPosition1Param) : JSONHelper.GetFieldValueAsString(firstPosition, DescriptionPosition1Param);
                                    string CustomPosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition1Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition1Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition1Param);
                                    // CustomPosition2Param1 holds the Custom2 value and is read
                                    // through CustomPosition3Param. The *Param1 locals are
                                    // numbered by output line, not by setting variable.
                                    string CustomPosition2Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition3Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition3Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition3Param);
                                    string CustomPosition3Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition5Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition5Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition5Param);
                                    string CustomPosition4Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition7Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition7Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition7Param);
                                    string CustomPosition5Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition9Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition9Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition9Param);
                                    string CustomPosition6Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition11Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition11Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition11Param);

                                    // temp_looping is the depth below the top call, and layer_type
                                    // gives one letter per depth. A "V" at this index places the
                                    // box's children vertically. With no entry for this depth, the
                                    // library default is used.
                                    if (temp_looping < layer_type.Count())
                                    {
                                        string layer = layer_type[temp_looping];
                                        if (layer == "V")
                                        {

                                            stringBuilder.Append(string.Format("" + Environment.NewLine
                                                + "childrenPlacementType:{0},", "primitives.common.ChildrenPlacementType.Vertical"));

                                        }
                                    }

                                    // Download embeds each photo in the script as a data URI.
                                    // Otherwise the box gets a URL that the browser loads later.
                                    if (Download)
                                    {
                                        // An image line is written only for a box with a holder,
                                        // either direct or found through the "*" lookups. Other
                                        // boxes have no image key.
                                        if (employeeID != "" && titleParam != "Vacant")
                                        {
                                            whereClauses = new List<WhereClause>();
                                            string photoBase64 = "";
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EmployeeID",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = employeeID
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "StartDate",
                                                Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                TargetValue = StartDate
                                            });

                                            // Unlike the holder lookups, the photo lookup needs a
                                            // PHRPA0001 record starting on or before StartDate and
                                            // ending on or after EndDate, so it must cover the
                                            // whole range.
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EndDate",
                                                Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                TargetValue = EndDate
                                            });
                                            Dictionary<string, object> pictData = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                            // With no matching record or an empty Picture value,
                                            // the catalog is asked for "nophoto.gif" instead.
                                            string fileNameD = "nophoto.gif";
                                            if (pictData != null && pictData["Picture"].ToString() != "")
                                                fileNameD = pictData["Picture"].ToString();

                                            whereClauses.Clear();
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "FileName",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = fileNameD
                                            });
                                            // Loads the file bytes by name from SFILECATALOG. Only
                                            // the first row with that FileName is used.
                                            IEnumerable<Dictionary<string, object>> dicts = db.GetData("SFILECATALOG", whereClauses);
                                            Dictionary<string, object> photoRow = Enumerable.FirstOrDefault(dicts);
                                            if (photoRow != null)
                                            {
                                                // FileData must hold a byte array. The cast throws
                                                // for any other type, and the exception goes to the
                                                // caller.
                                                byte[] imageBytes = (byte[])photoRow["FileData"];
                                                // Every photo is drawn into a fixed 50x60 pixel
                                                // bitmap. DrawImage stretches it to fill the box, so
                                                // the aspect ratio is not kept.
                                                int width = 50;
                                                int height = 60;
                                                using MemoryStream memoryStream = new MemoryStream(imageBytes);
                                                using Image sourceImage = Image.FromStream(memoryStream);
                                                using Bitmap resizedImage = new Bitmap(width, height);
                                                using Graphics graphics = Graphics.FromImage(resizedImage);
                                                graphics.InterpolationMode = InterpolationMode.High;
                                                graphics.DrawImage(sourceImage, 0, 0, width, height);
                                                ImageConverter converter = new ImageConverter();
                                                // ImageConverter returns the resized bitmap's
                                                // encoded bytes, which are then Base64 encoded for
                                                // the data URI.
                                                byte[] pngBytes = (byte[])converter.ConvertTo(resizedImage, typeof(byte[]));
                                                photoBase64 = Convert.ToBase64String(pngBytes);
                                                // The URI is labelled image/png. Base64 uses only
                                                // letters, digits, '+', '/' and '=', so it cannot
                                                // break the quoted string or the ')' split below.
                                                string dataUri = $"data:image/png;base64,{photoBase64}";
                                                stringBuilder.Append(string.Format("" + Environment.NewLine + "image:\"{0}\","
                                                    , dataUri));

                                            }
                                            else
                                            {
                                                // The named picture was missing from the catalog, so
                                                // the "nophoto.gif" row is loaded and resized the
                                                // same way.
                                                string photoName = "nophoto.gif";
                                                string base64String = "";
                                                whereClauses.Clear();
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "FileName",
                                                    Operator = WhereClauseOperator.OperatorEqual,
                                                    TargetValue = photoName
                                                });
                                                IEnumerable<Dictionary<string, object>> noPhotoRows = db.GetData("SFILECATALOG", whereClauses);
                                                Dictionary<string, object> noPhotoRow = Enumerable.FirstOrDefault(noPhotoRows);
                                                byte[] imageBytes = (byte[])noPhotoRow["FileData"];
                                                int width = 50;
                                                int height = 60;
                                                using MemoryStream memoryStream = new MemoryStream(imageBytes);
                                                using Image sourceImage = Image.FromStream(memoryStream);
                                                using Bitmap resizedImage = new Bitmap(width, height);
                                                using Graphics graphics = Graphics.FromImage(resizedImage);
                                                graphics.InterpolationMode = InterpolationMode.High;
                                                graphics.DrawImage(sourceImage, 0, 0, width, height);
                                                ImageConverter converter = new ImageConverter();
                                                byte[] pngBytes = (byte[])converter.ConvertTo(resizedImage, typeof(byte[]));
                                                photoBase64 = Convert.ToBase64String(pngBytes);
                                                base64String = photoBase64;
                                                string dataUri = $"data:image/png;base64,{base64String}";
                                                stringBuilder.Append(string.Format("" + Environment.NewLine + "image:\"{0}\","
                                                    , dataUri));
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Without Download, only the picture file name is looked
                                        // up. The image is served from /Devt/GetFileData at view
                                        // time.
                                        if (employeeID != "" && titleParam != "Vacant")
                                        {
                                            whereClauses = new List<WhereClause>();
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EmployeeID",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = employeeID
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "StartDate",
                                                Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                TargetValue = StartDate
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EndDate",
                                                Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                TargetValue = EndDate
                                            });
                                            Dictionary<string, object> pictData = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                            if (pictData != null && pictData["Picture"].ToString() != "")
                                            {
                                                // The file name is escaped with
                                                // Uri.EscapeDataString, so spaces and '&' in a name
                                                // cannot split the query string.
                                                stringBuilder.Append(string.Format("" + Environment.NewLine
                                                    + "image:\"{0}\",", "/Devt/GetFileData?FileName=" + Uri.EscapeDataString(pictData["Picture"].ToString()) + "&download=false"));
                                            }
                                            else
                                            {
                                                stringBuilder.Append(string.Format("" + Environment.NewLine
                                                    + "image:\"{0}\",", "/Devt/GetFileData?FileName=nophoto.gif&download=false"));
                                            }

                                        }
                                    }

                                    // A line whose setting field is "Employee" shows titleParam;
                                    // any other line shows the resolved row value. Each value
                                    // passes through EncodeChartText before it goes between the
                                    // quotes.
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "title:\"{0}\",", EncodeChartText(TitlePosition1Param == "Employee" ? titleParam : (string.IsNullOrEmpty(TitlePosition1Param1) ? "" : TitlePosition1Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "description:\"{0}\",", EncodeChartText(DescriptionPosition1Param == "Employee" ? titleParam : (string.IsNullOrEmpty(DescriptionPosition1Param1) ? "" : DescriptionPosition1Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom1:\"{0}\",", EncodeChartText(CustomPosition1Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition1Param1) ? "" : CustomPosition1Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "Custom2:\"{0}\",", EncodeChartText(CustomPosition3Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition2Param1) ? "" : CustomPosition2Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom3:\"{0}\",", EncodeChartText(CustomPosition5Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition3Param1) ? "" : CustomPosition3Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom4:\"{0}\",", EncodeChartText(CustomPosition7Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition4Param1) ? "" : CustomPosition4Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom5:\"{0}\",", EncodeChartText(CustomPosition9Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition5Param1) ? "" : CustomPosition5Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom6:\"{0}\",", EncodeChartText(CustomPosition11Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition6Param1) ? "" : CustomPosition6Param1))));
                                    // Ends the box with "}),". The file step later splits Child at
                                    // each ')', so every box yields one piece.
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                         + "{0}"
                                         , "}),"));
                                    // Registers the unit as "O"+id so later units and the
                                    // recursion can find this box by unit id.
                                    OrgChartContract orgChartContract = new OrgChartContract();
                                    orgChartContract.ObjectID = "O" + JSONHelper.GetFieldValueAsString(item, "ObjectID");
                                    orgChartContract.ID = LastID;
                                    tempList.Add(orgChartContract);
                                    OrgChartContract orgChartContract1 = new OrgChartContract();
                                    // The head position is registered as "P"+id against the same
                                    // box. A reporting line to this position then points at the
                                    // unit box.
                                    orgChartContract1.ObjectID = "P" + JSONHelper.GetFieldValueAsString(firstPosition, "ObjectID");
                                    orgChartContract1.ID = LastID;
                                    tempList.Add(orgChartContract1);
                                    // Connectors from this unit start at its new box.
                                    parent_linkTo = LastID;
                                }
                                else
                                {
                                    // No head row: the unit still gets a box. titleParam is still
                                    // empty here, so "Employee" lines come out blank. employeeID
                                    // is empty, so neither image branch below writes anything.
                                    employeeID = "";
                                    stringBuilder.Append(Environment.NewLine
                                        + "new primitives.orgdiagram.ItemConfig({");
                                    LastID += 1;
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "id:{0},", LastID));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "parent: {0},", parent_));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "itemTitleColor: {0},"
                                        , "primitives.common.Colors." + colors));

                                    // These reads go to firstPosition, which is null in this
                                    // branch. Each value then depends on GetFieldValueAsString's
                                    // handling of a null row before it falls back to the unit row.
                                    string TitlePosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, TitlePosition1Param)) ? JSONHelper.GetFieldValueAsString(item, TitlePosition1Param) : JSONHelper.GetFieldValueAsString(firstPosition, TitlePosition1Param);
                                    string DescriptionPosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, DescriptionPosition1Param)) ? JSONHelper.GetFieldValueAsString(item, DescriptionPosition1Param) : JSONHelper.GetFieldValueAsString(firstPosition, DescriptionPosition1Param);
                                    string CustomPosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition1Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition1Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition1Param);
                                    string CustomPosition2Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition3Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition3Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition3Param);
                                    string CustomPosition3Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition5Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition5Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition5Param);
                                    string CustomPosition4Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition7Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition7Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition7Param);
                                    string CustomPosition5Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition9Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition9Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition9Param);
                                    string CustomPosition6Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition11Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition11Param) : JSONHelper.GetFieldValueAsString(firstPosition, CustomPosition11Param);

                                    // Same per-depth layout choice as for headed units, so layout
                                    // does not depend on whether the unit has a head.
                                    if (temp_looping < layer_type.Count())
                                    {
                                        string layer = layer_type[temp_looping];
                                        if (layer == "V")
                                        {

                                            stringBuilder.Append(string.Format("" + Environment.NewLine
                                                + "childrenPlacementType:{0},", "primitives.common.ChildrenPlacementType.Vertical"));

                                        }
                                    }

                                    // employeeID was set to an empty string at the start of this
                                    // branch and nothing changes it, so this block writes no image
                                    // here.
                                    if (Download)
                                    {
                                        if (employeeID != "" && titleParam != "Vacant")
                                        {
                                            whereClauses = new List<WhereClause>();
                                            string photoBase64 = "";
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EmployeeID",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = employeeID
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "StartDate",
                                                Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                TargetValue = StartDate
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EndDate",
                                                Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                TargetValue = EndDate
                                            });
                                            Dictionary<string, object> pictData = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                            string fileNameD = "nophoto.gif";
                                            if (pictData != null && pictData["Picture"].ToString() != "")
                                                fileNameD = pictData["Picture"].ToString();

                                            whereClauses.Clear();
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "FileName",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = fileNameD
                                            });
                                            IEnumerable<Dictionary<string, object>> dicts = db.GetData("SFILECATALOG", whereClauses);
                                            Dictionary<string, object> photoRow = Enumerable.FirstOrDefault(dicts);
                                            if (photoRow != null)
                                            {
                                                byte[] imageBytes = (byte[])photoRow["FileData"];
                                                int width = 50;
                                                int height = 60;
                                                using MemoryStream memoryStream = new MemoryStream(imageBytes);
                                                using Image sourceImage = Image.FromStream(memoryStream);
                                                using Bitmap resizedImage = new Bitmap(width, height);
                                                using Graphics graphics = Graphics.FromImage(resizedImage);
                                                graphics.InterpolationMode = InterpolationMode.High;
                                                graphics.DrawImage(sourceImage, 0, 0, width, height);
                                                ImageConverter converter = new ImageConverter();
                                                byte[] pngBytes = (byte[])converter.ConvertTo(resizedImage, typeof(byte[]));
                                                photoBase64 = Convert.ToBase64String(pngBytes);
                                                string dataUri = $"data:image/png;base64,{photoBase64}";
                                                stringBuilder.Append(string.Format("" + Environment.NewLine + "image:\"{0}\","
                                                    , dataUri));

                                            }
                                            else
                                            {
                                                string photoName = "nophoto.gif";
                                                string base64String = "";
                                                whereClauses.Clear();
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "FileName",
                                                    Operator = WhereClauseOperator.OperatorEqual,
                                                    TargetValue = photoName
                                                });
                                                IEnumerable<Dictionary<string, object>> noPhotoRows = db.GetData("SFILECATALOG", whereClauses);
                                                Dictionary<string, object> noPhotoRow = Enumerable.FirstOrDefault(noPhotoRows);
                                                byte[] imageBytes = (byte[])noPhotoRow["FileData"];
                                                int width = 50;
                                                int height = 60;
                                                using MemoryStream memoryStream = new MemoryStream(imageBytes);
                                                using Image sourceImage = Image.FromStream(memoryStream);
                                                using Bitmap resizedImage = new Bitmap(width, height);
                                                using Graphics graphics = Graphics.FromImage(resizedImage);
                                                graphics.InterpolationMode = InterpolationMode.High;
                                                graphics.DrawImage(sourceImage, 0, 0, width, height);
                                                ImageConverter converter = new ImageConverter();
                                                byte[] pngBytes = (byte[])converter.ConvertTo(resizedImage, typeof(byte[]));
                                                base64String = Convert.ToBase64String(pngBytes);
                                                string dataUri = $"data:image/png;base64,{base64String}";
                                                stringBuilder.Append(string.Format("" + Environment.NewLine + "image:\"{0}\","
                                                    , dataUri));
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Like the block above, the URL branch is skipped here
                                        // because employeeID is empty.
                                        if (employeeID != "" && titleParam != "Vacant")
                                        {
                                            whereClauses = new List<WhereClause>();
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EmployeeID",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = employeeID
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "StartDate",
                                                Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                TargetValue = StartDate
                                            });

                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EndDate",
                                                Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                TargetValue = EndDate
                                            });
                                            Dictionary<string, object> pictData = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                            if (pictData != null && pictData["Picture"].ToString() != "")
                                            {
                                                stringBuilder.Append(string.Format("" + Environment.NewLine
                                                    + "image:\"{0}\",", "/Devt/GetFileData?FileName=" + Uri.EscapeDataString(pictData["Picture"].ToString()) + "&download=false"));
                                            }
                                            else
                                            {
                                                stringBuilder.Append(string.Format("" + Environment.NewLine
                                                    + "image:\"{0}\",", "/Devt/GetFileData?FileName=nophoto.gif&download=false"));
                                            }

                                        }
                                    }

                                    // The same line rules as for headed boxes. Every "Employee"
                                    // line is empty, because titleParam is empty.
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                        + "title:\"{0}\","
                                        , EncodeChartText(TitlePosition1Param == "Employee" ? titleParam : (string.IsNullOrEmpty(TitlePosition1Param1) ? "" : TitlePosition1Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "description:\"{0}\","
                                       , EncodeChartText(DescriptionPosition1Param == "Employee" ? titleParam : (string.IsNullOrEmpty(DescriptionPosition1Param1) ? "" : DescriptionPosition1Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom1:\"{0}\","
                                       , EncodeChartText(CustomPosition1Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition1Param1) ? "" : CustomPosition1Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom2:\"{0}\","
                                       , EncodeChartText(CustomPosition3Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition2Param1) ? "" : CustomPosition2Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom3:\"{0}\","
                                       , EncodeChartText(CustomPosition5Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition3Param1) ? "" : CustomPosition3Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom4:\"{0}\","
                                       , EncodeChartText(CustomPosition7Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition4Param1) ? "" : CustomPosition4Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom5:\"{0}\","
                                       , EncodeChartText(CustomPosition9Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition5Param1) ? "" : CustomPosition5Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                       + "Custom6:\"{0}\","
                                       , EncodeChartText(CustomPosition11Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition6Param1) ? "" : CustomPosition6Param1))));
                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                         + "{0}"
                                         , "}),"));
                                    // Only the unit is registered. There is no head position, so
                                    // no "P" entry points at this box.
                                    OrgChartContract orgChartContract = new OrgChartContract();
                                    orgChartContract.ObjectID = "O" + JSONHelper.GetFieldValueAsString(item, "ObjectID");
                                    orgChartContract.ID = LastID;
                                    tempList.Add(orgChartContract);
                                    parent_linkTo = LastID;

                                }
                                // Supervisor connectors for the unit come from the head row's
                                // three AdditionalSupervisor fields. They start at parent_linkTo,
                                // which also covers a unit that was already drawn.
                                if (ReportingLine)
                                {
                                    string AdditionalSupervisor1 = JSONHelper.GetFieldValueAsString(firstPosition, "AdditionalSupervisor1");
                                    string AdditionalSupervisor2 = JSONHelper.GetFieldValueAsString(firstPosition, "AdditionalSupervisor2");
                                    string AdditionalSupervisor3 = JSONHelper.GetFieldValueAsString(firstPosition, "AdditionalSupervisor3");

                                    if (!string.IsNullOrEmpty(AdditionalSupervisor1))
                                    {
                                        // Looks for the supervisor position's box among everything
                                        // drawn so far in this recursion, including boxes from
                                        // earlier siblings and GetRoot calls.
                                        List<OrgChartContract> OrgChartContract1 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor1).ToList();
                                        if (OrgChartContract1.Count() > 0)
                                        {
                                            parent_linkFrom = OrgChartContract1.FirstOrDefault().ID;
                                        }
                                        else
                                        {
                                            // Reserves a new id before GetRoot runs. LastID goes
                                            // in by ref, and whatever value GetRoot leaves is
                                            // taken as the supervisor's box id for toItem.
                                            LastID = LastID + 1;
                                            // GetRoot gets the same settings and dates, with false
                                            // for the argument that sits between Annotations and
                                            // Download. Root is reused to carry back its text.
                                            GetRoot(StartDate, EndDate, AdditionalSupervisor1, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                            parent_linkFrom = LastID;
                                            // The boxes GetRoot built for the supervisor are
                                            // written with this unit's items.
                                            stringBuilder.Append(Root);
                                        }

                                        // A one-way dashed green connector from this unit's box to
                                        // the supervisor's box. It is collected in linkTemp, not
                                        // stringBuilder.
                                        linkTemp.Append(Environment.NewLine
                                            + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                        linkTemp.Append(Environment.NewLine
                                            + " annotationType: primitives.common.AnnotationType.Connector,");
                                        linkTemp.Append(Environment.NewLine
                                            + "fromItem:" + parent_linkTo + " ,");
                                        linkTemp.Append(Environment.NewLine
                                            + "toItem: " + parent_linkFrom + ",");
                                        // Fixed connector style: an 80x30 label area, a -20 offset
                                        // and a 2-pixel line, the same for all three supervisor
                                        // slots and for staff.
                                        linkTemp.Append(Environment.NewLine
                                            + "labelSize: { width: 80, height: 30 },");
                                        linkTemp.Append(Environment.NewLine
                                            + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                        linkTemp.Append(Environment.NewLine
                                            + "color: primitives.common.Colors.Green,");
                                        linkTemp.Append(Environment.NewLine
                                            + "offset: -20,");
                                        linkTemp.Append(Environment.NewLine
                                            + "lineWidth: 2,");
                                        linkTemp.Append(Environment.NewLine
                                            + "lineType: primitives.common.LineType.Dashed,");
                                        linkTemp.Append(Environment.NewLine
                                            + "selectItems: false}),");

                                    }
                                    // Second supervisor. parent_linkFrom is overwritten, while
                                    // parent_linkTo still points at the unit's box.
                                    if (!string.IsNullOrEmpty(AdditionalSupervisor2))
                                    {
                                        List<OrgChartContract> OrgChartContract2 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor2).ToList();
                                        if (OrgChartContract2.Count() > 0)
                                        {
                                            parent_linkFrom = OrgChartContract2.FirstOrDefault().ID;
                                        }
                                        else
                                        {
                                            LastID = LastID + 1;
                                            GetRoot(StartDate, EndDate, AdditionalSupervisor2, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                            parent_linkFrom = LastID;
                                            stringBuilder.Append(Root);
                                        }

                                        linkTemp.Append(Environment.NewLine
                                            + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                        linkTemp.Append(Environment.NewLine
                                            + " annotationType: primitives.common.AnnotationType.Connector,");
                                        linkTemp.Append(Environment.NewLine
                                            + "fromItem:" + parent_linkTo + " ,");
                                        linkTemp.Append(Environment.NewLine
                                            + "toItem: " + parent_linkFrom + ",");
                                        linkTemp.Append(Environment.NewLine
                                            + "labelSize: { width: 80, height: 30 },");
                                        linkTemp.Append(Environment.NewLine
                                            + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                        linkTemp.Append(Environment.NewLine
                                            + "color: primitives.common.Colors.Green,");
                                        linkTemp.Append(Environment.NewLine
                                            + "offset: -20,");
                                        linkTemp.Append(Environment.NewLine
                                            + "lineWidth: 2,");
                                        linkTemp.Append(Environment.NewLine
                                            + "lineType: primitives.common.LineType.Dashed,");
                                        linkTemp.Append(Environment.NewLine
                                            + "selectItems: false}),");

                                    }
                                    // Third supervisor, handled the same way as the first two.
                                    if (!string.IsNullOrEmpty(AdditionalSupervisor3))
                                    {
                                        List<OrgChartContract> OrgChartContract3 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor3).ToList();
                                        if (OrgChartContract3.Count() > 0)
                                        {
                                            parent_linkFrom = OrgChartContract3.FirstOrDefault().ID;
                                        }
                                        else
                                        {
                                            LastID = LastID + 1;
                                            GetRoot(StartDate, EndDate, AdditionalSupervisor3, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                            parent_linkFrom = LastID;
                                            stringBuilder.Append(Root);
                                        }

                                        linkTemp.Append(Environment.NewLine
                                            + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                        linkTemp.Append(Environment.NewLine
                                            + " annotationType: primitives.common.AnnotationType.Connector,");
                                        linkTemp.Append(Environment.NewLine
                                            + "fromItem:" + parent_linkTo + " ,");
                                        linkTemp.Append(Environment.NewLine
                                            + "toItem: " + parent_linkFrom + ",");
                                        linkTemp.Append(Environment.NewLine
                                            + "labelSize: { width: 80, height: 30 },");
                                        linkTemp.Append(Environment.NewLine
                                            + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                        linkTemp.Append(Environment.NewLine
                                            + "color: primitives.common.Colors.Green,");
                                        linkTemp.Append(Environment.NewLine
                                            + "offset: -20,");
                                        linkTemp.Append(Environment.NewLine
                                            + "lineWidth: 2,");
                                        linkTemp.Append(Environment.NewLine
                                            + "lineType: primitives.common.LineType.Dashed,");
                                        linkTemp.Append(Environment.NewLine
                                            + "selectItems: false}),");
                                    }

                                }
                            }

                            // This block sits outside the success check above, so it reads ds_
                            // even when the positions query reported an error.
                            if (WithStaff)
                            {
                                // Only rows whose PositionHead is exactly '0' get staff boxes. A
                                // row with any other value is neither head nor staff.
                                DataRow[] remainingPosition = ds_.Tables[0].Select("PositionHead = '0'");
                                // Every staff node hangs under the unit's node.
                                int staffParent = parent_linkTo;
                                if (remainingPosition != null)
                                {
                                    foreach (DataRow item1 in remainingPosition)
                                    {
                                        // A staff position's own supervisors, used for its
                                        // connectors when ReportingLine is on.
                                        string AdditionalSupervisor1 = JSONHelper.GetFieldValueAsString(item1, "AdditionalSupervisor1");
                                        string AdditionalSupervisor2 = JSONHelper.GetFieldValueAsString(item1, "AdditionalSupervisor2");
                                        string AdditionalSupervisor3 = JSONHelper.GetFieldValueAsString(item1, "AdditionalSupervisor3");

                                        // Same holder rules as the head: a direct EmployeeID gives
                                        // "id - name", and otherwise "Vacant" or empty unless the
                                        // PHRPA lookups find a "*" holder.
                                        employeeID = "";
                                        if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, "EmployeeID")))
                                        {
                                            titleParam = JSONHelper.GetFieldValueAsString(item1, "EmployeeID") + " - " + JSONHelper.GetFieldValueAsString(item1, "FullName");
                                            employeeID = JSONHelper.GetFieldValueAsString(item1, "EmployeeID");
                                        }
                                        else
                                        {
                                            titleParam = "";
                                            if (!string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, "Position")))
                                            {
                                                titleParam = "Vacant";
                                            }

                                            // The same chain as for the head position, keyed on
                                            // this staff row's ObjectID and Parent.
                                            whereClauses.Clear();
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "StartDate",
                                                Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                TargetValue = StartDate
                                            });
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "EndDate",
                                                Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                TargetValue = StartDate
                                            });
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "Position",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = JSONHelper.GetFieldValueAsString(item1, "ObjectID")
                                            });
                                            whereClauses.Add(new WhereClause
                                            {
                                                FieldName = "Organization",
                                                Operator = WhereClauseOperator.OperatorEqual,
                                                TargetValue = JSONHelper.GetFieldValueAsString(item1, "Parent")
                                            });
                                            Dictionary<string, object> employeeDataResult = Enumerable.FirstOrDefault(db.GetData("PHRPA0055", whereClauses));
                                            if (employeeDataResult != null)
                                            {
                                                if (item1 != null)
                                                {
                                                    whereClauses.Clear();
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "StartDate",
                                                        Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                        TargetValue = StartDate
                                                    });
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "EndDate",
                                                        Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                        TargetValue = StartDate
                                                    });
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "EmployeeStatus",
                                                        Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                        TargetValue = "01"
                                                    });
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "EmployeeID",
                                                        Operator = WhereClauseOperator.OperatorEqual,
                                                        TargetValue = employeeDataResult["EmployeeID"].ToString()
                                                    });
                                                    Dictionary<string, object> concurrentPosition = Enumerable.FirstOrDefault(db.GetData("PHRPA0002", whereClauses));
                                                    if (concurrentPosition != null && Enumerable.Count(concurrentPosition) > 0)
                                                    {
                                                        whereClauses.Clear();
                                                        whereClauses.Add(new WhereClause
                                                        {
                                                            FieldName = "StartDate",
                                                            Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                            TargetValue = StartDate
                                                        });
                                                        whereClauses.Add(new WhereClause
                                                        {
                                                            FieldName = "EndDate",
                                                            Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                            TargetValue = StartDate
                                                        });
                                                        whereClauses.Add(new WhereClause
                                                        {
                                                            FieldName = "EmployeeID",
                                                            Operator = WhereClauseOperator.OperatorEqual,
                                                            TargetValue = employeeDataResult["EmployeeID"].ToString()
                                                        });
                                                        Dictionary<string, object> dataConkurenEmployee = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                                        if (dataConkurenEmployee != null && Enumerable.Count(dataConkurenEmployee) > 0)
                                                        {
                                                            titleParam = "* " + employeeDataResult["EmployeeID"].ToString() + "-" + dataConkurenEmployee["FullName"].ToString();
                                                            employeeID = employeeDataResult["EmployeeID"].ToString();
                                                        }
                                                    }

                                                }
                                            }

                                        }
                                        // Opens the staff box. Here parent is written before id,
                                        // but the keys form the same object as in the unit boxes.
                                        stringBuilder.Append(Environment.NewLine
                                            + "new primitives.orgdiagram.ItemConfig({");

                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                            + "parent: {0},", staffParent));
                                        // Each staff box takes the next id. For example, a unit
                                        // box with id 11 and two staff rows gives ids 12 and 13,
                                        // both with parent 11.
                                        LastID += 1;
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                            + "id:{0},", LastID));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                            + "itemTitleColor: {0},"
                                            , "primitives.common.Colors." + colors));

                                        // Staff lines use the even-numbered settings and fall back
                                        // to the unit row, not to the head row, when the staff
                                        // row's value is empty.
                                        string TitlePosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, TitlePosition2Param)) ? JSONHelper.GetFieldValueAsString(item, TitlePosition2Param) : JSONHelper.GetFieldValueAsString(item1, TitlePosition2Param);
                                        string DescriptionPosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, DescriptionPosition2Param)) ? JSONHelper.GetFieldValueAsString(item, DescriptionPosition2Param) : JSONHelper.GetFieldValueAsString(item1, DescriptionPosition2Param);
                                        string CustomPosition1Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, CustomPosition2Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition2Param) : JSONHelper.GetFieldValueAsString(item1, CustomPosition2Param);
                                        string CustomPosition2Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, CustomPosition4Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition4Param) : JSONHelper.GetFieldValueAsString(item1, CustomPosition4Param);
                                        string CustomPosition3Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, CustomPosition6Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition6Param) : JSONHelper.GetFieldValueAsString(item1, CustomPosition6Param);
                                        string CustomPosition4Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, CustomPosition8Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition8Param) : JSONHelper.GetFieldValueAsString(item1, CustomPosition8Param);
                                        string CustomPosition5Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, CustomPosition10Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition10Param) : JSONHelper.GetFieldValueAsString(item1, CustomPosition10Param);
                                        string CustomPosition6Param1 = string.IsNullOrEmpty(JSONHelper.GetFieldValueAsString(item1, CustomPosition12Param)) ? JSONHelper.GetFieldValueAsString(item, CustomPosition12Param) : JSONHelper.GetFieldValueAsString(item1, CustomPosition12Param);


                                        // The same photo handling as for unit boxes, using this
                                        // staff row's holder.
                                        if (Download)
                                        {
                                            if (employeeID != "" && titleParam != "Vacant")
                                            {
                                                whereClauses = new List<WhereClause>();
                                                string photoBase64 = "";
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EmployeeID",
                                                    Operator = WhereClauseOperator.OperatorEqual,
                                                    TargetValue = employeeID
                                                });

                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "StartDate",
                                                    Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                    TargetValue = StartDate
                                                });

                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EndDate",
                                                    Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                    TargetValue = EndDate
                                                });
                                                Dictionary<string, object> pictData = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                                string fileNameD = "nophoto.gif";
                                                if (pictData != null && pictData["Picture"].ToString() != "")
                                                    fileNameD = pictData["Picture"].ToString();

                                                whereClauses.Clear();
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "FileName",
                                                    Operator = WhereClauseOperator.OperatorEqual,
                                                    TargetValue = fileNameD
                                                });
                                                IEnumerable<Dictionary<string, object>> dicts = db.GetData("SFILECATALOG", whereClauses);
                                                Dictionary<string, object> photoRow = Enumerable.FirstOrDefault(dicts);
                                                if (photoRow != null)
                                                {
                                                    byte[] imageBytes = (byte[])photoRow["FileData"];
                                                    int width = 50;
                                                    int height = 60;
                                                    using MemoryStream memoryStream = new MemoryStream(imageBytes);
                                                    using Image sourceImage = Image.FromStream(memoryStream);
                                                    using Bitmap resizedImage = new Bitmap(width, height);
                                                    using Graphics graphics = Graphics.FromImage(resizedImage);
                                                    graphics.InterpolationMode = InterpolationMode.High;
                                                    graphics.DrawImage(sourceImage, 0, 0, width, height);
                                                    ImageConverter converter = new ImageConverter();
                                                    byte[] pngBytes = (byte[])converter.ConvertTo(resizedImage, typeof(byte[]));
                                                    photoBase64 = Convert.ToBase64String(pngBytes);
                                                    string dataUri = $"data:image/png;base64,{photoBase64}";
                                                    stringBuilder.Append(string.Format("" + Environment.NewLine + "image:\"{0}\","
                                                        , dataUri));

                                                }
                                                else
                                                {
                                                    string photoName = "nophoto.gif";
                                                    string base64String = "";
                                                    whereClauses.Clear();
                                                    whereClauses.Add(new WhereClause
                                                    {
                                                        FieldName = "FileName",
                                                        Operator = WhereClauseOperator.OperatorEqual,
                                                        TargetValue = photoName
                                                    });
                                                    IEnumerable<Dictionary<string, object>> noPhotoRows = db.GetData("SFILECATALOG", whereClauses);
                                                    Dictionary<string, object> noPhotoRow = Enumerable.FirstOrDefault(noPhotoRows);
                                                    byte[] imageBytes = (byte[])noPhotoRow["FileData"];
                                                    int width = 50;
                                                    int height = 60;
                                                    using MemoryStream memoryStream = new MemoryStream(imageBytes);
                                                    using Image sourceImage = Image.FromStream(memoryStream);
                                                    using Bitmap resizedImage = new Bitmap(width, height);
                                                    using Graphics graphics = Graphics.FromImage(resizedImage);
                                                    graphics.InterpolationMode = InterpolationMode.High;
                                                    graphics.DrawImage(sourceImage, 0, 0, width, height);
                                                    ImageConverter converter = new ImageConverter();
                                                    byte[] pngBytes = (byte[])converter.ConvertTo(resizedImage, typeof(byte[]));
                                                    base64String = Convert.ToBase64String(pngBytes);
                                                    string dataUri = $"data:image/png;base64,{base64String}";
                                                    stringBuilder.Append(string.Format("" + Environment.NewLine + "image:\"{0}\","
                                                        , dataUri));
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // The same URL handling as for unit boxes, keyed on
                                            // the staff holder.
                                            if (employeeID != "" && titleParam != "Vacant")
                                            {
                                                whereClauses = new List<WhereClause>();
                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EmployeeID",
                                                    Operator = WhereClauseOperator.OperatorEqual,
                                                    TargetValue = employeeID
                                                });

                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "StartDate",
                                                    Operator = WhereClauseOperator.OperatorSmallerEqual,
                                                    TargetValue = StartDate
                                                });

                                                whereClauses.Add(new WhereClause
                                                {
                                                    FieldName = "EndDate",
                                                    Operator = WhereClauseOperator.OperatorGreaterEqual,
                                                    TargetValue = EndDate
                                                });
                                                Dictionary<string, object> pictData = Enumerable.FirstOrDefault(db.GetData("PHRPA0001", whereClauses));
                                                if (pictData != null && pictData["Picture"].ToString() != "")
                                                {
                                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                                        + "image:\"{0}\",", "/Devt/GetFileData?FileName=" + Uri.EscapeDataString(pictData["Picture"].ToString()) + "&download=false"));
                                                }
                                                else
                                                {
                                                    stringBuilder.Append(string.Format("" + Environment.NewLine
                                                        + "image:\"{0}\",", "/Devt/GetFileData?FileName=nophoto.gif&download=false"));
                                                }

                                            }
                                        }
                                        // Staff boxes apply the "Employee" rule with the staff
                                        // settings, for example TitlePosition2Param rather than
                                        // TitlePosition1Param.
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                            + "title:\"{0}\","
                                            , EncodeChartText(TitlePosition2Param == "Employee" ? titleParam : (string.IsNullOrEmpty(TitlePosition1Param1) ? "" : TitlePosition1Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "description:\"{0}\","
                                           , EncodeChartText(DescriptionPosition2Param == "Employee" ? titleParam : (string.IsNullOrEmpty(DescriptionPosition1Param1) ? "" : DescriptionPosition1Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "Custom1:\"{0}\","
                                           , EncodeChartText(CustomPosition2Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition1Param1) ? "" : CustomPosition1Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "Custom2:\"{0}\","
                                           , EncodeChartText(CustomPosition4Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition2Param1) ? "" : CustomPosition2Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "Custom3:\"{0}\","
                                           , EncodeChartText(CustomPosition6Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition3Param1) ? "" : CustomPosition3Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "Custom4:\"{0}\","
                                           , EncodeChartText(CustomPosition8Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition4Param1) ? "" : CustomPosition4Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "Custom5:\"{0}\","
                                           , EncodeChartText(CustomPosition10Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition5Param1) ? "" : CustomPosition5Param1))));
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                           + "Custom6:\"{0}\","
                                           , EncodeChartText(CustomPosition12Param == "Employee" ? titleParam : (string.IsNullOrEmpty(CustomPosition6Param1) ? "" : CustomPosition6Param1))));
                                        // Closes the staff box with the same "})," the file
                                        // splitting relies on.
                                        stringBuilder.Append(string.Format("" + Environment.NewLine
                                             + "{0}"
                                             , "}),"));
                                        // Registers the staff position so reporting lines from
                                        // anywhere in the chart can point at this box.
                                        OrgChartContract orgChartContract = new OrgChartContract();
                                        orgChartContract.ObjectID = "P" + JSONHelper.GetFieldValueAsString(item1, "ObjectID");
                                        orgChartContract.ID = LastID;
                                        tempList.Add(orgChartContract);

                                        if (ReportingLine)
                                        {
                                            // Connectors now start at this staff box. This
                                            // overwrites parent_linkTo, so staffParent keeps the
                                            // unit's box for the staff rows that follow.
                                            parent_linkTo = LastID;

                                            if (!string.IsNullOrEmpty(AdditionalSupervisor1))
                                            {
                                                // The same find-or-build step as for unit
                                                // supervisors. A supervisor already registered is
                                                // reused, not drawn again.
                                                List<OrgChartContract> OrgChartContract1 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor1).ToList();
                                                if (OrgChartContract1.Count() > 0)
                                                {
                                                    parent_linkFrom = OrgChartContract1.FirstOrDefault().ID;
                                                }
                                                else
                                                {
                                                    // As with unit supervisors, toItem is whatever
                                                    // LastID holds after GetRoot returns.
                                                    LastID += 1;
                                                    GetRoot(StartDate, EndDate, AdditionalSupervisor1, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                    parent_linkFrom = LastID;
                                                    stringBuilder.Append(Root);
                                                }

                                                // The connector runs from the staff box to its
                                                // supervisor's box, with the same style as the unit
                                                // connectors.
                                                linkTemp.Append(Environment.NewLine
                                                    + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                linkTemp.Append(Environment.NewLine
                                                    + " annotationType: primitives.common.AnnotationType.Connector,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "fromItem:" + parent_linkTo + " ,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "toItem: " + parent_linkFrom + ",");
                                                linkTemp.Append(Environment.NewLine
                                                    + "labelSize: { width: 80, height: 30 },");
                                                linkTemp.Append(Environment.NewLine
                                                    + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "color: primitives.common.Colors.Green,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "offset: -20,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "lineWidth: 2,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "lineType: primitives.common.LineType.Dashed,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "selectItems: false}),");
                                            }
                                            // Second supervisor of the staff position.
                                            if (!string.IsNullOrEmpty(AdditionalSupervisor2))
                                            {
                                                List<OrgChartContract> OrgChartContract2 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor2).ToList();
                                                if (OrgChartContract2.Count() > 0)
                                                {
                                                    parent_linkFrom = OrgChartContract2.FirstOrDefault().ID;
                                                }
                                                else
                                                {
                                                    LastID += 1;
                                                    GetRoot(StartDate, EndDate, AdditionalSupervisor2, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                    parent_linkFrom = LastID;
                                                    stringBuilder.Append(Root);
                                                }

                                                linkTemp.Append(Environment.NewLine
                                                    + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                linkTemp.Append(Environment.NewLine
                                                    + " annotationType: primitives.common.AnnotationType.Connector,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "fromItem:" + parent_linkTo + " ,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "toItem: " + parent_linkFrom + ",");
                                                linkTemp.Append(Environment.NewLine
                                                    + "labelSize: { width: 80, height: 30 },");
                                                linkTemp.Append(Environment.NewLine
                                                    + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "color: primitives.common.Colors.Green,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "offset: -20,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "lineWidth: 2,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "lineType: primitives.common.LineType.Dashed,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "selectItems: false}),");

                                            }
                                            // Third supervisor of the staff position.
                                            if (!string.IsNullOrEmpty(AdditionalSupervisor3))
                                            {
                                                List<OrgChartContract> OrgChartContract3 = tempList.Where(x => x.ObjectID == "P" + AdditionalSupervisor3).ToList();
                                                if (OrgChartContract3.Count() > 0)
                                                {
                                                    parent_linkFrom = OrgChartContract3.FirstOrDefault().ID;
                                                }
                                                else
                                                {
                                                    LastID += 1;
                                                    GetRoot(StartDate, EndDate, AdditionalSupervisor3, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref LastID, ref tempList, ref Annotations, false, Download, layer_type, temp_looping);
                                                    parent_linkFrom = LastID;
                                                    stringBuilder.Append(Root);
                                                }

                                                linkTemp.Append(Environment.NewLine
                                                    + " new primitives.orgdiagram.ConnectorAnnotationConfig({");
                                                linkTemp.Append(Environment.NewLine
                                                    + " annotationType: primitives.common.AnnotationType.Connector,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "fromItem:" + parent_linkTo + " ,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "toItem: " + parent_linkFrom + ",");
                                                linkTemp.Append(Environment.NewLine
                                                    + "labelSize: { width: 80, height: 30 },");
                                                linkTemp.Append(Environment.NewLine
                                                    + "connectorShapeType: primitives.common.ConnectorShapeType.OneWay,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "color: primitives.common.Colors.Green,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "offset: -20,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "lineWidth: 2,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "lineType: primitives.common.LineType.Dashed,");
                                                linkTemp.Append(Environment.NewLine
                                                    + "selectItems: false}),");
                                            }

                                        }

                                    }
                                }
                            }
                            else
                            {
                                // Without staff boxes, a reporting line to a staff position
                                // ends on its unit's node.
                                foreach (DataRow item1 in ds_.Tables[0].Select("PositionHead = '0'"))
                                    tempList.Add(new OrgChartContract { ObjectID = "P" + JSONHelper.GetFieldValueAsString(item1, "ObjectID"), ID = parent_linkTo });
                            }

                            // Cleared so that the next unit starts with an empty title. A unit
                            // without a head then shows blank "Employee" lines, not the previous
                            // unit's holder.
                            titleParam = "";
                            // stringBuilder is never cleared between units. Child therefore
                            // picks up the text of earlier siblings again, and the childTemp
                            // check below keeps a repeated item from being written twice.
                            // Connectors have no such check, so linkTemp is cleared per unit.
                            Child = string.Concat(Child, stringBuilder.ToString());
                            // Connectors go into the shared Annotations before the recursion. The
                            // recursive call's file step may therefore write them out and clear
                            // Annotations.
                            Annotations = string.Concat(Annotations, linkTemp.ToString());
                            linkTemp.Clear();
                            // Skips one id before the recursion. In the example with boxes 11 to
                            // 13, LastID becomes 14, and the first child box drawn by the
                            // recursive call gets 15.
                            LastID += 1;
                            string mainObjectID = JSONHelper.GetFieldValueAsString(item, "ObjectID");
                            // Finds this unit's box, whether new or already drawn, so that its
                            // child units hang under it. The first "O" entry with that id wins.
                            int parent_linkFrom1 = Enumerable.ToList(Enumerable.Where(tempList, x => x.ObjectID == ("O" + mainObjectID))).FirstOrDefault().ID;
                            // The units one level down take the next layer_type index; every
                            // sibling's subtree gets the same one.
                            GetChild(StartDate, EndDate, mainObjectID, parent_linkFrom1, WithStaff, ReportingLine, LevelColor, Template, ChartSetting, ref Root, ref Child, ref LastID, ref tempList, ref Annotations, Download, layer_type, temp_looping + 1, mainRoot);

                            // After the recursive call, Child and Root hold what that call left in
                            // them. These lines add those values to the running totals and reset
                            // Child and Root to the totals before the next sibling.
                            ChildData = string.Concat(ChildData, Child);
                            RootData = string.Concat(RootData, Root);
                            Root = RootData;
                            Child = ChildData;

                            // Keeps Annotations non-null for the next unit's concatenation and for
                            // the file writes below.
                            Annotations = Annotations ?? "";
                        }
                    }
                }

                // A copy is kept because the loop below sets Child to an empty string after each
                // new piece, while the split must still work on the full text.
                string childText = Child;
                // Splits Child into items at each ')'. Item text cannot contain a raw ')' because
                // EncodeChartText and EncodeScriptString escape it. For example, "\r\nnew A({..}),\r\nnew B({..}),"
                // becomes "\r\nnew A({..}", ",\r\nnew B({..}" and ",".
                string[] splittedData = childText.Split(')');

                // For an empty Child the split gives one empty piece. It is recorded and creates
                // an empty root file, or appends an empty line if the file already exists.
                for (int k = 0; k < splittedData.Count(); k++)
                {

                    // A piece of exactly "," is what remains after the final "})," and is skipped.
                    if (!(splittedData[k] == ","))
                    {
                        string piece = splittedData[k];
                        // Removes the leading comma that every piece after the first carries from
                        // the previous item's "}),".
                        piece = piece.Replace("," + Environment.NewLine + "new", Environment.NewLine + "new");
                        // childTemp remembers every piece written so far, compared as exact text
                        // after the comma is removed. A repeated piece is skipped together with
                        // its annotation write.
                        var written = childTemp.Where(x => x == piece);
                        if (written.Count() <= 0)
                        {
                            // Recorded before writing, so the same text is not written again even
                            // when it shows up in a later sibling's Child.
                            childTemp.Add(piece);

                            // The path is built by plain concatenation, so folder must end with a
                            // separator. For example, "C:\charts\" and mainRoot "7" give
                            // "C:\charts\root7.js".
                            string mainChartData = folder + "root" + mainRoot + ".js";
                            if (!File.Exists(mainChartData))
                            {
                                using (StreamWriter sw = File.CreateText(mainChartData))
                                {
                                    // When the file is new, an empty piece creates the file and
                                    // writes nothing to it.
                                    if (piece != "")
                                    {
                                        sw.WriteLine(piece);
                                        sw.Close();
                                    }
                                }
                            }
                            else
                            {
                                StreamWriter sw = File.AppendText(mainChartData);
                                // Adds back the ')' lost in the split, in front of the next item.
                                // For example, "\r\nnew B({..}" is appended as "), \r\nnew
                                // B({..}", so the file reads "{..}\r\n), \r\nnew B({..}" and the
                                // last item waits for its ')'.
                                piece = piece.Replace(Environment.NewLine + "new", "), " + Environment.NewLine + "new");
                                sw.WriteLine(piece);
                                sw.Close();
                            }

                            // Connectors go to a matching file per root, for example
                            // "annotations7.js" next to "root7.js".
                            string mainChartAnnotations = folder + "annotations" + mainRoot + ".js";
                            if (!File.Exists(mainChartAnnotations))
                            {
                                using (StreamWriter sw = File.CreateText(mainChartAnnotations))
                                {
                                    // All the text in Annotations is written together with the
                                    // first new piece. Annotations is cleared below, so later new
                                    // pieces add only a blank line here.
                                    sw.WriteLine(Annotations);
                                    sw.Close();
                                }
                            }
                            else
                            {
                                StreamWriter sw = File.AppendText(mainChartAnnotations);
                                sw.WriteLine(Annotations);
                                sw.Close();
                            }

                            // Clearing Child means the caller gets an empty string back through
                            // ref when a piece was written. Pieces already written are not sent
                            // back up to be split again.
                            Child = "";
                            Annotations = "";
                        }
                    }
                }
            }
            catch
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        private static string EncodeChartText(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder encoded = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    // The backslash is doubled first in the switch, so escapes added for later
                    // characters are not themselves escaped again.
                    case '\\': encoded.Append("\\\\"); break;
                    // Double quotes would end the string the value sits in. Single quotes are
                    // escaped too, so the text also fits a single-quoted literal.
                    case '"': encoded.Append("\\\""); break;
                    case '\'': encoded.Append("\\'"); break;
                    // Raw CR or LF would break the literal across lines. Written as \r and \n they
                    // also cannot form the NewLine + "new" pattern the file step looks for.
                    case '\r': encoded.Append("\\r"); break;
                    case '\n': encoded.Append("\\n"); break;
                    case '<':
                    case '>':
                    case '&':
                    case ')':
                    // U+2028 and U+2029 end a line in JavaScript source, so they must be escaped
                    // inside a string literal just like CR and LF.
                    case '\u2028':
                    case '\u2029':
                        encoded.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                    default:
                        if (c < ' ')
                            encoded.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            encoded.Append(c);
                        break;
                }
            }
            return encoded.ToString();
        }
    }
}
