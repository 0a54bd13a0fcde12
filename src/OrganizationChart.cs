/*
 * Holds the shared state of a partial organization chart class: one lazily created shared
 * instance, a database handle made by each constructor call, the names of three settings tables,
 * and a folder path read from application settings.
 */
using SoldeVex.PriveBex.Business.Budget;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Configuration;

namespace SoldeVex.PriveBex.Business.ORM
{
    public partial class OrganizationChart : IOrganizationChart
    {
        /// <summary>
        /// Singleton
        /// </summary>
        private IDatabase db;
        private static OrganizationChart instance;
        public static OrganizationChart Instance
        {
            get
            {
                // The instance is built on the first read and reused after that, but the
                // constructor stays public, so other instances with their own database handle can
                // still be made.
                if (instance == null) instance = new OrganizationChart();
                return instance;
            }
        }
        public OrganizationChart()
        {
            db = DatabaseFactory.Create();
        }



        /// <summary>
        /// For saving the organization level color
        /// </summary>
        private string TableCustOrgLevelColor = "PHROMCHARTCOLOR";

        /// <summary>
        /// For saving template setting value
        /// </summary>
        private string TemplateSetting = "PHROMCHART";

        /// <summary>
        /// For saving customer organization chart setting value
        /// </summary>
        private string TableCustOrgSetting = "PHROMCHARTPARAM";

        /// <summary>
        /// Read once per instance from the OrgChartTemp app setting, and null if that key is
        /// absent.
        /// </summary>
        private string folder = ConfigurationSettings.AppSettings["OrgChartTemp"];
        private List<string> childTemp = new List<string>();
    }
}
