/*
 * Declares the operations for building an organization chart. GetRoot and GetChild pass Root,
 * LastID, tempList and Annotations by ref, so one set of caller variables can be threaded through
 * successive calls and changed in place.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Access;
using System.Data.Common;

namespace SoldeVex.PriveBex.Business.ORM
{
    public interface IOrganizationChart
    {
        /// <summary>
        /// As C# requires for ref arguments, the caller must assign Root, LastID, tempList and
        /// Annotations before calling.
        /// </summary>
        void GetRoot(string StartDate, string EndDate, string ObjectID, bool WithStaff, bool ReportingLine, IEnumerable<Dictionary<string, object>> LevelColor, IEnumerable<Dictionary<string, object>> Template, List<OrgChartContractSetting> ChartSetting, ref string Root, ref int LastID, ref List<OrgChartContract> tempList, ref string Annotations, bool InUnit, bool Download, string[] layer_type, int temp_looping);
        /// <summary>
        /// Unlike GetRoot, this takes parent_, mainRoot and a ref Child string, and has no InUnit
        /// flag.
        /// </summary>
        void GetChild(string StartDate, string EndDate, string ObjectID, int parent_, bool WithStaff, bool ReportingLine, IEnumerable<Dictionary<string, object>> LevelColor, IEnumerable<Dictionary<string, object>> Template, List<OrgChartContractSetting> ChartSetting, ref string Root, ref string Child, ref int LastID, ref List<OrgChartContract> tempList, ref string Annotations, bool Download, string[] layer_type, int temp_looping, string mainRoot);
        /// <summary>
        /// Takes the template and layer as plain strings and returns the result wrapped in
        /// SolreraResult instead of ref outputs.
        /// </summary>
        SolreraResult GenerateItemChart(string StartDate, string EndDate, string ObjectID, string Template, bool Download, string param_layer, string Staff, string Token);
    }
}
