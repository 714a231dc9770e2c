/*
 * Data-contract shape of the first configuration version: four per-notation sections plus
 * user-interface settings. Each section holds mappings of named symbols and edges to object types
 * and classes. Every field has an initializer, so a newly constructed instance has no null
 * members.
 */
using MFiles.VAF;
using MFiles.VAF.Configuration;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RensaZo.Configuration
{
    [DataContract]
    public class RensaZoConfigurationV1
    {
        /// <summary>
        /// One section per notation: BPMN collaboration, flowchart, EPC and portfolio.
        /// </summary>
        [DataMember]
        public OldMethodConfiguration BPMNCollaboration = new OldMethodConfiguration();
        [DataMember]
        public OldMethodConfiguration FLOWChart = new OldMethodConfiguration();
        [DataMember]
        public OldMethodConfiguration EPCDiagram = new OldMethodConfiguration();
        [DataMember]
        public OldMethodConfiguration Portfolio = new OldMethodConfiguration();
        [DataMember]
        public UIConfiguration UserInterface = new UIConfiguration();
    }

    [DataContract]
    public class OldMethodConfiguration
    {
        [DataMember]
        public RensaZo.Configuration.OldMethodConfigurationSymbols Mappings = new OldMethodConfigurationSymbols();
    }

    [DataContract]
    public class OldMethodConfigurationSymbols
    {

        /// <summary>
        /// Symbols and edges share the OldSymbol shape but are kept in separate lists.
        /// </summary>
        [DataMember]
        public List<OldSymbol> Symbols = new List<OldSymbol>();
        [DataMember]
        public List<OldSymbol> Edges = new List<OldSymbol>();

    }

    [DataContract]
    public class OldSymbol
    {

        [DataMember]
        public String Name = "";
        /// <summary>
        /// The MFObjType and MFClass attributes mark these identifiers as vault object types and
        /// classes.
        /// </summary>
        [DataMember]
        [MFObjType]
        public MFIdentifier[] ObjectTypes = new MFIdentifier[] { };
        [DataMember]
        [MFClass]
        public MFIdentifier[] ClassTypes = new MFIdentifier[] { };

    }
}
