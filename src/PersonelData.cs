/*
 * Defines two string-only employee records keyed by EmployeeID and bounded by StartDate and
 * EndDate. PHRPA0001 carries personal details, and PHRPA0002 carries the assignment: movement type
 * and reason, company, cost center, area, office, status, type, payroll group, organization,
 * position, job and vendor. Both end with Notes and the CreateBy, CreateDate, ChangeBy and
 * ChangeDate audit fields. Neither has any behavior, and this file performs no checks on their
 * values.
 */
using System.Runtime.Serialization;

namespace SoldeVex.PriveBex.Business.ORM
{
    /// <summary>
    /// Has the same properties, name for name, as PHRRC0001.
    /// </summary>
    public class PHRPA0001
    {
        [DataMember]
        public string StartDate { get; set; }
        [DataMember]
        public string EndDate { get; set; }
        [DataMember]
        public string EmployeeID { get; set; }
        [DataMember]
        public string FullName { get; set; }
        [DataMember]
        public string NickName { get; set; }
        [DataMember]
        public string ExternalID { get; set; }
        [DataMember]
        public string FirstTitle { get; set; }
        [DataMember]
        public string LastTitle { get; set; }
        [DataMember]
        public string Gender { get; set; }
        [DataMember]
        public string BirthDate { get; set; }
        [DataMember]
        public string BirthPlace { get; set; }
        [DataMember]
        public string Nationality { get; set; }
        [DataMember]
        public string Ethnic { get; set; }
        [DataMember]
        public string Religion { get; set; }
        [DataMember]
        public string MaritalStatus { get; set; }
        [DataMember]
        public string MaritalStatusSince { get; set; }
        /// <summary>
        /// NumberOfChildren is stored as a string, so no numeric range is enforced here.
        /// </summary>
        [DataMember]
        public string NumberOfChildren { get; set; }
        [DataMember]
        public string IDCard { get; set; }
        [DataMember]
        public string Picture { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public string CreateBy { get; set; }
        [DataMember]
        public string CreateDate { get; set; }
        public string ChangeBy { get; set; }
        [DataMember]
        public string ChangeDate { get; set; }
    }

    /// <summary>
    /// Holds an employee's assignment for the StartDate to EndDate span, and links to PHRPA0001
    /// only through the shared EmployeeID value.
    /// </summary>
    public class PHRPA0002
    {
        [DataMember]
        public string StartDate { get; set; }
        [DataMember]
        public string EndDate { get; set; }
        [DataMember]
        public string EmployeeID { get; set; }
        /// <summary>
        /// MovementType and MovementReason are free strings, and this file defines no set of
        /// allowed values for them.
        /// </summary>
        [DataMember]
        public string MovementType { get; set; }
        [DataMember]
        public string MovementReason { get; set; }
        [DataMember]
        public string CompanyID { get; set; }
        [DataMember]
        public string CostCenter { get; set; }
        [DataMember]
        public string EmployeeArea { get; set; }
        [DataMember]
        public string EmployeeOffice { get; set; }
        [DataMember]
        public string EmployeeStatus { get; set; }
        [DataMember]
        public string EmployeeType { get; set; }
        [DataMember]
        public string EmployeeSubType { get; set; }
        [DataMember]
        public string PayrollGroup { get; set; }
        [DataMember]
        public string Organization { get; set; }
        [DataMember]
        public string Position { get; set; }
        [DataMember]
        public string Job { get; set; }
        /// <summary>
        /// SuratPerintahKerja and SuratKerja are kept as plain strings like the other properties.
        /// </summary>
        [DataMember]
        public string SuratPerintahKerja { get; set; }
        [DataMember]
        public string SuratKerja { get; set; }
        [DataMember]
        public string Vendor { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public string CreateBy { get; set; }
        [DataMember]
        public string CreateDate { get; set; }
        /// <summary>
        /// As in PHRPA0001, ChangeBy lacks the DataMember attribute that its neighbours carry.
        /// </summary>
        public string ChangeBy { get; set; }
        [DataMember]
        public string ChangeDate { get; set; }
    }
}
