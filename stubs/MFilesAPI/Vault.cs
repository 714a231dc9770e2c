// Stand-in for M-Files Server's vault, written from RensaZo's calls: an in-memory vault that loads from and saves to a JSON file.
// Admin operations change it for real and assign ids and GUIDs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace MFilesAPI
{
    public class Vault
    {
        /// <summary>
        /// In this stub, the property can be set and starts at 1; in the M-Files API it is
        /// read-only and reflects the user of the logged-in session.
        /// </summary>
        public int CurrentLoggedInUserID { get; set; } = 1;
        public List<ObjTypeAdmin> ObjectTypes { get; set; } = new List<ObjTypeAdmin>();
        public List<ObjectClassAdmin> Classes { get; set; } = new List<ObjectClassAdmin>();
        public List<PropertyDefAdmin> PropertyDefs { get; set; } = new List<PropertyDefAdmin>();
        public List<ValueListItem> ValueListItems { get; set; } = new List<ValueListItem>();
        public List<UserAccount> Users { get; set; } = new List<UserAccount>();
        public List<LoginAccount> LoginAccounts { get; set; } = new List<LoginAccount>();
        public List<UserGroup> UserGroups { get; set; } = new List<UserGroup>();
        public List<View> Views { get; set; } = new List<View>();
        public List<WorkflowAdmin> Workflows { get; set; } = new List<WorkflowAdmin>();
        public List<ObjectVersion> ObjectVersions { get; set; } = new List<ObjectVersion>();
        public Dictionary<string, NamedValues> NamedValueStore { get; set; } = new Dictionary<string, NamedValues>();
        public List<string> InstalledApplications { get; set; } = new List<string>();

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.None };

        // The vault as a logged-in user sees it (an extension method's env.Vault): objects the user may not see are not
        // there, unless the user has full control of the vault, and workflow states change only along state transitions.
        public Vault ForUser(int user)
        {
            var session = (Vault)MemberwiseClone();
            session.CurrentLoggedInUserID = user;
            session.UserSession = true;
            return session;
        }
        internal bool UserSession { get; private set; }

        public static Vault Load(string path) => JsonConvert.DeserializeObject<Vault>(File.ReadAllText(path), settings);
        public void Save(string path) => File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented, settings));

        // a detached copy, as the API hands out new objects on every call
        public static T Copy<T>(T item) => item == null ? default : (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(item, settings), item.GetType(), settings);

        internal static string NewGuid() => "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        internal static int NextID(IEnumerable<int> ids, int first) => Math.Max(first, ids.DefaultIfEmpty(0).Max() + 1);
        internal static bool HasAlias(string aliases, string alias) => (aliases ?? "").Split(';').Any(a => a.Trim() == alias);

        [JsonIgnore] public VaultObjectTypeOperations ObjectTypeOperations => new VaultObjectTypeOperations(this);
        [JsonIgnore] public VaultValueListOperations ValueListOperations => new VaultValueListOperations(this);
        [JsonIgnore] public VaultClassOperations ClassOperations => new VaultClassOperations(this);
        [JsonIgnore] public VaultPropertyDefOperations PropertyDefOperations => new VaultPropertyDefOperations(this);
        [JsonIgnore] public VaultValueListItemOperations ValueListItemOperations => new VaultValueListItemOperations(this);
        [JsonIgnore] public VaultUserOperations UserOperations => new VaultUserOperations(this);
        [JsonIgnore] public VaultUserGroupOperations UserGroupOperations => new VaultUserGroupOperations(this);
        [JsonIgnore] public VaultUserSettingOperations UserSettingOperations => new VaultUserSettingOperations();
        [JsonIgnore] public VaultViewOperations ViewOperations => new VaultViewOperations(this);
        [JsonIgnore] public VaultWorkflowOperations WorkflowOperations => new VaultWorkflowOperations(this);
        [JsonIgnore] public VaultObjectOperations ObjectOperations => new VaultObjectOperations(this);
        [JsonIgnore] public VaultObjectPropertyOperations ObjectPropertyOperations => new VaultObjectPropertyOperations(this);
        [JsonIgnore] public VaultObjectFileOperations ObjectFileOperations => new VaultObjectFileOperations(this);
        [JsonIgnore] public VaultObjectSearchOperations ObjectSearchOperations => new VaultObjectSearchOperations(this);
        [JsonIgnore] public VaultNamedValueStorageOperations NamedValueStorageOperations => new VaultNamedValueStorageOperations(this);
        [JsonIgnore] public VaultNamedACLOperations NamedACLOperations => new VaultNamedACLOperations();
        [JsonIgnore] public VaultCustomApplicationManagementOperations CustomApplicationManagementOperations => new VaultCustomApplicationManagementOperations(this);

        internal ObjTypeAdmin FindObjectType(int id) => ObjectTypes.FirstOrDefault(o => o.ObjectType.ID == id) ?? throw new ArgumentException("Object type or value list not found: " + id);
        internal ObjectClassAdmin FindClass(int id) => Classes.FirstOrDefault(c => c.ID == id) ?? throw new ArgumentException("Class not found: " + id);
        internal PropertyDefAdmin FindPropertyDef(int id) => PropertyDefs.FirstOrDefault(p => p.PropertyDef.ID == id) ?? throw new ArgumentException("Property definition not found: " + id);
        internal WorkflowAdmin FindWorkflow(int id) => Workflows.FirstOrDefault(w => w.Workflow.ID == id) ?? throw new ArgumentException("Workflow not found: " + id);

        internal IEnumerable<ObjectVersion> Versions(int type, int id) => ObjectVersions.Where(v => v.ObjVer.Type == type && v.ObjVer.ID == id && Sees(v)).OrderBy(v => v.ObjVer.Version);
        internal ObjectVersion Latest(int type, int id) => Versions(type, id).LastOrDefault() ?? throw new ArgumentException($"Object not found: {type}/{id}");
        internal ObjectVersion FindVersion(ObjVer ov) => ov.Version < 0 ? Latest(ov.Type, ov.ID) : Versions(ov.Type, ov.ID).FirstOrDefault(v => v.ObjVer.Version == ov.Version) ?? throw new ArgumentException($"Object version not found: {ov.Type}/{ov.ID}/{ov.Version}");
        internal IEnumerable<ObjectVersion> LatestVersions() => ObjectVersions.Where(Sees).GroupBy(v => (v.ObjVer.Type, v.ObjVer.ID)).Select(g => g.OrderBy(v => v.ObjVer.Version).Last());

        // Items of a value list: the built-in lists come from the structure, a real object type lists its objects.
        internal List<ValueListItem> Items(int valueList)
        {
            switch (valueList)
            {
                case (int)MFBuiltInValueList.MFBuiltInValueListClasses:
                    return Classes.Select(c => new ValueListItem { ID = c.ID, Name = c.Name, ItemGUID = c.GUID, HasOwner = true, OwnerID = c.ObjectType }).ToList();
                case (int)MFBuiltInValueList.MFBuiltInValueListUsers:
                    return Users.Select(u => new ValueListItem { ID = u.ID, Name = u.LoginName, ItemGUID = u.GUID }).ToList();
                case (int)MFBuiltInValueList.MFBuiltInValueListWorkflows:
                    return Workflows.Select(w => new ValueListItem { ID = w.Workflow.ID, Name = w.Workflow.Name, ItemGUID = w.Workflow.GUID }).ToList();
                case (int)MFBuiltInValueList.MFBuiltInValueListStates:
                    return Workflows.SelectMany(w => w.States.Select(s => new ValueListItem { ID = s.ID, Name = s.Name, ItemGUID = s.GUID, HasOwner = true, OwnerID = w.Workflow.ID })).ToList();
                case (int)MFBuiltInValueList.MFBuiltInValueListUserGroups:
                    return UserGroups.Select(g => new ValueListItem { ID = g.ID, Name = g.Name, ItemGUID = g.GUID }).ToList();
            }
            var type = ObjectTypes.FirstOrDefault(o => o.ObjectType.ID == valueList);
            if (type != null && type.ObjectType.RealObjectType)
                return LatestVersions().Where(v => v.ObjVer.Type == valueList).Select(v => new ValueListItem { ID = v.ObjVer.ID, Name = v.Title, ItemGUID = v.ObjectGUID, Deleted = v.Deleted }).ToList();
            return ValueListItems.Where(i => i.ValueListID == valueList).ToList();
        }

        internal string DisplayValue(int valueList, int item) => Items(valueList).FirstOrDefault(i => i.ID == item)?.Name ?? "";

        // The display text of a typed value, lookups named after their items.
        internal string DisplayValue(TypedValue tv, int valueList)
        {
            if (tv.Value == null) return "";
            switch (tv.Value)
            {
                case Lookup l: return l.DisplayValue ?? DisplayValue(valueList, l.Item);
                case Lookups ls: return string.Join("; ", ls.Select(l => l.DisplayValue ?? DisplayValue(valueList, l.Item)));
                case DateTime d: return tv.DataType == MFDataType.MFDatatypeDate ? d.ToString("yyyy-MM-dd") : tv.DataType == MFDataType.MFDatatypeTime ? d.ToString("HH:mm:ss") : d.ToString("yyyy-MM-dd HH:mm:ss");
                case bool b: return b ? "Yes" : "No";
                case double f: return f.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return tv.Value.ToString();
        }

        internal bool Sees(ObjectVersion ov) => !UserSession || IsVisibleTo(ov, CurrentLoggedInUserID)
            || Users.Any(u => u.ID == CurrentLoggedInUserID && u.VaultRoles.HasFlag(MFUserAccountVaultRole.MFUserAccountVaultRoleFullControl));
        internal bool IsVisibleTo(ObjectVersion ov, int user) => ov.VisibleTo.Count == 0 || ov.VisibleTo.Any(id => id == user || (id < 0 && IsUserInGroup(user, -id)));

        internal bool IsUserInGroup(int user, int group, int depth = 0)
        {
            var g = UserGroups.FirstOrDefault(x => x.ID == group);
            if (g == null || depth > 10) return false;
            return g.Members.Any(m => m == user || (m < 0 && IsUserInGroup(user, -m, depth + 1)));
        }
    }
}
