/*
 * Defines PCMEPGENPARAM, a bag of string properties: validity dates, a parameter with its sequence
 * and module, two operator/value pairs, notes and audit fields.
 */
using System.Runtime.Serialization;

namespace SoldeVex.PriveBex.Business.ORM
{
    public class PCMEPGENPARAM
    {
        [DataMember]
        public string StartDate { get; set; }
        [DataMember]
        public string EndDate { get; set; }
        [DataMember]
        public string Parameter { get; set; }
        [DataMember]
        public string Sequence { get; set; }
        [DataMember]
        public string Module { get; set; }
        /// <summary>
        /// Operator1, Value1, Operator2 and Value2 are plain strings, and nothing in this type
        /// evaluates or validates them.
        /// </summary>
        [DataMember]
        public string Operator1 { get; set; }
        [DataMember]
        public string Value1 { get; set; }
        [DataMember]
        public string Operator2 { get; set; }
        [DataMember]
        public string Value2 { get; set; }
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
}
