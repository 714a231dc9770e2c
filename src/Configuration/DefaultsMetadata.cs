/*
 * Builds a tree of metadata sections for describing a process, made entirely from field
 * initializers. DefaultsMetadata holds a master Enabled flag and ten top-level Section objects;
 * GetSections lists their keys and GetSection resolves a key to the live field. Each Section
 * subclass reports an identifier, title, tooltip, whether it starts collapsed, its property keys
 * and its sub-section keys, and resolves those keys through switch lookups that return null for
 * unknown names. Each section has either property keys or sub-section keys, never both: only RACI
 * and Approval hold sub-sections, and the rest hold one DefaultProp per key.
 */
using System.Runtime.Serialization;

namespace RensaZo.Configuration {
    /// <summary>
    /// Explicit Order values 1 to 11 put Enabled first, with the sections following in the same
    /// sequence GetSections returns.
    /// </summary>
    [DataContract]
	// Full RensaZo Object Type Metadata Sheme
    public class DefaultsMetadata {
		/// <summary>
		/// Builds a new array on each call, and its order matches DataMember Order 2 through 11.
		/// Keys are field names such as "RequirementPrerequisit", not serialized names such as
		/// "Requirements &amp; Prerequisits", so a serialized name passed to GetSection returns
		/// null.
		/// </summary>
		public string[] GetSections () {
			return new string[] {
				"General",
                "RACI",
                "Approval",
                "RequirementPrerequisit",
                "Input",
                "Output",
                "PeoplePersonalOrganization",
                "Resource",
				"MethodProcedure",
                "GoalRiskMetric"
			};
		}
		/// <summary>
		/// Exact, case-sensitive match, and unknown or null keys reach default and return null.
		/// Every key from GetSections resolves, so a null result for one of them means that field
		/// itself holds null. The returned object is the field, not a copy.
		/// </summary>
		public Section GetSection (string name) {
			switch (name) {
				case "General": return this.General;
				case "RACI": return this.RACI;
				case "Approval": return this.Approval;
				case "RequirementPrerequisit": return this.RequirementPrerequisit;
				case "Input": return this.Input;
				case "Output": return this.Output;
				case "PeoplePersonalOrganization": return this.PeoplePersonalOrganization;
				case "Resource": return this.Resource;
				case "MethodProcedure": return this.MethodProcedure;
				case "GoalRiskMetric": return this.GoalRiskMetric;
				default: return null;
            }
        }
        /// <summary>
        /// Master flag, serialized first and true by default. Nothing in this class reads it.
        /// </summary>
        [DataMember(Order = 1)]
		public bool Enabled = true;
        [DataMember(Order = 2)]
        public GeneralSection General = new GeneralSection();
        [DataMember(Order = 3)]
        public RACISection RACI = new RACISection();
		[DataMember(Order = 4)]
		public ApprovalSection Approval = new ApprovalSection();
        /// <summary>
        /// Name changes only the serialized key. The C# field name stays the key that GetSections
        /// and GetSection use.
        /// </summary>
        [DataMember(Order = 5, Name = "Requirements & Prerequisits")]
        public RequirementPrerequisitSection RequirementPrerequisit = new RequirementPrerequisitSection();    
        [DataMember(Order = 6)]
        public InputSection Input = new InputSection();
        [DataMember(Order = 7)]
		public OutputSection Output = new OutputSection();
        /// <summary>
        /// Serialized as "People, Personal &amp; Organizations", but looked up as
        /// "PeoplePersonalOrganization". The field's type, PeoplePersonalSection, carries a third,
        /// shorter name.
        /// </summary>
        [DataMember(Order = 8, Name = "People, Personal & Organizations")]
        public PeoplePersonalSection PeoplePersonalOrganization = new PeoplePersonalSection();
        [DataMember(Order = 9)]
        public ResourceSection Resource = new ResourceSection();
        [DataMember(Order = 10, Name = "Methods & Procedures")]
        public MethodProcedureSection MethodProcedure = new MethodProcedureSection();
        [DataMember(Order = 11, Name = "Goals, Risks & Metrics")]
        public GoalRiskMetricSection GoalRiskMetric = new GoalRiskMetricSection();
    }
    // Subsection General

    [DataContract]
    public class GeneralSection : Section
    {
        /// <summary>
        /// Reached with key "General". Like every section except RACI, its identifier ("Gen")
        /// differs from its lookup key.
        /// </summary>
        public override string GetIdentifier()
        {
            return "Gen";
        }

        public override string GetTitle()
        {
            return "General";
        }

        /// <summary>
        /// The tooltip is plain text, and in the RACI and Approval containers it is the empty
        /// string rather than null.
        /// </summary>
        public override string GetTooltip()
        {
            return "This section contains general  information about  the process i.e, description,  scope, hierarchy and relations.";
        }

        /// <summary>
        /// The only section in this file that returns false; every other section, top-level or
        /// sub-section, returns true.
        /// </summary>
        public override bool IsCollapsed()
        {
            return false;
        }

        /// <summary>
        /// Five keys. NameOrTitle and ProcessType are field names, while their serialized names
        /// "Name Or Title" and "Process Type" contain spaces.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "NameOrTitle",
                "Description",
                "Scope",
                "ProcessType",
                "Standards"
            };
        }

        /// <summary>
        /// Resolves exactly the five keys from GetProperties. Anything else, including the spaced
        /// serialized names, returns null.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "NameOrTitle": return this.NameOrTitle;
                case "Description": return this.Description;
                case "Scope": return this.Scope;
                case "ProcessType": return this.ProcessType;
                case "Standards": return this.Standards;
                default: return null;
            }
        }
        /// <summary>
        /// This is a leaf section. The empty array and the null from GetSubSection end any walk
        /// through sub-sections here.
        /// </summary>
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// All five members share Order 2, so ties fall back to alphabetical order by serialized
        /// name: Description, Name Or Title, Process Type, Scope, Standards. This differs from the
        /// GetProperties order.
        /// </summary>
        [DataMember(Order = 2, Name = "Name Or Title")]
        public DefaultProp NameOrTitle = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Scope = new DefaultProp();
        [DataMember(Order = 2, Name = "Process Type")]
        public DefaultProp ProcessType = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Standards = new DefaultProp();
    };
    // Subsection RACI
    [DataContract]
    public class RACISection : Section
    {
        /// <summary>
        /// Container reached with key "RACI". It is the only section whose identifier equals its
        /// lookup key and its title.
        /// </summary>
        public override string GetIdentifier()
        {
            return "RACI";
        }

        public override string GetTitle()
        {
            return "RACI";
        }

        public override string GetTooltip()
        {
            return "";
        }
        /// <summary>
        /// Starts collapsed, as do its four sub-sections.
        /// </summary>
        public override bool IsCollapsed()
        {
            return true;
		}
		/// <summary>
		/// Holds no properties of its own: the key list is empty and GetProperty returns null for
		/// every key, so all content lives in the sub-sections.
		/// </summary>
		public override string[] GetProperties()
		{
			return new string[0];
		}
		public override DefaultProp GetProperty(string key)
		{
			return null;
		}
		/// <summary>
		/// Keys follow the R-A-C-I sequence. Each resolves to a leaf with Person, Organization and
		/// Department properties, and Informed also has Stakeholder.
		/// </summary>
		public override string[] GetSubSections()
        {
            return new string[] {
                "Responsible",
                "Accountable",
                "Consulted",
                "Informed"
            };
        }
        /// <summary>
        /// Matching is on these exact keys; any other key, or null, returns null.
        /// </summary>
        public override Section GetSubSection(string key)
        {
            switch (key)
            {
                case "Responsible": return this.Responsible;
                case "Accountable": return this.Accountable;
                case "Consulted": return this.Consulted;
                case "Informed": return this.Informed;
                default: return null;
            }
        }

        /// <summary>
        /// All four share Order 2, so they serialize alphabetically (Accountable, Consulted,
        /// Informed, Responsible), not in the R-A-C-I order GetSubSections uses.
        /// </summary>
        [DataMember(Order = 2)]
        public RACIResponsibleSection Responsible = new RACIResponsibleSection();
        [DataMember(Order = 2)]
        public RACIAccountableSection Accountable = new RACIAccountableSection();
        [DataMember(Order = 2)]
        public RACIConsultedSection Consulted = new RACIConsultedSection();
        [DataMember(Order = 2)]
        public RACIInformedSection Informed = new RACIInformedSection();
    };
    // Subsection Responsible
    [DataContract]
    public class RACIResponsibleSection : Section
    {
        /// <summary>
        /// Leaf under RACI, reached with key "Responsible". Its three property keys and lookup are
        /// repeated unchanged in the Accountable, Consulted and Experts sections; only identifier,
        /// title and tooltip differ.
        /// </summary>
        public override string GetIdentifier()
        {
            return "Resp";
        }

        public override string GetTitle()
        {
            return "Responsible";
        }

        public override string GetTooltip()
        {
            return "Who is responsible for this map?";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// These keys are also names that DefaultObjects.GetObjects returns.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Person",
                "Organization",
                "Department"
            };
        }
        /// <summary>
        /// Each key returns this section's own DefaultProp. Person here is a separate instance from
        /// Person in every other section, so settings do not carry across.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Equal Order values make these serialize as Department, Organization, Person.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Department = new DefaultProp();
    };
    // Subsection Accountable
    [DataContract]
    public class RACIAccountableSection : Section
    {
        /// <summary>
        /// Reached through RACISection with key "Accountable". Its identifier is "Acc".
        /// </summary>
        public override string GetIdentifier()
        {
            return "Acc";
        }

        public override string GetTitle()
        {
            return "Accountable";
        }

        public override string GetTooltip()
        {
            return "Who is accountable for this map?";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        public override string[] GetProperties()
        {
            return new string[] {
                "Person",
                "Organization",
                "Department"
            };
        }
        /// <summary>
        /// Same three-key lookup as the Responsible section; unknown keys return null.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        [DataMember(Order = 2)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Department = new DefaultProp();
    };
    // Subsection Consulted
    [DataContract]
    public class RACIConsultedSection : Section
    {
        /// <summary>
        /// Reached with key "Consulted". Its identifier is "Cons".
        /// </summary>
        public override string GetIdentifier()
        {
            return "Cons";
        }

        public override string GetTitle()
        {
            return "Consulted";
        }

        public override string GetTooltip()
        {
            return "Who will be consulted for this map?";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        public override string[] GetProperties()
        {
            return new string[] {
                "Person",
                "Organization",
                "Department"
            };
        }
        /// <summary>
        /// Same three-key lookup as the Responsible and Accountable sections.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        [DataMember(Order = 2)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Department = new DefaultProp();
    };
    // Subsection Informed
    [DataContract]
    public class RACIInformedSection : Section
    {
        /// <summary>
        /// Reached with key "Informed". Its identifier "Info" is a section identifier and is
        /// unrelated to the Information property key used in Input and Output.
        /// </summary>
        public override string GetIdentifier()
        {
            return "Info";
        }

        public override string GetTitle()
        {
            return "Informed";
        }

        public override string GetTooltip()
        {
            return "Who is informed about this map?";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// Adds Stakeholder ahead of the three shared keys. ApprovalApproverSection has the same
        /// four keys.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Stakeholder",
                "Person",
                "Organization",
                "Department"
            };
        }
        /// <summary>
        /// Resolves all four keys from GetProperties; any other key returns null.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Stakeholder": return this.Stakeholder;
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// All four members use Order 2, so they serialize as Department, Organization, Person,
        /// Stakeholder.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Stakeholder = new DefaultProp();

        [DataMember(Order = 2)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Department = new DefaultProp();
    };
    // Subsection Approval
    [DataContract]
    public class ApprovalSection : Section
    {
        /// <summary>
        /// Second container, reached with key "Approval". Like RACI, it has an empty tooltip and no
        /// properties, and it holds only the Approvers and Experts sub-sections.
        /// </summary>
        public override string GetIdentifier()
        {
            return "Appr";
        }

        public override string GetTitle()
        {
            return "Approval";
        }

        public override string GetTooltip()
        {
            return "";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        public override string[] GetProperties()
        {
            return new string[0];
        }
        public override DefaultProp GetProperty(string key)
        {
            return null;
        }
        /// <summary>
        /// The plural keys are field names. The sections they return report the titles "Approver"
        /// and "Experts".
        /// </summary>
        public override string[] GetSubSections()
        {
            return new string[] {
                "Approvers",
                "Experts"
            };
        }
        /// <summary>
        /// Unknown keys, including the singular "Approver", return null.
        /// </summary>
        public override Section GetSubSection(string key)
        {
            switch (key)
            {
                case "Approvers": return this.Approvers;
                case "Experts": return this.Experts;
                default: return null;
            }
        }

        [DataMember(Order = 2)]
        public ApprovalApproverSection Approvers = new ApprovalApproverSection();
        [DataMember(Order = 2)]
        public ApprovalExpertSection Experts = new ApprovalExpertSection();
    }
    // Subsection Approval -> Approver
    [DataContract]
    public class ApprovalApproverSection : Section
    {
        /// <summary>
        /// Reached with key "Approvers". Its identifier is "App" and its title is "Approver".
        /// </summary>
        public override string GetIdentifier()
        {
            return "App";
        }

        public override string GetTitle()
        {
            return "Approver";
        }

        public override string GetTooltip()
        {
            return "Control the approval cycle for this map.";
        }
        /// <summary>
        /// Declared before IsCollapsed here, unlike its siblings; the order of members in the class
        /// has no effect on behaviour.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Stakeholder",
                "Person",
                "Organization",
                "Department"
            };
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// Same four keys as RACIInformedSection, but backed by separate DefaultProp instances.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Stakeholder": return this.Stakeholder;
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }

        /// <summary>
        /// Equal Order values make these serialize alphabetically: Department, Organization,
        /// Person, Stakeholder.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Stakeholder = new DefaultProp();

        [DataMember(Order = 2)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Department = new DefaultProp();
    };
    // Subsection Approval -> Experts
    [DataContract]
    public class ApprovalExpertSection : Section
    {
        /// <summary>
        /// Reached with key "Experts". Its identifier is "Exp".
        /// </summary>
        public override string GetIdentifier()
        {
            return "Exp";
        }

        public override string GetTitle()
        {
            return "Experts";
        }

        /// <summary>
        /// Returns the same text as ApprovalApproverSection, so the two approval sub-sections
        /// differ only in title, identifier and property keys.
        /// </summary>
        public override string GetTooltip()
        {
            return "Control the approval cycle for this map.";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        public override string[] GetProperties()
        {
            return new string[] {
                "Person",
                "Organization",
                "Department"
            };
        }
        /// <summary>
        /// Three keys only, without the Stakeholder key the Approver sub-section has.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }

        [DataMember(Order = 2)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Department = new DefaultProp();
    };
    // Subsection RequirementPrerequisit
    [DataContract]
    public class RequirementPrerequisitSection : Section
    {
        /// <summary>
        /// Reached with key "RequirementPrerequisit". Its identifier is "ReqPrereq".
        /// </summary>
        public override string GetIdentifier()
        {
            return "ReqPrereq";
        }

        public override string GetTitle()
        {
            return "Reguirements & Prerequisits";
        }

        public override string GetTooltip()
        {
            return "What needs to happen before this process can start?";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// A single key. GetProperty tests it with an if rather than a switch, but behaves the same
        /// way: "Description" yields the field and anything else, including null, yields null.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] { "Description" };
        }
        public override DefaultProp GetProperty(string key)
        {
            if (key == "Description") { return this.Description; };
            return null;
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
    };
    // Subsection Input
    [DataContract]
    public class InputSection : Section
    {
        /// <summary>
        /// Reached with key "Input". Its identifier is "In".
        /// </summary>
        public override string GetIdentifier()
        {
            return "In";
        }

        public override string GetTitle()
        {
            return "Input => \"RECEIVE WHAT\"";
        }

        public override string GetTooltip()
        {
            return "Describe and list the inputs to this proceess.";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// Description comes first, then four object-type keys. Standard appears here but not in
        /// OutputSection, which otherwise has the same keys.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Description",
                "Material",
                "Information",
                "Goal",
                "Standard"
            };
        }
        /// <summary>
        /// Unknown keys return null. Every key listed in GetProperties has a case.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Description": return this.Description;
                case "Material": return this.Material;
                case "Information": return this.Information;
                case "Goal": return this.Goal;
                case "Standard": return this.Standard;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Description gets Order 2 and the rest get Order 3, so Description always serializes
        /// first. The others follow alphabetically: Goal, Information, Material, Standard.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Material = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Information = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Goal = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Standard = new DefaultProp();
    };
    // Subsection Output
    [DataContract]
    public class OutputSection : Section
    {
        /// <summary>
        /// Reached with key "Output". Its identifier is "Out".
        /// </summary>
        public override string GetIdentifier()
        {
            return "Out";
        }

        public override string GetTitle()
        {
            return "Output => \"DELIVER WHAT\"";
        }

        public override string GetTooltip()
        {
            return "Describe and list the outputs of this process.";
        }
        /// <summary>
        /// Same keys as InputSection minus Standard.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Description",
                "Material",
                "Information",
                "Goal"
            };
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// Four cases, matching GetProperties. Material, Information and Goal here are separate
        /// instances from Input's.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Description": return this.Description;
                case "Material": return this.Material;
                case "Information": return this.Information;
                case "Goal": return this.Goal;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Serialized order is Description, then Goal, Information, Material.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Material = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Information = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Goal = new DefaultProp();
    };
    // Subsection PeoplePersonal
    [DataContract]
    public class PeoplePersonalSection : Section
    {
        /// <summary>
        /// Reached with key "PeoplePersonalOrganization". Its identifier is "PeoPerOrg".
        /// </summary>
        public override string GetIdentifier()
        {
            return "PeoPerOrg";
        }

        public override string GetTitle()
        {
            return "People, Personal & Organizations => \"WHO\"";
        }

        public override string GetTooltip()
        {
            return "Describe who is involved in this process.";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// The largest leaf: Description plus eight keys that also appear in
        /// DefaultObjects.GetObjects.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Description",
                "RoleOrTeam",
                "Stakeholder",
                "Competency",
                "Person",
                "Organization",
                "Department",
                "Site",
                "Training"
            };
        }
        /// <summary>
        /// Key "RoleOrTeam" returns the field that is serialized as "Role Or Team".
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Description": return this.Description;
                case "RoleOrTeam": return this.RoleOrTeam;
                case "Stakeholder": return this.Stakeholder;
                case "Competency": return this.Competency;
                case "Person": return this.Person;
                case "Organization": return this.Organization;
                case "Department": return this.Department;
                case "Site": return this.Site;
                case "Training": return this.Training;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Description serializes first. The Order 3 members follow alphabetically by serialized
        /// name (Competency, Department, Organization, Person, Role Or Team, Site, Stakeholder,
        /// Training), not in the GetProperties order.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 3, Name = "Role Or Team")]
        public DefaultProp RoleOrTeam = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Stakeholder = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Competency = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Person = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Organization = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Department = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Site = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Training = new DefaultProp();
    };
    // Subsection Resource
    [DataContract]
    public class ResourceSection : Section
    {
        /// <summary>
        /// Reached with key "Resource". Its identifier is "Res".
        /// </summary>
        public override string GetIdentifier()
        {
            return "Res";
        }

        public override string GetTitle()
        {
            return "Resource => \"WITH WHAT\"";
        }

        public override string GetTooltip()
        {
            return "Describe the ressources used.";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// Material is listed here as well as in Input and Output. Each section creates its own
        /// DefaultProp, so a setting made in one does not reach the others.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Description",
                "Material",
                "Equipment",
                "System"
            };
        }
        /// <summary>
        /// Four cases matching GetProperties; anything else returns null.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Description": return this.Description;
                case "Material": return this.Material;
                case "Equipment": return this.Equipment;
                case "System": return this.System;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Serialized as Description, then Equipment, Material, System.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Material = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Equipment = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp System = new DefaultProp();
    };
    // Subsection MethodProcedure
    [DataContract]
    public class MethodProcedureSection : Section
    {
        /// <summary>
        /// Reached with key "MethodProcedure". Its identifier is "MethProc".
        /// </summary>
        public override string GetIdentifier()
        {
            return "MethProc";
        }

        public override string GetTitle()
        {
            return "Methods & Procedures => \"HOW\"";
        }

        public override string GetTooltip()
        {
            return "Describe and list the methods and procedures that refer to this process.";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        public override string[] GetProperties()
        {
            return new string[] {
                "Description",
                "Standard",
                "ProcessOrFunction"
            };
        }
        /// <summary>
        /// Key "ProcessOrFunction" resolves to the field named Process. Renaming either side
        /// without the other makes this return null without any error.
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Description": return this.Description;
                case "Standard": return this.Standard;
                case "ProcessOrFunction": return this.Process;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Description serializes first, followed by "Process Or Function" and then Standard.
        /// </summary>
        [DataMember(Order = 2)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 3)]
        public DefaultProp Standard = new DefaultProp();
        [DataMember(Order = 3, Name = "Process Or Function")]
        public DefaultProp Process = new DefaultProp();
    };

    // Subsection GoalRiskMetrik
    [DataContract]
    public class GoalRiskMetricSection : Section
    {
        /// <summary>
        /// Looked up by GetSection as "GoalRiskMetric", while this returns "GoalRiskMetrik", so the
        /// identifier and the lookup key are different strings.
        /// </summary>
        public override string GetIdentifier()
        {
            return "GoalRiskMetrik";
        }

        public override string GetTitle()
        {
            return "Goals, Risks & Metrics => \"WHAT FOR & WHY\"";
        }

        public override string GetTooltip()
        {
            return "What is the purpose, how is the process linked to gaols and how is its effectiveness beeing mesaured.";
        }
        public override bool IsCollapsed()
        {
            return true;
        }
        /// <summary>
        /// Description plus four object-type keys; MetricOrKPI uses the same string that
        /// DefaultObjects.GetObjects returns.
        /// </summary>
        public override string[] GetProperties()
        {
            return new string[] {
                "Description",
                "MetricOrKPI",
                "Risk",
                "Chance",
                "Goal"
            };
        }
        /// <summary>
        /// Key "MetricOrKPI" resolves to the field named Metric, which is serialized as "Metric Or
        /// KPI".
        /// </summary>
        public override DefaultProp GetProperty(string key)
        {
            switch (key)
            {
                case "Description": return this.Description;
                case "MetricOrKPI": return this.Metric;
                case "Risk": return this.Risk;
                case "Chance": return this.Chance;
                case "Goal": return this.Goal;
                default: return null;
            }
        }
        public override string[] GetSubSections()
        {
            return new string[0];
        }
        public override Section GetSubSection(string key)
        {
            return null;
        }
        /// <summary>
        /// Description uses Order 1 here and the rest use Order 2. Description still comes first,
        /// then Chance, Goal, Metric Or KPI, Risk alphabetically.
        /// </summary>
        [DataMember(Order = 1)]
        public DefaultProp Description = new DefaultProp();
        [DataMember(Order = 2, Name= "Metric Or KPI")]
        public DefaultProp Metric = new DefaultProp();

        [DataMember(Order = 2)]
        public DefaultProp Risk = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Chance = new DefaultProp();
        [DataMember(Order = 2)]
        public DefaultProp Goal = new DefaultProp();
    };
}
