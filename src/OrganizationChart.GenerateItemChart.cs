/*
 * Builds a JavaScript file for an organization chart from one object and a date range.
 * GenerateItemChart reads the color, template and active contract settings for the chosen
 * template. GetRoot then collects the root item text into a shared buffer, which is written as an
 * items array into a root file named with a unique suffix. The buffer is then emptied and GetChild
 * continues one layer deeper, after which the root file and a matching annotations file are read
 * back to write the final script. Any exception becomes a failed result, and the root file is
 * tidied afterwards either way.
 */
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class OrganizationChart : IOrganizationChart
    {
        public SolreraResult GenerateItemChart(string StartDate, string EndDate, string ObjectID, string Template, bool Download, string param_layer, string Staff, string Token)
        {
            SolreraResult result = new SolreraResult();
            bool boolStaff = true;

            // Only the exact string "0" turns staff off; null, empty or any other value keeps it
            // on.
            if (Staff == "0")
                boolStaff = false;

            bool reportingLine = true;

            string todayDateSTR = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string allContractingText = string.Empty;


            // A null param_layer throws here, outside the try block, so the exception reaches the
            // caller instead of becoming a failed result.
            string[] _param_layer = param_layer.Split('-');
            int layer = 0;

            if (string.IsNullOrEmpty(StartDate))
            {
                StartDate = todayDateSTR;
            }

            if (string.IsNullOrEmpty(EndDate))
            {
                // An empty end date becomes the open-ended value 99991231, written in the same
                // eight-character form as the start date default.
                EndDate = "99991231";
            }

            Random random = new Random();
            var randomNumber = random.Next();
            // The suffix joins ObjectID, the current timestamp and a random number, so calls for
            // the same object at the same moment are unlikely to share files. The root and
            // annotations files both use this suffix.
            string fileSuffix = ObjectID + DateConverter.Instance.DatetimeToDateStrDB14(DateTime.Now) + randomNumber.ToString();
            // ObjectID is checked through the suffix: any character not allowed in a file name
            // returns a failure before any file is touched.
            if (fileSuffix.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                result.success = false;
                result.message.text = "Invalid ObjectID";
                result.data = "";
                return result;
            }
            string rootFile = folder + "root" + fileSuffix + ".js";

            // Items already written are remembered per chart.
            childTemp.Clear();
            try
            {
                List<WhereClause> wheres = new List<WhereClause>();


                int level = 0;


                // One list feeds three queries. The first two are filtered by Template only, and
                // the Active = "1" clause is added just before the setting query, so this order
                // matters.
                wheres.Clear();
                wheres.Add(new WhereClause() { FieldName = "Template", Operator = WhereClauseOperator.Equal, TargetValue = Template });

                var data = db.GetData(TableCustOrgLevelColor, wheres);
                var dataTemplate = db.GetData(TemplateSetting, wheres);

                wheres.Add(new WhereClause() { FieldName = "Active", Operator = WhereClauseOperator.Equal, TargetValue = "1" });

                var dataOrgChartSetting = db.GetData(TableCustOrgSetting, wheres);

                List<OrgChartContractSetting> dataSetting = new List<OrgChartContractSetting>();


                if (dataOrgChartSetting.Count() > 0)
                {
                    foreach (Dictionary<string, object> item in dataOrgChartSetting)
                    {
                        // Each active setting row must hold ParamType, PositionHead and Section
                        // keys; a missing key throws and ends in the catch block.
                        OrgChartContractSetting set = new OrgChartContractSetting
                        {
                            field = item["ParamType"].ToString(),
                            PositionHead = item["PositionHead"].ToString(),
                            section = item["Section"].ToString()
                        };
                        dataSetting.Add(set);
                    }
                }

                List<OrgChartContract> _AllChild = new List<OrgChartContract>();
                string _OrganizationLevelRoot = string.Empty;
                // GetRoot appends the root's item text to allContractingText and can update level,
                // _AllChild and the root level through their refs. It is called here with layer 0.
                GetRoot(StartDate, EndDate, ObjectID, boolStaff, reportingLine, data, dataTemplate, dataSetting, ref allContractingText, ref level, ref _AllChild, ref _OrganizationLevelRoot, true, Download, _param_layer, layer);

                if (allContractingText != "")
                {
                    // An existing file with this suffix is left as it is, and the later rewrite
                    // still reads it.
                    if (!File.Exists(rootFile))
                    {

                        using (StreamWriter sw1 = File.CreateText(rootFile))
                        {
                            sw1.WriteLine("var items = [");

                            string[] fragments = allContractingText.Split('}');
                            int fragmentCount = fragments.Length;
                            // Only the count of pieces is used here: a count of 1 means the text
                            // holds no '}' and is written as it stands.
                            if (fragmentCount == 1)
                            {
                                sw1.WriteLine(allContractingText.Replace("}),", "}"));
                            }
                            else
                            {
                                // Each item ends with "})," in the buffer, and after turning those
                                // into "}" and splitting, every piece has lost its brace, so it is
                                // put back below. For "a}),b}),", the pieces are "a", "b" and "",
                                // written as "a}),", then "b}", with the empty tail skipped.
                                string itemsText = allContractingText.Replace("}),", "}");
                                string[] items = itemsText.Split('}');
                                for (int index = 0; index < items.Length; index++)
                                {
                                    string itemText = items[index];
                                    // When the text ends with '}', the second-to-last piece is the
                                    // last real item, so it gets only "}" and no trailing "),".
                                    if (index == items.Length - 2)//akhir item
                                    {
                                        sw1.WriteLine(itemText + "}");
                                        continue;
                                    }
                                    if (itemText == "") continue;
                                    else
                                        sw1.WriteLine(itemText + "}),");
                                }
                            }


                            sw1.Close();
                        }
                    }
                }



                if (!string.IsNullOrEmpty(allContractingText))
                {
                    // The root text is cleared so that GetChild starts from an empty buffer,
                    // and layer goes up by one for the child level.
                    allContractingText = string.Empty;

                    string OrganizationLevelRoot = "";
                    layer = layer + 1;

                    // GetChild receives the same suffix as the annotations file read next. If that
                    // file does not exist, the read throws and the catch reports the message.
                    GetChild(StartDate, EndDate, ObjectID, 0, boolStaff, reportingLine, data, dataTemplate, dataSetting, ref allContractingText, ref OrganizationLevelRoot, ref level, ref _AllChild, ref _OrganizationLevelRoot, Download, _param_layer, layer, fileSuffix);

                    string dataAnnotation = File.ReadAllText(folder + "annotations" + fileSuffix + ".js", System.Text.Encoding.UTF8);
                    string dataRoot = File.ReadAllText(folder + "root" + fileSuffix + ".js", System.Text.Encoding.UTF8);

                    // The root file is overwritten with the items text plus " )];" to close the
                    // array, followed by the annotations array.
                    using (StreamWriter sw = File.CreateText(rootFile))
                    {
                        if (Download)
                        {
                            // This script lays the chart out with the primitives PDF plugin and
                            // draws it into a PDFDocument sized to the chart plus margins. The
                            // document is titled with the ObjectID that getParam reads on the
                            // page.
                            sw.WriteLine(dataRoot + " )]; var annotations=[" + dataAnnotation + "]; var orgChart = primitives.pdf.orgdiagram.Plugin({ items : items, annotations : annotations, cursorItem : null, hasSelectorCheckbox : primitives.common.Enabled.False }); var orgChartsize = orgChart.getSize(); var doc = new PDFDocument({ size : [orgChartsize.width + 100, orgChartsize.height + 150] }); var stream = doc.pipe(blobStream()); doc.save(); doc.fontSize(25).text('Organizational Chart ' + getParam('ObjectID'), 50, 50); orgChart.draw(doc, 50, 100); doc.restore(); doc.end();");
                        }
                        else
                        {
                            sw.WriteLine(dataRoot + " )]; var annotations=[" + dataAnnotation + "];");
                        }

                        sw.Close();
                    }

                    result.success = true;
                    // On success, data holds the same path as rootFile.
                    result.data = (folder + "root" + fileSuffix + ".js");
                }
                else
                {
                    result.success = false;
                    result.message.text = "Root Not Found";
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from the database or a file read, becomes a failed
                // result with the exception text and empty data.
                result.success = false;
                result.message.text = ex.Message;
                result.data = "";
            }

            // This runs after both success and failure whenever the root file exists. Each line
            // break placed directly before a quote and comma is replaced by a closing parenthesis.
            if (File.Exists(rootFile))
            {
                string allContractingText4 = File.ReadAllText(folder + "root" + fileSuffix + ".js", System.Text.Encoding.UTF8);
                string allContractingText5 = allContractingText4.Replace(Environment.NewLine + "\",", ")\",");

                using (StreamWriter sw = File.CreateText(rootFile))
                {
                    sw.WriteLine(allContractingText5);
                    sw.Close();
                }
            }

            return result;
        }
    }
    /// <summary>
    /// A serializable data contract holding a string ObjectID and a numeric ID; GetRoot and
    /// GetChild share a list of these through a ref argument.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OrgChartContract
    {
        [System.Runtime.Serialization.DataMember]
        public string ObjectID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ID { get; set; }

        public OrgChartContract() { }
    }

    /// <summary>
    /// Holds one active setting row for the template: field comes from ParamType, and section and
    /// PositionHead are copied as text.
    /// </summary>
    public class OrgChartContractSetting
    {
        [System.Runtime.Serialization.DataMember]
        public string field { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string section { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string PositionHead { get; set; }
    }

}
