/*
 * Defines PHRRC0001, a string-only record of personal data for one EmployeeID over a StartDate to
 * EndDate range, with audit fields at the end. Its properties match those of PHRPA0001 in
 * PersonelData.cs name for name.
 */
using System.Runtime.Serialization;

namespace SoldeVex.PriveBex.Business.ORM
{
    public class PHRRC0001
    {
        /// <summary>
        /// StartDate and EndDate are strings, so this type enforces neither their format nor the
        /// order between them.
        /// </summary>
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
        /// NumberOfChildren is a string too, so no numeric range is checked here.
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
        /// <summary>
        /// ChangeBy is the one property here without a DataMember attribute.
        /// </summary>
        public string ChangeBy { get; set; }
        [DataMember]
        public string ChangeDate { get; set; }
    }
}
