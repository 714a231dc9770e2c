/*
 * Defines the catalogue of predefined object types as data-contract members. DefaultObjects holds
 * a set-wide Enabled flag and one DefaultObject field for each of eighteen types. Each entry is
 * pre-filled with an alias, singular and plural display names and a description. GetObjects lists
 * the eighteen lookup keys, and GetObject maps each key back to its field, so callers can walk the
 * whole set by name. Each DefaultObject also carries its own Enabled flag and a fresh MFIdentifier
 * slot for the object type it is tied to.
 */
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration {
    /// <summary>
    /// Only members marked DataMember are serialized, so GetObjects and GetObject add nothing to
    /// the stored data.
    /// </summary>
    [DataContract]
	// Full set of all used RensaZo Predefined Objects to be stored/retrieved from the Configuration
	public class DefaultObjects {
		/// <summary>
		/// Builds a new array on each call, in alphabetical order. Every entry is a key GetObject
		/// recognises. Adding a type needs an entry here, a matching case in GetObject and a field,
		/// or the name list and the fields fall out of step.
		/// </summary>
		public string[] GetObjects () {
            return new string[] {
                "Chance",
                "Competency",
                "Department",
                "Equipment",
                "Goal",
                "Information",
                "Material",
                "MetricOrKPI",
                "Organization",
                "Person",
                "ProcessOrFunction",
                "Risk",
                "RoleOrTeam",
                "Site",
                "Stakeholder",
                "Standard",
                "System",
                "Training"
            };
        }
        /// <summary>
        /// Keys are the C# field names, not the serialized names. GetObject("MetricOrKPI") returns
        /// the field stored as "Metric Or KPI", while GetObject("Metric Or KPI") reaches default
        /// and returns null. Matching is exact and case-sensitive, and a null name also lands on
        /// default. The result is the field reference itself, so changes made through it alter this
        /// instance.
        /// </summary>
        public DefaultObject GetObject(string name)
        {
            switch (name) {
                case "Chance": return this.Chance;
                case "Competency": return this.Competency;
                case "Department": return this.Department;
                case "Equipment": return this.Equipment;
                case "Goal": return this.Goal;
                case "Information": return this.Information;
                case "Material": return this.Material;
                case "MetricOrKPI": return this.MetricOrKPI;
                case "Organization": return this.Organization;
                case "Person": return this.Person;
                case "ProcessOrFunction": return this.ProcessOrFunction;
                case "Risk": return this.Risk;
                case "RoleOrTeam": return this.RoleOrTeam;
                case "Site": return this.Site;
                case "Stakeholder": return this.Stakeholder;
                case "Standard": return this.Standard;
                case "System": return this.System;
                case "Training": return this.Training;
                default: return null;
            }
        }
        /// <summary>
        /// Set-wide switch, true by default. It is separate from each entry's own Enabled flag, and
        /// nothing here combines the two.
        /// </summary>
        [DataMember]
        public bool Enabled = true;
        /// <summary>
        /// Each entry below passes its arguments in constructor order: alias, singular name, plural
        /// name, description.
        /// </summary>
        [DataMember]
        public DefaultObject Chance = new DefaultObject(
            "RensaZo.Chance",
            "Chance",
            "Chances",
            "Chances are positive opposites of risks. They describe opportunities and potential abilities."
        );
        [DataMember]
        public DefaultObject Competency = new DefaultObject(
            "RensaZo.Competency",
            "Competency",
            "Competencies",
            "Competencies describe expertise, skills and profieciency in terms of knowhow and abilities."
        );
        [DataMember]
        public DefaultObject Department = new DefaultObject(
            "RensaZo.Department",
            "Department",
            "Departments",
            "Departments describe an organizational (sub-) structure of your enterprise."
        );
        /// <summary>
        /// Singular and plural names are both "Equipment". Information below does the same, so the
        /// two names cannot tell singular from plural for these entries.
        /// </summary>
        [DataMember]
        public DefaultObject Equipment = new DefaultObject(
            "RensaZo.Equipment",
            "Equipment",
            "Equipment",
            "Equipments describe tools, devices, apparatus or machinery used in your processes."
        );
        [DataMember]
        public DefaultObject Goal = new DefaultObject(
            "RensaZo.Goal",
            "Goal",
            "Goals",
            "Goals describe strategic, tactical or operational objectives and intensions. Goals may relate to the company mission or describe duties and authority requirements."
        );
        [DataMember]
        public DefaultObject Information = new DefaultObject(
            "RensaZo.Information",
            "Information",
            "Information",
            "Information means any form of structured or unstructured data, document or otherwise recorded evidence."
        );
        [DataMember]
        public DefaultObject Material = new DefaultObject(
            "RensaZo.Material",
            "Material",
            "Materials",
            "Material describes any (physical) goods that are used, consumed or transformed in your process."
        );
        /// <summary>
        /// Three names differ for this entry: the lookup key is "MetricOrKPI", the serialized key
        /// is "Metric Or KPI" and the alias ends in "Metric".
        /// </summary>
        [DataMember(Name = "Metric Or KPI")]
        public DefaultObject MetricOrKPI = new DefaultObject(
            "RensaZo.Metric",
            "Metric Or KPI",
            "Metrics Or KPI",
            "Metrics and KPI describe a way of measuring the effectiveness and influencial performance parameters of a process and its progress towards achieving its goals."
        );
        [DataMember]
        public DefaultObject Organization = new DefaultObject(
            "RensaZo.Organization",
            "Organization",
            "Organizations",
            "Organisation can be internal enterprise units, external consultancies, vendors or suppliers as well as regulatory authorities or governement bodies."
        );
        [DataMember]
        public DefaultObject Person = new DefaultObject(
            "RensaZo.Person",
            "Person",
            "Persons",
            "Persons are M-Files Objects with an e-mail adress. Depending on the set-up, persons can be actively participating users within the system and its workflows."
        );
        /// <summary>
        /// Same split as MetricOrKPI: key "ProcessOrFunction", serialized "Process Or Function",
        /// alias suffix "Process".
        /// </summary>
        [DataMember(Name = "Process Or Function")]
        public DefaultObject ProcessOrFunction = new DefaultObject(
            "RensaZo.Process",
            "Process Or Function",
            "Processes Or Functions",
            "Describes a series of of tasks or functions bringing about a result."
        );
        [DataMember]
        public DefaultObject Risk = new DefaultObject(
            "RensaZo.Risk",
            "Risk",
            "Risks",
            "Risk describes potential threats that something unpleasant or unwelcome will happen. Beiing aware of risks reduces the likelihod."
        );
        /// <summary>
        /// Unlike the two entries above, the alias suffix here matches the field name, while the
        /// serialized key still has spaces.
        /// </summary>
        [DataMember(Name = "Role Or Team")]
        public DefaultObject RoleOrTeam = new DefaultObject(
            "RensaZo.RoleOrTeam",
            "Role Or Team",
            "Roles Or Teams",
            "Role or Teams is a flexible abstract organisational structure. It may be used as abstract  decriptional object or linked to persons or departments."
        );
        [DataMember]
        public DefaultObject Site = new DefaultObject(
            "RensaZo.Site",
            "Site",
            "Sites",
            "A site typically describes a geographically, organizationally or legally independent unit of your enterprise."
        );
        [DataMember]
        public DefaultObject Stakeholder = new DefaultObject(
            "RensaZo.Stakeholder",
            "Stakeholder",
            "Stakeholders",
            "All interested parties which are directly or indirectly associated with your enterprise. Stakeholder is used as an abstract descriptional object."
        );
        [DataMember]
        public DefaultObject Standard = new DefaultObject(
            "RensaZo.Standard",
            "Standard",
            "Standards",
            "Standards define sets of rules, guidelines or regulations. Typically a standard consists of multiple chapters and clauses which can be referenced in the process documentation."
        );
        [DataMember]
        public DefaultObject System = new DefaultObject(
            "RensaZo.System",
            "System",
            "Systems",
            "Systems are abstract descriptioinal objects typically referring to IT applications, IT systems, IT devices,  databases or storage facilities."
        );
        [DataMember]
        public DefaultObject Training = new DefaultObject(
            "RensaZo.Training",
            "Training",
            "Trainings",
            "Trainings represent a structured method of knowledge transfer and typically an outcome of specific set of skills and competencies."
        );
    }

	// Standard RensaZo Predefined Object Type Metadata Container Entry 
	[DataContract]
	public class DefaultObject {
		/// <summary>
		/// Stores the four texts exactly as passed, with no null or empty check, so whatever
		/// arrives is what gets serialized.
		/// </summary>
		public DefaultObject(
			string alias,
			string nsingular,
			string nplural,
			string description
		) {
            this.Alias = alias;
            this.NameSingular = nsingular;
            this.NamePlural = nplural;
            this.Description = description;
        }

        [DataMember]
        public string Description;
        [DataMember]
        public string NameSingular;
        [DataMember]
        public string NamePlural;
        [DataMember]
        public string Alias;
        /// <summary>
        /// Per-entry switch, true unless changed.
        /// </summary>
        [DataMember]
        public bool Enabled = true;
        /// <summary>
        /// Starts as a new MFIdentifier rather than null, so the member exists before an object
        /// type is picked. AllowEmpty = true lets this object-type setting stay unset.
        /// </summary>
        [DataMember]
        [MFObjType(AllowEmpty = true)]
        public MFIdentifier PredefinedObject = new MFIdentifier();
    }
}
