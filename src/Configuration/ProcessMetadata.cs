/*
 * Serializable configuration tree for process metadata: a root list of sections, each holding
 * property entries and nested sections to any depth. The configuration attributes shape the
 * editor, hiding each section's GUID and Type.
 */
using MFiles.VAF.Configuration;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RensaZo.Configuration
{
    [DataContract]
    public class ProcessMetadata
    {
        [DataMember]
        public List<MetadataPropertySection> Sections = new List<MetadataPropertySection>();

        public ProcessMetadata()
        {
        }
    }

    [DataContract]
    public class MetadataPropertySection
    {
        [DataMember]
        [TextEditor(Hidden = true, TypeEditor = "guid")]
        public string GUID;

        [DataMember]
        public string Name;

        [DataMember]
        [TextEditor]
        public string Acronym;

        [DataMember]
        public string Tooltip;

        [DataMember]
        public bool IsCollapsed;

        /// <summary>
        /// Hidden in the editor, so it stays "Custom" unless code sets it.
        /// </summary>
        [DataMember]
        [TextEditor(Hidden = true)]
        public string Type = "Custom";

        [DataMember]
        public List<MetadataProperty> Properties = new List<MetadataProperty>();

        [DataMember]
        public List<MetadataPropertySection> SubSections = new List<MetadataPropertySection>();

        public MetadataPropertySection()
        {
        }
    }

    [DataContract]
    public class MetadataProperty
    {
        /// <summary>
        /// Refers to an M-Files property definition, as the attribute marks it.
        /// </summary>
        [DataMember]
        [MFPropertyDef]
        public MFIdentifier Identifier;

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        [DataMember]
        public string Tooltip = "";
    }
}
