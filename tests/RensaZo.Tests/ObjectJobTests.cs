/*
 * Tests the vault extension methods the UI calls by name, each with a string input and a user ID.
 * Inputs are either pipe-separated object coordinates or JSON, and outputs are plain strings or
 * JSON, which Host.Call parses. Failures show in several forms: an "error:" prefix, a JSON "error"
 * flag, "#error#" for a single key in calls that take many items, or empty data. User 1 is the
 * default caller. User 3 is used to check that objects it is denied give errors or empty data.
 */
using System;
using System.Linq;
using System.Text;
using MFilesAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RensaZo.Tests
{
    // Sample vault: Contract A (0/1, 3 versions, file 1, customer Acme), Contract B (0/2, 5 versions through the
    // states Draft 11, Review 12, Draft, Review, Approved 13), Process map notes (0/3, refers to Contract A).
    public class ObjectJobTests
    {
        [Fact]
        public void ModuleSessionDataReportsLicenceStructureAndTheUsersRoles()
        {
            var app = Host.Start();
            // Called with the default user 1, whose roles include server system admin.
            var admin = app.Call("RensaZo.UI.ModuleSessionData", "");
            Assert.Equal("-2", (string)admin["License"]["State"]);
            Assert.Equal(app.PermanentVault.ObjectTypeOperations.GetObjectTypeIDByAlias("M-Files.ProcessMaps.ObjType.ProcessMap"), (int)admin["PMapObjectTypeID"]);
            // The five classes are those created at start, as StartupTests lists them.
            Assert.Equal(5, admin["PMapClassData"].Count());
            Assert.True((bool)admin["UserRoles"]["serverSystemAdmin"]);
            // User 2 has the manage-workflows role without full control and belongs to groups 1
            // and 3.
            var alice = app.Call("RensaZo.UI.ModuleSessionData", "", 2);
            Assert.False((bool)alice["UserRoles"]["vaultFullControl"]);
            Assert.True((bool)alice["UserRoles"]["vaultManageWorkflows"]);
            Assert.Equal(new[] { 1, 3 }, alice["UserGroups"].Values<int>());

            var tabTitle = app.PermanentVault.PropertyDefs.Single(p => p.SemanticAliases.Value.Contains("M-Files.ProcessMaps.Property.TabTitle"));
            // Changing the alias on the vault's property definition changes the key under which
            // the next call reports it, so class property data is keyed by the current alias and
            // is looked up again on every call.
            tabTitle.SemanticAliases.Value = "PMAP_PROPERTY_MAPTITLE";
            var properties = app.Call("RensaZo.UI.ModuleSessionData", "")["PMapClassPropertyData"]["PMAP_CLASS_WORKFLOW"];
            Assert.Equal(tabTitle.PropertyDef.ID, (int)properties["PMAP_PROPERTY_MAPTITLE"]["pdefID"]);
        }

        [Fact]
        public void ObjectTypeAndObjectGUIDsResolve()
        {
            var app = Host.Start();
            // Even an empty list as input gives the GUID of object type 0.
            Assert.Equal("{00000000-0000-0000-0000-0000000003E8}", (string)app.Call("RensaZo.UI.GetObjectTypeGUIDs", "[]")["0"]);
            // Keys are GUID/version, where -1 means latest and resolves to the key "0/2/-1"; a key
            // that cannot be resolved gives "#error#" without failing the others.
            var ids = app.Call("RensaZo.UI.GetObjectVersionByGUIDOfMultiple", "['{00000000-0000-0000-0000-00000000138A}/-1','{00000000-0000-0000-0000-000000000001}/2']");
            Assert.Equal("0/2/-1", (string)ids["{00000000-0000-0000-0000-00000000138A}/-1"]["key"]);
            Assert.Equal("#error#", (string)ids["{00000000-0000-0000-0000-000000000001}/2"]);
            // User 3 gets "#error#" for the same object that user 1 resolves.
            Assert.Equal("#error#", (string)app.Call("RensaZo.UI.GetObjectVersionByGUIDOfMultiple", "['{00000000-0000-0000-0000-00000000138A}/-1']", 3)["{00000000-0000-0000-0000-00000000138A}/-1"]);
        }

        [Fact]
        public void RelationsFollowLookupsInTheAskedDirection()
        {
            var app = Host.Start();
            // Input is type|id|version|mode, and the result is grouped by object type ID; mode 3
            // gives both the outgoing lookup under 101 and the incoming reference from the notes
            // object 0/3 under 0.
            var all = JObject.Parse(app.CallVaultExtensionMethod("RensaZo.UI.GetObjectRelationsData", "0|1|-1|3", 1));
            Assert.Equal("Acme", (string)all["101"]["members"][0]["name"]);
            Assert.Equal("0:3:1", (string)all["0"]["members"][0]["id"]);
            // Mode 1 keeps only outgoing lookups, so the customer type 101 is the only key.
            var from = JObject.Parse(app.CallVaultExtensionMethod("RensaZo.UI.GetObjectRelationsData", "0|1|3|1", 1));
            Assert.Equal(new[] { "101" }, from.Properties().Select(p => p.Name));
            // Mode 2 keeps only incoming references: the notes object has none, and Contract A is
            // referred to by the notes.
            var many = app.Call("RensaZo.UI.GetObjectRelationsDataOfMultiple", "{ObjVersions:['0/3/1','0/1/3'],Mode:2}")["Relations"];
            Assert.Empty((JObject)many["0/3/1"]);
            Assert.Equal("Process map notes", (string)many["0/1/3"]["0"]["members"][0]["name"]);
            // User 3 gets the error flag for Contract B instead of relations.
            Assert.True((bool)app.Call("RensaZo.UI.GetObjectRelationsData", "0|2|-1|3", 3)["error"]);
        }

        [Fact]
        public void HistoryListsVersionsNewestFirstAndCountsVisitsPerState()
        {
            var app = Host.Start();
            // Versions come newest first, so the first time belongs to version 5 and the last to
            // version 1.
            var times = app.Call("RensaZo.UI.GetObjectHistoryData", "0|2")["data"].Select(t => (string)t["time"]).ToArray();
            Assert.Equal(5, times.Length);
            Assert.StartsWith("2026-03-05", times[0]);
            Assert.StartsWith("2026-03-01", times[4]);
            // Counts follow the state of each of Contract B's five versions: Draft 11 and Review
            // 12 twice each, Approved 13 once; each state is also listed under its GUID with the
            // same value.
            var visits = app.Call("RensaZo.UI.GetObjectHistoryVisitCount", "0|2");
            Assert.Equal(2, (int)visits["11"]["count"]);
            Assert.Equal(2, (int)visits["12"]["count"]);
            Assert.Equal(1, (int)visits["13"]["count"]);
            Assert.Equal(visits["13"].ToString(), visits["{00000000-0000-0000-0000-000000002335}"].ToString());
            // For user 3 the history is empty and the visit count lacks the state, rather than
            // giving an error.
            Assert.Empty(app.Call("RensaZo.UI.GetObjectHistoryData", "0|2", 3)["data"]);
            Assert.Null(app.Call("RensaZo.UI.GetObjectHistoryVisitCount", "0|2", 3)["13"]);
        }

        [Fact]
        public void SetWorkflowStateMakesANewVersionUnlessCheckedOut()
        {
            var app = Host.Start();
            var vault = app.PermanentVault;
            // Input is type|id|version|workflow|from|to; Contract A version 3 goes from state 12
            // to 13, and the call returns the new version number 4.
            Assert.Equal("4", app.CallVaultExtensionMethod("RensaZo.UI.OPOP.SetWorkflowState", "0|1|3|1|12|13", 1));
            var latest = vault.ObjectOperations.GetLatestObjVer(new ObjID { Type = 0, ID = 1 }, false, false);
            Assert.Equal(4, latest.Version);
            Assert.Equal(13, vault.ObjectPropertyOperations.GetWorkflowState(latest, false).State.TypedValue.GetLookupID());

            var contractB = new ObjID { Type = 0, ID = 2 };
            // A user who cannot see the object gets "Object not found", the from-state must match
            // the current state, and the transition from 13 to 11 must exist.
            Assert.StartsWith("error:Object not found", app.CallVaultExtensionMethod("RensaZo.UI.OPOP.SetWorkflowState", "0|2|5|1|13|11", 3));
            Assert.StartsWith("error:Cannot change object state. Object is not in state 12", app.CallVaultExtensionMethod("RensaZo.UI.OPOP.SetWorkflowState", "0|2|5|1|12|11", 2));
            Assert.StartsWith("error:There is no state transition", app.CallVaultExtensionMethod("RensaZo.UI.OPOP.SetWorkflowState", "0|2|5|1|13|11", 2));
            // None of the failed calls leave Contract B checked out or add a version.
            Assert.False(vault.ObjectOperations.IsObjectCheckedOut(contractB, false));
            Assert.Equal(5, vault.ObjectOperations.GetLatestObjVer(contractB, false, false).Version);

            vault.ObjectOperations.CheckOut(contractB);
            // With the object checked out, even a valid transition for user 1 gives an error
            // instead of a new version.
            Assert.StartsWith("error:", app.CallVaultExtensionMethod("RensaZo.UI.OPOP.SetWorkflowState", "0|2|5|1|13|11", 1));
        }

        [Fact]
        public void WorkflowJobsReturnTransitionsLayoutAndContent()
        {
            var app = Host.Start();
            // Transitions of workflow 1 are keyed by their from-state ID.
            var transitions = app.Call("RensaZo.UI.WOP.StateTransitionsAsJSON", "1");
            Assert.Equal(new[] { 22, 23 }, transitions["12"].Select(t => (int)t["ID"]));
            Assert.Equal(120, (int)app.Call("RensaZo.UI.WOP.WorkflowLayoutData", "{WorkflowID:1}")["Data"]["states"]["12"]["x"]);
            var content = app.Call("RensaZo.UI.WFOP.WorkflowContentData", "{workflow:1,pdef:[1002]}")["data"];
            Assert.Equal(new[] { "Contract A", "Contract B" }, content["Items"].Select(i => (string)i[3]));
            Assert.Equal(new[] { 3, 5 }, content["Data"].Select(d => d.Count()));
            Assert.Equal(2, (int)content["Data"][1][0][1]);
            // An unknown workflow gives an empty JSON object, not an error.
            Assert.Equal("{}", app.CallVaultExtensionMethod("RensaZo.UI.WOP.StateTransitionsAsJSON", "99", 1));
            // The order of pdef sets the column order, so the text property 1005 comes first in
            // each data entry.
            var withText = app.Call("RensaZo.UI.WFOP.WorkflowContentData", "{workflow:1,pdef:[1005,1002]}")["data"]["Data"][0][0];
            Assert.Equal("reviewed", (string)withText[1]);
            Assert.Equal(1, (int)withText[2]);
        }

        [Fact]
        public void PlaceholdersAndFilesComeFromTheObjectVersion()
        {
            var app = Host.Start();
            // Input is type|id|version|text; each %PROPERTY_n% is replaced by the display value of
            // property n in that version, and -1 takes the latest version.
            Assert.Equal("Contract A is in Review", app.CallVaultExtensionMethod("RensaZo.UI.ExpandPlaceholderText", "0|1|-1|%PROPERTY_0% is in %PROPERTY_39%", 1));
            // The file is returned as a base64 data URI whose decoded content must be SVG;
            // GetProcessMapFile returns the same URI.
            string uri = app.CallVaultExtensionMethod("RensaZo.UI.GetProcessMapSVG", "0|1|3|1|0", 1);
            Assert.StartsWith("data:image/svg+xml;base64,", uri);
            Assert.StartsWith("<svg", Encoding.UTF8.GetString(Convert.FromBase64String(uri.Split(',')[1])));
            Assert.Equal(uri, app.CallVaultExtensionMethod("RensaZo.UI.GetProcessMapFile", "0|1|3|1|0", 1));
            // Contract B has no such file, so the result is an empty string.
            Assert.Equal("", app.CallVaultExtensionMethod("RensaZo.UI.GetProcessMapFile", "0|2|5|1|0", 1));
            // Keys use slashes instead of pipes; file 9 does not resolve, so it gives "#error#"
            // alongside the good entry.
            var files = app.Call("RensaZo.UI.GetMFObjectFiledataOfMultiple", "['0/1/3/1/0','0/1/3/9/0']");
            Assert.Equal(uri, (string)files["0/1/3/1/0"]);
            Assert.Equal("#error#", (string)files["0/1/3/9/0"]);
            // After each version of Contract A lists user 2 in VisibleTo, user 3 gets "#error#"
            // for a file user 1 read.
            foreach (var version in app.PermanentVault.ObjectVersions.Where(v => v.ObjVer.Type == 0 && v.ObjVer.ID == 1)) version.VisibleTo.Add(2);
            Assert.Equal("#error#", (string)app.Call("RensaZo.UI.GetMFObjectFiledataOfMultiple", "['0/1/3/1/0']", 3)["0/1/3/1/0"]);
        }

        [Fact]
        public void ValueListItemsAndGroupMembers()
        {
            var app = Host.Start();
            // Lists are keyed by value list ID, and items keep the order given by the vault.
            var lists = app.Call("RensaZo.UI.VLOP.ValueListItemsOfMultiple", "[102,8]");
            Assert.Equal(new[] { "High", "Normal", "Low" }, lists["102"].Select(i => (string)i["Name"]));
            Assert.All(lists["8"], s => Assert.Equal(1, (int)s["OwnerID"]));
            // Members are looked up by group GUID; a GUID that matches no group sets the error
            // flag.
            Assert.Equal(new[] { 1, 2, 3 }, app.Call("RensaZo.UI.USR.UsersOfGroup", "{guid:'{00000000-0000-0000-0000-000000001F41}'}")["users"].Values<int>());
            Assert.Equal(new[] { 2 }, app.Call("RensaZo.UI.USR.UsersOfGroup", "{guid:'{00000000-0000-0000-0000-000000001F43}'}")["users"].Values<int>());
            Assert.True((bool)app.Call("RensaZo.UI.USR.UsersOfGroup", "{guid:'{00000000-0000-0000-0000-000000000000}'}")["error"]);
        }
    }
}
