/*
 * Declares plain data-carrying types for an organization-object model: nested tree nodes for
 * display, object records, relationship records, relationship-structure rules and per-class and
 * per-object attribute rows. The types hold no logic and share no state. Each one is a set of
 * auto-properties, and most values, dates and counts included, are strings. ObjectTree and
 * ObjectTreeMPP nest through their own children lists to form trees of any depth. Only ObjectTree
 * carries the class-level DataContract and Serializable attributes; the other classes mark members
 * with DataMember but have no class-level contract attribute.
 */
namespace SoldeVex.PriveBex.Business.ORM
{
    using System;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.Timers;
    using System.Drawing;
    using Data.Access;
    using Data.Core;
    using System.Configuration.Provider;
    using Data.Element;
    using Core.Util;
    using AuthorizationObject;
    using Common;

    /// <summary>
    /// One node of a display tree. It copies an object's identity, texts and dates, plus its link
    /// to a parent (parent type and id, relation direction and type), and holds its sub-nodes in
    /// children.
    /// </summary>
    [DataContract, Serializable]
    public class ObjectTree
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string CompanyID { get; set; }

        [DataMember]
        public string TextObject { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public string ObjectId { get; set; }

        [DataMember]
        public string ObjectType { get; set; }

        [DataMember]
        public string RelDirToParent { get; set; }

        [DataMember]
        public string RelTypeToParent { get; set; }

        [DataMember]
        public string ParObjectType { get; set; }

        [DataMember]
        public string ParObjectId { get; set; }

        /// <summary>
        /// Set per node and independent of every other field, so nothing here keeps IsHeadPosition
        /// or IsVacant consistent with the object data the node was built from.
        /// </summary>
        [DataMember]
        public bool IsHeadPosition { get; set; }

        [DataMember]
        public string CostCenter { get; set; }

        [DataMember]
        public string Job { get; set; }

        [DataMember]
        public bool IsVacant { get; set; }

        /// <summary>
        /// No DataMember here sets a Name, so the serializer uses the property name as the member
        /// name. Renaming leaf, iconCls or expanded, or changing their lowercase spelling, changes
        /// the serialized output that readers of these nodes expect.
        /// </summary>
        [DataMember]
        public bool leaf { get; set; }

        [DataMember]
        public string iconCls { get; set; }

        [DataMember]
        public bool expanded { get; set; }

        /// <summary>
        /// Nothing initializes this list, so it stays null until a caller assigns it. The leaf flag
        /// is set on its own, so a node can say leaf while holding children, or the reverse.
        /// </summary>
        [DataMember]
        public List<ObjectTree> children { get; set; }

        /// <summary>
        /// Dates are kept as unparsed strings, with no format check. Comparing or sorting them
        /// compares text, which only matches date order if every producer writes one fixed-width,
        /// year-first format.
        /// </summary>
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public int Status { get; set; }

        /// <summary>
        /// An integer id kept next to the string Id and ObjectId. Nothing in this type ties the
        /// three together.
        /// </summary>
        [DataMember]
        public int objID { get; set; }
    }

    /// <summary>
    /// Has the same fields as ObjectTree minus objID, plus four string fields for counts and
    /// relation class. children is typed to this class, so ObjectTree nodes cannot be placed in
    /// this tree and the two trees cannot be mixed.
    /// </summary>
    public class ObjectTreeMPP
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string CompanyID { get; set; }

        [DataMember]
        public string TextObject { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public string ObjectId { get; set; }

        [DataMember]
        public string ObjectType { get; set; }

        [DataMember]
        public string RelDirToParent { get; set; }

        [DataMember]
        public string RelTypeToParent { get; set; }

        [DataMember]
        public string ParObjectType { get; set; }

        [DataMember]
        public string ParObjectId { get; set; }

        [DataMember]
        public bool IsHeadPosition { get; set; }

        [DataMember]
        public string CostCenter { get; set; }

        [DataMember]
        public string Job { get; set; }

        [DataMember]
        public bool IsVacant { get; set; }

        [DataMember]
        public bool leaf { get; set; }

        [DataMember]
        public string iconCls { get; set; }

        [DataMember]
        public bool expanded { get; set; }

        [DataMember]
        public List<ObjectTreeMPP> children { get; set; }

        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public int Status { get; set; }
        
        /// <summary>
        /// Counts travel as strings and may be null or empty, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        [DataMember]
        public string HeadCount { get; set; }

        [DataMember]
        public string CountVacant { get; set; }

        [DataMember]
        public string RelationClass { get; set; }

        [DataMember]
        public string DraftVacant { get; set; }
    }

    /// <summary>
    /// Has all the OrmObject fields plus HeadCountVacant, Vacant and DraftVacant, all strings.
    /// </summary>
    public class OrmObjectMPP
    {
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public string ObjectID { get; set; }

        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string ObjectDescription { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public string HeadCountVacant { get; set; }

        [DataMember]
        public string Vacant { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public string CompanyID { get; set; }

        [DataMember]
        public string CreateBy { get; set; }

        [DataMember]
        public string CreateDate { get; set; }

        [DataMember]
        public string ChangeBy { get; set; }

        [DataMember]
        public string ChangeDate { get; set; }

        /// <summary>
        /// Here the head-position marker is a string, while the tree node types carry it as the
        /// bool IsHeadPosition.
        /// </summary>
        [DataMember]
        public string PositionHead { get; set; }

        [DataMember]
        public string DraftVacant { get; set; }
    }

    /// <summary>
    /// One rule row, tagged with RelationStructureCode, saying that an ObjectClass relates through
    /// a RelationDirectory and RelationType to a RelationObjectClass.
    /// </summary>
    public class RelStructurePath
    {
        [DataMember]
        public string RelationStructureCode { get; set; }

        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string RelationDirectory { get; set; }

        [DataMember]
        public string RelationType { get; set; }

        [DataMember]
        public string RelationObjectClass { get; set; }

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
    /// One dated edge from an object (ObjectClass, ObjectID) to another (RelationshipClass,
    /// RelationshipObject), with a direction and a type.
    /// </summary>
    public class OrmRelationship
    {
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public string ObjectID { get; set; }

        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string RelationshipDirectory { get; set; }

        [DataMember]
        public string RelationshipType { get; set; }

        /// <summary>
        /// Sequence is a string, so ordering by it is textual: under ordinal comparison "10" sorts
        /// before "9" unless the values are padded or parsed.
        /// </summary>
        [DataMember]
        public string Sequence { get; set; }

        [DataMember]
        public string RelationshipClass { get; set; }

        [DataMember]
        public string RelationshipObject { get; set; }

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
    /// One dated object record holding its id, class, description, abbreviation, company, notes and
    /// create/change audit fields.
    /// </summary>
    public class OrmObject
    {
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public string ObjectID { get; set; }

        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string ObjectDescription { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public string CompanyID { get; set; }

        [DataMember]
        public string CreateBy { get; set; }

        [DataMember]
        public string CreateDate { get; set; }

        [DataMember]
        public string ChangeBy { get; set; }

        [DataMember]
        public string ChangeDate { get; set; }

        [DataMember]
        public string PositionHead { get; set; }
    }

    /// <summary>
    /// One row per object class. It holds a description, a TimeConstraint, the name of an
    /// id-generation function, the last issued id as a string, and two icon values, one of them for
    /// head entries.
    /// </summary>
    public class Phrcm0001
    {
        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string ObjectClassDescription { get; set; }

        [DataMember]
        public string TimeConstraint { get; set; }

        [DataMember]
        public string GenerateIDFunction { get; set; }

        /// <summary>
        /// Since LastID is a string, working out the next id means parsing it, incrementing it and
        /// formatting it back, with any padding kept by whoever does that.
        /// </summary>
        [DataMember]
        public string LastID { get; set; }

        [DataMember]
        public string Icon { get; set; }

        [DataMember]
        public string IconHead { get; set; }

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
    /// Relation settings between an ObjectClass and a RelationObjectClass for one RelationType,
    /// with separate A and B time constraints. Unlike RelStructurePath, it has no direction field.
    /// </summary>
    public class Phrcm0003
    {
        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string RelationType { get; set; }

        [DataMember]
        public string RelationObjectClass { get; set; }

        [DataMember]
        public string ATimeConstraint { get; set; }

        [DataMember]
        public string BTimeConstraint { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public string CreateBy { get; set; }

        [DataMember]
        public string CreateDate { get; set; }

        [DataMember]
        public string ChangeBy { get; set; }

        [DataMember]
        public string ChangeDate { get; set; }
    }

    /// <summary>
    /// Dated attributes of one object, keyed by ObjectID and ObjectClass, giving its City,
    /// OrganizationLevel and CostCenter.
    /// </summary>
    public class Phrom0004
    {
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public string ObjectID { get; set; }

        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string OrganizationLevel { get; set; }

        [DataMember]
        public string CostCenter { get; set; }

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
    /// Dated attributes of one object: cost center and cost element, employee type and subtype,
    /// position and structure type, vacancy status, job and work location. CostCenter and Job have
    /// the same names as fields on the tree node types.
    /// </summary>
    public class Phrom0006
    {
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public string ObjectID { get; set; }

        [DataMember]
        public string ObjectClass { get; set; }

        [DataMember]
        public string CostCenter { get; set; }

        [DataMember]
        public string EmployeeType { get; set; }

        [DataMember]
        public string EmployeeSubType { get; set; }

        [DataMember]
        public string CostElement { get; set; }

        [DataMember]
        public string PositionType { get; set; }

        [DataMember]
        public string StructureType { get; set; }

        [DataMember]
        public string VacancyStatus { get; set; }

        [DataMember]
        public string Job { get; set; }

        [DataMember]
        public string WorkLocation { get; set; }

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
