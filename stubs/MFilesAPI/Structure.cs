// Stand-in for the M-Files API's metadata structure and object types (object types, classes, property defs,
// value list items, users, groups, workflows, objects and their versions, named values).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MFilesAPI
{
    public class SemanticAliases { public string Value { get; set; } = ""; }
    public class AccessControlList { }
    public class NamedACL { public AccessControlList AccessControlList { get; set; } = new AccessControlList(); }

    public class ObjType
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string NameSingular { get; set; }
        public string NamePlural { get; set; }
        public bool RealObjectType { get; set; }
        public bool AllowAdding { get; set; }
        public bool CanHaveFiles { get; set; }
        public bool ShowCreationCommandInTaskPane { get; set; }
        public int DefaultPropertyDef { get; set; }
        public AccessControlList AccessControlList { get; set; } = new AccessControlList();
    }

    public class ObjTypeAdmin
    {
        public ObjType ObjectType { get; set; } = new ObjType();
        public SemanticAliases SemanticAliases { get; set; } = new SemanticAliases();
        public AccessControlList DefaultAccessControlList { get; set; } = new AccessControlList();
    }

    public class AssociatedPropertyDef
    {
        public int PropertyDef { get; set; }
        public bool Required { get; set; }
        public AssociatedPropertyDef Clone() => new AssociatedPropertyDef { PropertyDef = PropertyDef, Required = Required };
    }
    public class AssociatedPropertyDefClass : AssociatedPropertyDef { }

    public class ObjectClass
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ObjectType { get; set; }
        public int NamePropertyDef { get; set; }
        public int Workflow { get; set; }
        public bool ForceWorkflow { get; set; }
        public AssociatedPropertyDefs AssociatedPropertyDefs { get; set; } = new AssociatedPropertyDefs();
    }

    public class ObjectClassAdmin : ObjectClass
    {
        public string GUID { get; set; }
        public bool Predefined { get; set; }
        public SemanticAliases SemanticAliases { get; set; } = new SemanticAliases();
    }

    public class PropertyDef
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public MFDataType DataType { get; set; }
        public bool BasedOnValueList { get; set; }
        public int ValueList { get; set; }
        public bool AllObjectTypes { get; set; }
        public int ObjectType { get; set; }
        public bool ObjectsSearchableByThisProperty { get; set; }
    }

    public class PropertyDefAdmin
    {
        public PropertyDef PropertyDef { get; set; } = new PropertyDef();
        public SemanticAliases SemanticAliases { get; set; } = new SemanticAliases();
    }

    public class ValueListItem
    {
        public int ID { get; set; }
        public string ItemGUID { get; set; }
        public string Name { get; set; }
        public int ValueListID { get; set; }
        public bool Deleted { get; set; }
        public bool HasOwner { get; set; }
        public int OwnerID { get; set; }
        public bool HasParent { get; set; }
        public int ParentID { get; set; }
        public object Icon { get; set; }
        /// <summary>
        /// In this stub, width and height are ignored and the result is Icon as a string, or null
        /// when there is no icon; the M-Files API renders the item's icon as PNG data at the
        /// requested size.
        /// </summary>
        public string GetIconAsPNG(int width, int height) => Icon?.ToString();
    }

    public class UserAccount
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string LoginName { get; set; }
        public MFUserAccountVaultRole VaultRoles { get; set; }
    }

    public class LoginAccount
    {
        public string AccountName { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public MFLoginServerRole ServerRoles { get; set; }
    }

    public class UserGroup
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        // user ids; a group in a group is its id negated
        public IDs Members { get; set; } = new IDs();
    }

    public class UserOrUserGroupID
    {
        public int UserOrGroupID { get; set; }
        public MFUserOrUserGroupType UserOrGroupType { get; set; }
    }

    public class State
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
    }

    public class StateTransition
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int FromState { get; set; }
        public int ToState { get; set; }
        public int TriggerMode { get; set; }
    }

    public class Workflow
    {
        public int ID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
    }

    public class WorkflowAdmin
    {
        public Workflow Workflow { get; set; } = new Workflow();
        public States States { get; set; } = new States();
        public StateTransitions StateTransitions { get; set; } = new StateTransitions();
        public string LayoutData { get; set; } = "";
    }

    public class ObjID
    {
        public int Type { get; set; }
        public int ID { get; set; }
    }
    public class ObjIDClass : ObjID { }

    public class ObjVer
    {
        public int Type { get; set; }
        public int ID { get; set; }
        public int Version { get; set; }
        [JsonIgnore] public ObjID ObjID => new ObjID { Type = Type, ID = ID };
    }
    public class ObjVerClass : ObjVer { }

    public class ObjectFile
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Extension { get; set; }
        // the file's bytes, base64
        public string Content { get; set; }
    }

    public class ObjectVersion
    {
        public ObjVer ObjVer { get; set; } = new ObjVer();
        public string ObjectGUID { get; set; }
        public bool Deleted { get; set; }
        public bool ObjectCheckedOut { get; set; }
        public int CheckedOutTo { get; set; }
        public DateTime LastModifiedUtc { get; set; }
        // users and groups that may see the object; empty means everybody
        public List<int> VisibleTo { get; set; } = new List<int>();
        public PropertyValues Properties { get; set; } = new PropertyValues();
        public ObjectFiles Files { get; set; } = new ObjectFiles();

        [JsonIgnore] public string Title => Properties.SearchForProperty(0)?.TypedValue.Value?.ToString() ?? "";
        [JsonIgnore] public int Class => Properties.SearchForProperty(100)?.TypedValue.GetLookupID() ?? -1;
    }

    public class ObjectVersionWorkflowState
    {
        public PropertyValue Workflow { get; set; } = new PropertyValue { PropertyDef = 38 };
        public PropertyValue State { get; set; } = new PropertyValue { PropertyDef = 39 };
    }

    public class NamedValues
    {
        [JsonProperty] private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        // a name that is not there reads as ""
        public object this[string name]
        {
            get => values.TryGetValue(name, out var v) ? v : "";
            set => values[name] = value?.ToString();
        }
        public object get_Value(string name) => this[name];
        public void set_Value(string name, object value) => this[name] = value;
        public bool Contains(string name) => values.ContainsKey(name);
        [JsonIgnore] public int Count => values.Count;
        [JsonIgnore] public Strings Names
        {
            get { var s = new Strings(); foreach (var k in values.Keys) s.Add(-1, k); return s; }
        }
        internal void Remove(string name) => values.Remove(name);
    }
}
