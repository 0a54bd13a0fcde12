/*
 * Defines two plain types, ObjectContexMenu and OrgChart, whose string properties carry values for
 * an organization chart and which have no behavior of their own.
 */
using System.Runtime.Serialization;

namespace SoldeVex.PriveBex.Business.ORM
{
    /// <summary>
    /// Each property is a read/write auto-property with no default, so any member left unset stays
    /// null.
    /// </summary>
    public class ObjectContexMenu
    {
        [DataMember]
        public string ChildObj { get; set; }
        [DataMember]
        public string Text { get; set; }
        [DataMember]
        public string Des { get; set; }
    }

    public class OrgChart
    {
        [DataMember]
        public string ObjectID { get; set; }
        [DataMember]
        public string Position { get; set; }
        [DataMember]
        public string OrganizationLevel { get; set; }
        [DataMember]
        public string ObjectDescription { get; set; }
        /// <summary>
        /// IsHead is a string rather than a bool, so it holds whatever text the producer writes.
        /// </summary>
        [DataMember]
        public string IsHead { get; set; }
        [DataMember]
        public string CostCenter { get; set; }
        [DataMember]
        public string CostElement { get; set; }

        [DataMember]
        public string Perent { get; set; }
        [DataMember]
        public string ItemTitleColor { get; set; }
        [DataMember]
        public string Image { get; set; }
    }
}
