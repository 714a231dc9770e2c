// Stand-in for the M-Files API's vault operation interfaces, each working on the in-memory vault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MFilesAPI
{
    /// <summary>
    /// Failures in these operations throw ArgumentException, InvalidOperationException or
    /// FileNotFoundException, whereas the COM-based M-Files API reports its errors as COMException,
    /// so code that catches only COMException sees none of these here.
    /// </summary>
    public class VaultObjectTypeOperations
    {
        private readonly Vault v;
        public VaultObjectTypeOperations(Vault vault) { v = vault; }

        public ObjTypes GetObjectTypes()
        {
            var result = new ObjTypes();
            foreach (var o in v.ObjectTypes.Where(o => o.ObjectType.RealObjectType)) result.Add(-1, Vault.Copy(o.ObjectType));
            return result;
        }
        public ObjType GetObjectType(int id) => Vault.Copy(v.FindObjectType(id).ObjectType);
        public ObjType GetBuiltInObjectType(MFBuiltInObjectType type) => GetObjectType((int)type);
        public ObjTypeAdmin GetObjectTypeAdmin(int id) => Vault.Copy(v.FindObjectType(id));
        public int GetObjectTypeIDByAlias(string alias) => v.ObjectTypes.FirstOrDefault(o => Vault.HasAlias(o.SemanticAliases.Value, alias))?.ObjectType.ID ?? -1;
        public int GetObjectTypeIDByGUID(string guid) => v.ObjectTypes.FirstOrDefault(o => string.Equals(o.ObjectType.GUID, guid, StringComparison.OrdinalIgnoreCase))?.ObjectType.ID ?? -1;

        public ObjTypeAdmin AddObjectTypeAdmin(ObjTypeAdmin admin)
        {
            admin = Vault.Copy(admin);
            admin.ObjectType.ID = Vault.NextID(v.ObjectTypes.Select(o => o.ObjectType.ID), 101);
            admin.ObjectType.GUID = Vault.NewGuid();
            v.ObjectTypes.Add(admin);
            if (admin.ObjectType.RealObjectType)
                v.ClassOperations.AddObjectClassAdmin(new ObjectClassAdmin { Name = admin.ObjectType.NameSingular, ObjectType = admin.ObjectType.ID, Predefined = true, NamePropertyDef = 0 });
            return Vault.Copy(admin);
        }

        public ObjTypeAdmin UpdateObjectTypeAdmin(ObjTypeAdmin admin)
        {
            v.ObjectTypes[v.ObjectTypes.IndexOf(v.FindObjectType(admin.ObjectType.ID))] = Vault.Copy(admin);
            return Vault.Copy(admin);
        }

        public void RemoveObjectTypeAdmin(int id)
        {
            v.ObjectTypes.Remove(v.FindObjectType(id));
            v.Classes.RemoveAll(c => c.ObjectType == id);
            v.ObjectVersions.RemoveAll(o => o.ObjVer.Type == id);
        }
    }

    public class VaultValueListOperations
    {
        private readonly Vault v;
        public VaultValueListOperations(Vault vault) { v = vault; }
        public ObjTypeAdmin AddValueListAdmin(ObjTypeAdmin admin) => v.ObjectTypeOperations.AddObjectTypeAdmin(admin);
        public void RemoveValueListAdmin(int id) { v.ObjectTypeOperations.RemoveObjectTypeAdmin(id); v.ValueListItems.RemoveAll(i => i.ValueListID == id); }
        public int GetValueListIDByGUID(string guid) => v.ObjectTypeOperations.GetObjectTypeIDByGUID(guid);
    }

    public class VaultClassOperations
    {
        private readonly Vault v;
        public VaultClassOperations(Vault vault) { v = vault; }

        public ObjectClass GetObjectClass(int id) => Vault.Copy((ObjectClass)v.FindClass(id));
        public ObjectClassAdmin GetObjectClassAdmin(int id) => Vault.Copy(v.FindClass(id));
        public ObjectClasses GetObjectClasses(int objectType) { var r = new ObjectClasses(); foreach (var c in v.Classes.Where(c => c.ObjectType == objectType)) r.Add(-1, Vault.Copy(c)); return r; }
        public ObjectClasses GetAllObjectClasses() { var r = new ObjectClasses(); foreach (var c in v.Classes) r.Add(-1, Vault.Copy(c)); return r; }
        public ObjectClassesAdmin GetObjectClassesAdmin(int objectType) { var r = new ObjectClassesAdmin(); foreach (var c in v.Classes.Where(c => c.ObjectType == objectType)) r.Add(-1, Vault.Copy(c)); return r; }
        public int GetObjectClassIDByAlias(string alias) => v.Classes.FirstOrDefault(c => Vault.HasAlias(c.SemanticAliases.Value, alias))?.ID ?? -1;
        public int GetObjectClassIDByGUID(string guid) => v.Classes.FirstOrDefault(c => string.Equals(c.GUID, guid, StringComparison.OrdinalIgnoreCase))?.ID ?? -1;

        public ObjectClassAdmin AddObjectClassAdmin(ObjectClassAdmin admin)
        {
            admin = Vault.Copy(admin);
            admin.ID = Vault.NextID(v.Classes.Select(c => c.ID), 1);
            admin.GUID = Vault.NewGuid();
            if (admin.AssociatedPropertyDefs.Count == 0) admin.AssociatedPropertyDefs.Add(-1, new AssociatedPropertyDef { PropertyDef = 0, Required = true });
            v.Classes.Add(admin);
            return Vault.Copy(admin);
        }

        public void UpdateObjectClassAdmin(ObjectClassAdmin admin) => v.Classes[v.Classes.IndexOf(v.FindClass(admin.ID))] = Vault.Copy(admin);
        public void RemoveObjectClassAdmin(int id) => v.Classes.Remove(v.FindClass(id));
    }

    public class VaultPropertyDefOperations
    {
        private readonly Vault v;
        public VaultPropertyDefOperations(Vault vault) { v = vault; }

        public PropertyDef GetPropertyDef(int id) => Vault.Copy(v.FindPropertyDef(id).PropertyDef);
        public PropertyDef GetBuiltInPropertyDef(MFBuiltInPropertyDef id) => GetPropertyDef((int)id);
        public PropertyDefAdmin GetPropertyDefAdmin(int id) => Vault.Copy(v.FindPropertyDef(id));
        public int GetPropertyDefIDByAlias(string alias) => v.PropertyDefs.FirstOrDefault(p => Vault.HasAlias(p.SemanticAliases.Value, alias))?.PropertyDef.ID ?? -1;
        public int GetPropertyDefIDByGUID(string guid) => v.PropertyDefs.FirstOrDefault(p => string.Equals(p.PropertyDef.GUID, guid, StringComparison.OrdinalIgnoreCase))?.PropertyDef.ID ?? -1;

        /// <summary>
        /// valueListItemsForAutomaticValues is ignored, so no automatic values are set up for the
        /// new definition, unlike the API, which uses these items for automatic values.
        /// </summary>
        public PropertyDefAdmin AddPropertyDefAdmin(PropertyDefAdmin admin, object valueListItemsForAutomaticValues = null)
        {
            admin = Vault.Copy(admin);
            admin.PropertyDef.ID = Vault.NextID(v.PropertyDefs.Select(p => p.PropertyDef.ID), 1001);
            admin.PropertyDef.GUID = Vault.NewGuid();
            v.PropertyDefs.Add(admin);
            return Vault.Copy(admin);
        }

        public void UpdatePropertyDefAdmin(PropertyDefAdmin admin, object valueListItemsForAutomaticValues = null) =>
            v.PropertyDefs[v.PropertyDefs.IndexOf(v.FindPropertyDef(admin.PropertyDef.ID))] = Vault.Copy(admin);

        /// <summary>
        /// All four flags are ignored here: the definition is always dropped from every class, and
        /// its values are never copied to target or removed from objects, while the API acts on
        /// each flag.
        /// </summary>
        public void RemovePropertyDefAdmin(int id, bool copyToAnother, int target, bool deleteFromClassesSilently, bool deleteValuesFromObjects)
        {
            v.PropertyDefs.Remove(v.FindPropertyDef(id));
            foreach (var c in v.Classes)
                for (int i = c.AssociatedPropertyDefs.Count; i >= 1; i--)
                    if (c.AssociatedPropertyDefs[i].PropertyDef == id) c.AssociatedPropertyDefs.Remove(i);
        }
    }

    public class VaultValueListItemOperations
    {
        private readonly Vault v;
        public VaultValueListItemOperations(Vault vault) { v = vault; }

        public ValueListItem GetValueListItemByID(int valueList, int id) => v.Items(valueList).FirstOrDefault(i => i.ID == id) ?? throw new ArgumentException($"Value list item not found: {valueList}/{id}");
        public ValueListItem GetValueListItemByGUID(int valueList, string guid, bool x = false, bool y = false) =>
            v.Items(valueList).FirstOrDefault(i => string.Equals(i.ItemGUID, guid, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException($"Value list item not found: {valueList}/{guid}");

        public ValueListItemSearchResults SearchForValueListItemsEx(int valueList, SearchConditions conditions, bool unmanagedOnly = false, MFExternalDBRefreshType refresh = MFExternalDBRefreshType.MFExternalDBRefreshTypeNone, bool replaceCurrentUser = true)
        {
            var result = new ValueListItemSearchResults();
            foreach (var item in v.Items(valueList).Where(i => Search.MatchesItem(i, conditions)))
            {
                item.ValueListID = valueList;
                result.Add(-1, item);
            }
            return result;
        }

        public ValueListItem AddValueListItem(int valueList, ValueListItem item, bool admin = false)
        {
            item = Vault.Copy(item);
            item.ValueListID = valueList;
            item.ID = Vault.NextID(v.ValueListItems.Where(i => i.ValueListID == valueList).Select(i => i.ID), 1);
            item.ItemGUID = Vault.NewGuid();
            v.ValueListItems.Add(item);
            return Vault.Copy(item);
        }
    }

    public class VaultUserOperations
    {
        private readonly Vault v;
        public VaultUserOperations(Vault vault) { v = vault; }
        public UserAccount GetUserAccount(int id) => Vault.Copy(v.Users.FirstOrDefault(u => u.ID == id) ?? throw new ArgumentException("User not found: " + id));
        public LoginAccount GetLoginAccountOfUser(int id)
        {
            var user = GetUserAccount(id);
            return Vault.Copy(v.LoginAccounts.FirstOrDefault(l => l.UserName == user.LoginName) ?? throw new ArgumentException("Login account not found: " + user.LoginName));
        }
    }

    public class VaultUserGroupOperations
    {
        private readonly Vault v;
        public VaultUserGroupOperations(Vault vault) { v = vault; }
        public UserGroup GetUserGroup(int id) => Vault.Copy(v.UserGroups.FirstOrDefault(g => g.ID == id) ?? throw new ArgumentException("User group not found: " + id));
        public UserGroups GetGroupsOfUserOrGroup(int userOrGroup, bool isGroup)
        {
            var result = new UserGroups();
            foreach (var g in v.UserGroups.Where(g => v.IsUserInGroup(isGroup ? -userOrGroup : userOrGroup, g.ID))) result.Add(-1, Vault.Copy(g));
            return result;
        }
    }

    // No substitute users are kept in this vault.
    public class VaultUserSettingOperations
    {
        public UserOrUserGroupIDs GetSubstituteUsersOfUser(int user) => new UserOrUserGroupIDs();
    }

    public class VaultNamedACLOperations
    {
        /// <summary>
        /// Returns a new, empty named ACL for any id, where the API returns the stored named ACL
        /// with that id.
        /// </summary>
        public NamedACL GetNamedACL(int id) => new NamedACL();
    }

    public class VaultCustomApplicationManagementOperations
    {
        private readonly Vault v;
        public VaultCustomApplicationManagementOperations(Vault vault) { v = vault; }
        /// <summary>
        /// Only checks that the file exists and records its file name once; the API installs the
        /// application package into the vault.
        /// </summary>
        public void InstallCustomApplication(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Application package not found", path);
            var name = Path.GetFileName(path);
            if (!v.InstalledApplications.Contains(name)) v.InstalledApplications.Add(name);
        }
    }

    public class VaultViewOperations
    {
        private readonly Vault v;
        public VaultViewOperations(Vault vault) { v = vault; }

        public Views GetViewsAdmin(bool all, int user) { var r = new Views(); foreach (var view in v.Views) r.Add(-1, Vault.Copy(view)); return r; }
        public View GetView(int id) => Vault.Copy(v.Views.FirstOrDefault(x => x.ID == id) ?? throw new ArgumentException("View not found: " + id));
        public int GetViewIDByGUID(string guid) => v.Views.FirstOrDefault(x => string.Equals(x.GUID, guid, StringComparison.OrdinalIgnoreCase))?.ID ?? -1;

        public View AddView(View view)
        {
            view = Vault.Copy(view);
            view.ID = Vault.NextID(v.Views.Select(x => x.ID), 101);
            view.GUID = Vault.NewGuid();
            v.Views.Add(view);
            return Vault.Copy(view);
        }

        public void RemoveView(int id) => v.Views.Remove(v.Views.FirstOrDefault(x => x.ID == id) ?? throw new ArgumentException("View not found: " + id));

        public FolderNameListing GetFolderNameListing(ExpressionEx level, SearchConditions conditions, MFSearchFlags flags, bool sort) => Search.Folders(v, level, conditions);
    }

    public class VaultWorkflowOperations
    {
        private readonly Vault v;
        public VaultWorkflowOperations(Vault vault) { v = vault; }
        public WorkflowAdmin GetWorkflowAdmin(int id) => Vault.Copy(v.FindWorkflow(id));
        public States GetWorkflowStates(int id, object objVer) => Vault.Copy(v.FindWorkflow(id).States);
        public ValueListItems GetWorkflowsAsValueListItems(bool x) { var r = new ValueListItems(); foreach (var i in v.Items((int)MFBuiltInValueList.MFBuiltInValueListWorkflows)) r.Add(-1, i); return r; }
    }

    public class VaultObjectOperations
    {
        private readonly Vault v;
        public VaultObjectOperations(Vault vault) { v = vault; }

        /// <summary>
        /// allowCheckedOut is ignored, so a checked-out version is returned even when it is false,
        /// where the API then returns the latest checked-in version.
        /// </summary>
        public ObjVer GetLatestObjVer(ObjID id, bool allowCheckedOut, bool updateFromServer) => Vault.Copy(v.Latest(id.Type, id.ID).ObjVer);
        public ObjID GetObjIDByGUID(string guid)
        {
            var ov = v.ObjectVersions.Where(v.Sees).FirstOrDefault(o => string.Equals(o.ObjectGUID, guid, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("Object not found: " + guid);
            return ov.ObjVer.ObjID;
        }
        public bool IsObjectCheckedOut(ObjID id, bool updateFromServer) => v.Latest(id.Type, id.ID).ObjectCheckedOut;

        public ObjectVersion CheckOut(ObjID id)
        {
            var latest = v.Latest(id.Type, id.ID);
            if (latest.ObjectCheckedOut) throw new InvalidOperationException("The object is already checked out.");
            var next = Vault.Copy(latest);
            next.ObjVer.Version++;
            next.ObjectCheckedOut = true;
            next.CheckedOutTo = v.CurrentLoggedInUserID;
            v.ObjectVersions.Add(next);
            return Vault.Copy(next);
        }

        public ObjectVersion CheckIn(ObjVer objVer)
        {
            var ov = v.FindVersion(objVer);
            if (!ov.ObjectCheckedOut) throw new InvalidOperationException("The object is not checked out.");
            ov.ObjectCheckedOut = false;
            ov.CheckedOutTo = 0;
            ov.LastModifiedUtc = DateTime.UtcNow;
            SetProperty(ov, 21, MFDataType.MFDatatypeTimestamp, ov.LastModifiedUtc);
            SetProperty(ov, 23, MFDataType.MFDatatypeLookup, v.CurrentLoggedInUserID);
            return Vault.Copy(ov);
        }

        public ObjectVersion UndoCheckout(ObjVer objVer)
        {
            var ov = v.FindVersion(objVer);
            if (!ov.ObjectCheckedOut) throw new InvalidOperationException("The object is not checked out.");
            v.ObjectVersions.Remove(ov);
            return Vault.Copy(v.Latest(ov.ObjVer.Type, ov.ObjVer.ID));
        }

        internal static void SetProperty(ObjectVersion ov, int pdef, MFDataType type, object value)
        {
            var pv = ov.Properties.SearchForProperty(pdef);
            if (pv == null) ov.Properties.Add(-1, pv = new PropertyValue { PropertyDef = pdef });
            pv.TypedValue.SetValue(type, value);
        }

        // all versions, oldest first
        public ObjectVersions GetHistory(ObjID id) { var r = new ObjectVersions(); foreach (var x in v.Versions(id.Type, id.ID)) r.Add(-1, Vault.Copy(x)); return r; }
        public ObjectVersions GetHistoryEx(ObjID id, MFHistoryRetrievalMode mode) { var r = new ObjectVersions(); foreach (var x in v.Versions(id.Type, id.ID).Reverse()) r.Add(-1, Vault.Copy(x)); return r; }

        // Objects this version refers to through lookup properties, and objects whose latest version refers to this object.
        public ObjectVersions GetRelationships(ObjVer objVer, MFRelationshipsMode mode)
        {
            var result = new ObjectVersions();
            var ov = v.FindVersion(objVer);
            if (((int)mode & (int)MFRelationshipsMode.MFRelationshipsModeFromThisObject) != 0)
                foreach (var (type, lookup) in ObjectLookups(ov))
                    result.Add(-1, Vault.Copy(lookup.Version > 0 ? v.FindVersion(new ObjVer { Type = type, ID = lookup.Item, Version = lookup.Version }) : v.Latest(type, lookup.Item)));
            if (((int)mode & (int)MFRelationshipsMode.MFRelationshipsModeToThisObject) != 0)
                foreach (var other in v.LatestVersions())
                    if (ObjectLookups(other).Any(l => l.type == ov.ObjVer.Type && l.lookup.Item == ov.ObjVer.ID))
                        result.Add(-1, Vault.Copy(other));
            return result;
        }

        private IEnumerable<(int type, Lookup lookup)> ObjectLookups(ObjectVersion ov)
        {
            foreach (PropertyValue pv in ov.Properties)
            {
                var pd = v.PropertyDefs.FirstOrDefault(p => p.PropertyDef.ID == pv.PropertyDef)?.PropertyDef;
                if (pd == null || !v.ObjectTypes.Any(o => o.ObjectType.ID == pd.ValueList && o.ObjectType.RealObjectType)) continue;
                foreach (Lookup l in pv.TypedValue.GetValueAsLookups())
                    if (v.Versions(pd.ValueList, l.Item).Any()) yield return (pd.ValueList, l);
            }
        }
    }

    public class VaultObjectPropertyOperations
    {
        private readonly Vault v;
        public VaultObjectPropertyOperations(Vault vault) { v = vault; }

        public PropertyValues GetProperties(ObjVer objVer, bool updateFromServer)
        {
            var props = Vault.Copy(v.FindVersion(objVer).Properties);
            foreach (PropertyValue pv in props)
            {
                var pd = v.PropertyDefs.FirstOrDefault(p => p.PropertyDef.ID == pv.PropertyDef)?.PropertyDef;
                pv.TypedValue.DisplayValue = v.DisplayValue(pv.TypedValue, pd?.ValueList ?? -1);
            }
            return props;
        }

        public PropertyValue GetProperty(ObjVer objVer, int pdef) => GetProperties(objVer, false).SearchForProperty(pdef) ?? throw new ArgumentException("Property not found: " + pdef);

        public ObjectVersionWorkflowState GetWorkflowState(ObjVer objVer, bool updateFromServer)
        {
            var props = GetProperties(objVer, false);
            var state = new ObjectVersionWorkflowState();
            state.Workflow = props.SearchForProperty(38) ?? state.Workflow;
            state.State = props.SearchForProperty(39) ?? state.State;
            return state;
        }

        public ObjectVersion SetWorkflowState(ObjVer objVer, ObjectVersionWorkflowState state)
        {
            var ov = v.FindVersion(objVer);
            if (!ov.ObjectCheckedOut) throw new InvalidOperationException("The object must be checked out.");
            int from = ov.Properties.SearchForProperty(39)?.TypedValue.GetLookupID() ?? -1, to = state.State.TypedValue.GetLookupID();
            if (v.UserSession && from > 0 && !v.FindWorkflow(state.Workflow.TypedValue.GetLookupID()).StateTransitions.Any(t => t.FromState == from && t.ToState == to))
                throw new InvalidOperationException($"There is no state transition from state {from} to state {to}.");
            VaultObjectOperations.SetProperty(ov, 38, MFDataType.MFDatatypeLookup, state.Workflow.TypedValue.GetLookupID());
            VaultObjectOperations.SetProperty(ov, 39, MFDataType.MFDatatypeLookup, state.State.TypedValue.GetLookupID());
            return Vault.Copy(ov);
        }
    }

    public class VaultObjectFileOperations
    {
        private readonly Vault v;
        public VaultObjectFileOperations(Vault vault) { v = vault; }

        private static readonly Dictionary<string, string> mime = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["svg"] = "image/svg+xml", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["pdf"] = "application/pdf", ["json"] = "application/json", ["txt"] = "text/plain"
        };

        /// <summary>
        /// fileVersion is ignored: the file is taken from the given object version, and its stored
        /// content is used as the base64 data as it stands, whereas the API returns the requested
        /// version of the file.
        /// </summary>
        public string DownloadFileAsDataURI(ObjVer objVer, int fileID, int fileVersion)
        {
            var file = v.FindVersion(objVer).Files.FirstOrDefault(f => f.ID == fileID) ?? throw new ArgumentException("File not found: " + fileID);
            return "data:" + (mime.TryGetValue(file.Extension ?? "", out var m) ? m : "application/octet-stream") + ";base64," + file.Content;
        }
    }

    public class VaultObjectSearchOperations
    {
        private readonly Vault v;
        public VaultObjectSearchOperations(Vault vault) { v = vault; }

        /// <summary>
        /// flags and sort are never passed on to the search, so flags such as looking in all
        /// versions change nothing here, unlike in the API.
        /// </summary>
        public ObjectSearchResults SearchForObjectsByConditionsEx(SearchConditions conditions, MFSearchFlags flags, bool sort, int maxResults = 0, int maxValues = 0)
        {
            var result = new ObjectSearchResults();
            foreach (var ov in Search.Objects(v, conditions).Take(maxResults > 0 ? maxResults : int.MaxValue)) result.Add(-1, Vault.Copy(ov));
            return result;
        }

        public int GetObjectCountInSearch(SearchConditions conditions, MFSearchFlags flags) => Search.Objects(v, conditions).Count();
    }

    public class VaultNamedValueStorageOperations
    {
        private readonly Vault v;
        public VaultNamedValueStorageOperations(Vault vault) { v = vault; }
        private static string Key(MFNamedValueType type, string nspace) => type + "|" + nspace;

        public NamedValues GetNamedValues(MFNamedValueType type, string nspace) => v.NamedValueStore.TryGetValue(Key(type, nspace), out var nv) ? Vault.Copy(nv) : new NamedValues();

        // stores the given names and values beside those already there
        public void SetNamedValues(MFNamedValueType type, string nspace, NamedValues values)
        {
            if (!v.NamedValueStore.TryGetValue(Key(type, nspace), out var stored)) v.NamedValueStore[Key(type, nspace)] = stored = new NamedValues();
            foreach (string name in values.Names) stored[name] = values[name];
        }

        public void RemoveNamedValues(MFNamedValueType type, string nspace, Strings names)
        {
            if (v.NamedValueStore.TryGetValue(Key(type, nspace), out var stored))
                foreach (string name in names) stored.Remove(name);
        }
    }
}
