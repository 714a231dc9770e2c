/*
 * Drives the view and search entry points of the VaultApplication from Host.Start. Each call names
 * the entry point as a string, passes JSON text and reads fields off the returned JToken. Each
 * test starts its own host and makes its own additions through PermanentVault, so later calls in
 * that test see them. The optional third argument to Call is a user number; the permission
 * assertions compare results across users.
 */
using System.Linq;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RensaZo.Tests
{
    // Sample vault: view 1 "Documents by customer" (level: Customer), view 2 "Contracts by priority" under view 1
    // (levels: Priority, Approved), view 3 "Documents by due date". Contract B is visible to alice (2) only.
    public class ViewJobTests
    {
        /// <summary>
        /// Keeps the server's order, so equality assertions also check sorting. An empty Entries
        /// array gives an empty array, which Assert.Empty relies on.
        /// </summary>
        private static string[] Names(JToken result) => result["Entries"].Select(e => (string)e["Name"]).ToArray();

        /// <summary>
        /// Json.NET accepts the relaxed JSON used here (unquoted names, single quotes). Members
        /// left out of the text stay at their defaults.
        /// </summary>
        private static void AddView(VaultApplication app, string json) => app.PermanentVault.Views.Add(JsonConvert.DeserializeObject<View>(json));

        [Fact]
        public void ViewsListsEveryViewWithLevelsAndLocation()
        {
            var app = Host.Start();
            var views = app.Call("RensaZo.UI.VOP.Views", "")["Views"];
            // The count must match the vault's own collection, so sub-views are listed too, not
            // just top-level ones.
            Assert.Equal(app.PermanentVault.Views.Count, views.Count());
            var sub = views.Single(v => (string)v["Name"] == "Contracts by priority");
            Assert.Equal(1, (int)sub["Parent"]);
            // Levels come back in view order, each exposing the property definition its expression
            // groups by.
            Assert.Equal(new[] { 1002, 1004 }, sub["Levels"].Select(l => (int)l["Expression"]["DataPropertyValuePropertyDef"]));
            Assert.False((bool)sub["ViewLocation"]["Overlapping"]);

            AddView(app, "{ID:20,Name:'Over customers',ViewLocation:{Overlapping:true,OverlappedFolder:{DataType:10,Value:[{Item:1}]}}}");
            var over = app.Call("RensaZo.UI.VOP.Views", "")["Views"].Single(v => (string)v["Name"] == "Over customers");
            // The input writes the lookup as Value:{Item:1}, but the result reshapes it to
            // Value.ItemID.
            Assert.Equal(1, (int)over["ViewLocation"]["OverlappedFolder"]["Value"]["ItemID"]);
        }

        [Fact]
        public void ViewContentDataReturnsTheObjectsOfTheFolder()
        {
            var app = Host.Start();
            // Level 0 applies no folder value, so every object the view holds is returned.
            Assert.Equal(new[] { "Contract A", "Contract B", "Process map notes" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:1,Level:0,maxResults:0}")));
            // PropValues is keyed by level index as a string; level 0 with value 1 narrows to one
            // object.
            Assert.Equal(new[] { "Contract A" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:1,Level:1,PropValues:{'0':{PDefID:1001,Value:1}},maxResults:0}")));
            // The literal 'empty' selects objects that have no value for that property.
            Assert.Equal(new[] { "Process map notes" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:1,Level:1,PropValues:{'0':{PDefID:1001,Value:'empty'}},maxResults:0}")));
            // An unknown view ID yields an empty Entries array rather than an error.
            Assert.Empty(Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:999,Level:0,maxResults:0}")));
            AddView(app, "{ID:20,Name:'By extension',Levels:[{Expression:{DataStatusValueType:11}}]}");
            // Status-based levels use StatusValues instead of PropValues, with Type matching the
            // level's DataStatusValueType.
            Assert.Equal(new[] { "Contract A" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:20,Level:1,StatusValues:{'0':{Type:11,Value:'svg'}},maxResults:0}")));
            AddView(app, "{ID:21,Name:'By object type',Levels:[{Expression:{DataStatusValueType:1}}]}");
            Assert.Empty(Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:21,Level:1,StatusValues:{'0':{Type:1,Value:'empty'}},maxResults:0}")));
        }

        [Fact]
        public void SubViewAddsTheParentConditionsAndHidesWhatTheUserMayNotSee()
        {
            var app = Host.Start();
            const string input = "{View:2,Level:0,maxResults:0}";
            // The same request differs only by user: users 1 and 2 get both contracts, user 3
            // loses Contract B.
            Assert.Equal(new[] { "Contract A", "Contract B" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", input, 1)));
            Assert.Equal(new[] { "Contract A", "Contract B" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", input, 2)));
            Assert.Equal(new[] { "Contract A" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", input, 3)));
            // A lookup folder value may be given as a braced GUID string instead of a numeric ID.
            Assert.Equal(new[] { "Contract B" }, Names(app.Call("RensaZo.UI.VOP.ViewContentData", "{View:2,Level:1,PropValues:{'0':{PDefID:1002,Value:'{00000000-0000-0000-0000-000000001772}'}},maxResults:0}")));
        }

        [Fact]
        public void ViewContentCountCountsThePathFolder()
        {
            var app = Host.Start();
            // The path is a braced GUID followed by def:value segments; the result reports the
            // object count and the classes found.
            var result = app.Call("RensaZo.UI.VOP.ViewContentCount", "{path:'{00000000-0000-0000-0000-000000000FA1}_x/1001:2'}");
            Assert.Equal(1, (int)result["count"]);
            Assert.Contains(2, result["cls"].Values<int>());
            // A bare GUID with no segments counts 0.
            Assert.Equal(0, (int)app.Call("RensaZo.UI.VOP.ViewContentCount", "{path:'{00000000-0000-0000-0000-000000000999}'}")["count"]);
        }

        [Fact]
        public void FolderNameListingGroupsByTheNextLevel()
        {
            var app = Host.Start();
            var customers = app.Call("RensaZo.UI.VOP.FolderNameListing", "{View:1,Level:0}")["Entries"];
            // The no-value folder sorts first under its own display name, ahead of the named
            // items.
            Assert.Equal(new[] { "(no customer)", "Acme", "Globex" }, customers.Select(e => (string)e["Name"]));
            // IDs are 'empty' for the no-value folder and braced GUIDs for lookup items.
            Assert.Equal(new[] { "empty", "{00000000-0000-0000-0000-000000003AFD}", "{00000000-0000-0000-0000-000000003AFE}" }, customers.Select(e => (string)e["ID"]));
            var dates = app.Call("RensaZo.UI.VOP.FolderNameListing", "{View:3,Level:0}")["Entries"];
            // Date folder IDs carry no zero padding, as in 2027-1-15.
            Assert.Equal(new[] { "empty", "2026-12-31", "2027-1-15" }, dates.Select(e => (string)e["ID"]));
            var approved = app.Call("RensaZo.UI.VOP.FolderNameListing", "{View:2,Level:1,PropValues:{'0':{PDefID:1002,Value:2}}}")["Entries"];
            // A boolean level yields a folder whose ID is the JSON boolean itself.
            Assert.True((bool)approved.Single()["ID"]);
        }

        [Fact]
        public void ViewWebSearchURLCarriesTheViewConditions()
        {
            var app = Host.Start();
            string url = (string)app.Call("RensaZo.UI.VOP.ViewWebSearchURL", "{View:2,Level:0,Results:50}")["URL"];
            // limit comes from Results.
            Assert.StartsWith("_tempsearch?limit=50&0_d=false&1_o=0", url);
            // The view's conditions appear as pN=value pairs.
            Assert.Contains("p100=2", url);
            Assert.EndsWith("&resultsFromEachRepository=true&includeUnmanaged=true", url);

            app.PermanentVault.PropertyDefs.Add(JsonConvert.DeserializeObject<PropertyDefAdmin>("{PropertyDef:{ID:2000,Name:'Weight',DataType:3}}"));
            AddView(app, "{ID:20,Name:'By weight',Levels:[{Expression:{DataPropertyValuePropertyDef:2000}}]}");
            // A numeric value of 0 is still written out rather than dropped as empty.
            Assert.Contains("p2000=0&", (string)app.Call("RensaZo.UI.VOP.ViewWebSearchURL", "{View:20,Level:1,PropValues:{'0':{PDefID:2000,Value:'0'}},Results:50}")["URL"]);

            app.PermanentVault.PropertyDefs.Add(JsonConvert.DeserializeObject<PropertyDefAdmin>("{PropertyDef:{ID:2001,Name:'Size',DataType:11}}"));
            url = (string)app.Call("RensaZo.UI.VOP.ViewWebSearchURL", "{View:1,Level:0,Results:50,FilterProps:[{PDefID:0,Operator:13,Value:'Contr'}],GroupingDimensions:[{pdToken:'PDEF:2001:V:5000000000'}]}")["URL"];
            // Operator 13 renders as ^= after the property key.
            Assert.Contains("p0^=Contr&", url);
            // The grouping token's value 5000000000 passes through intact, beyond Int32 range.
            Assert.Contains("p2001=5000000000&", url);
            // A request without View reports error true instead of a URL.
            Assert.True((bool)app.Call("RensaZo.UI.VOP.ViewWebSearchURL", "{Results:50}")["error"]);
        }

        [Fact]
        public void SearchContentDataRunsTheClientConditions()
        {
            var app = Host.Start();
            // An equal condition on the priority property with lookup item 1 matches Contract A
            // alone.
            var high = app.Call("RensaZo.UI.SOP.SearchContentData", "{SearchConditions:[{conditionType:'equal',expression:{DataPropertyValuePropertyDef:1002},typedValue:{DataType:9,Value:{Item:1}}}],maxResults:0}");
            Assert.Equal(new[] { "Contract A" }, high["Entries"].Select(e => (string)e["Name"]));
            // % is a placeholder swapped for the maxResults value below.
            var contains = "{SearchConditions:[{conditionType:'contains',expression:{DataPropertyValuePropertyDef:0},typedValue:{DataType:1,Value:'contract'}}],maxResults:%}";
            Assert.Equal(2, (int)app.Call("RensaZo.UI.SOP.SearchContentData", contains.Replace("%", "0"))["Count"]);
            // maxResults 0 returns both matches, while 1 caps Count at one, so Count reflects the
            // capped result.
            Assert.Equal(1, (int)app.Call("RensaZo.UI.SOP.SearchContentData", contains.Replace("%", "1"))["Count"]);
            // User 3 gets only Contract A from the same contains search.
            Assert.Equal(new[] { "Contract A" }, app.Call("RensaZo.UI.SOP.SearchContentData", contains.Replace("%", "0"), 3)["Entries"].Select(e => (string)e["Name"]));
            // An empty condition list is rejected with an error flag.
            Assert.True((bool)app.Call("RensaZo.UI.SOP.SearchContentData", "{SearchConditions:[]}")["error"]);
        }
    }
}
