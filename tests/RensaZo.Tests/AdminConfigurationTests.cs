/*
 * Tests the admin path for configuration. Each test reads the default configuration.json from the
 * output folder and edits it through a delegate. It then saves it through the first admin
 * configuration node and runs the due tasks, so the task queued by the save applies its vault
 * changes. Save returns only the validation messages, so an empty array means the configuration
 * was accepted. Results are read back from the permanent vault by alias, view name and named
 * value, where an alias lookup of -1 means the item is gone.
 */
using System;
using System.IO;
using System.Linq;
using MFilesAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RensaZo.Tests
{
    // Saving a configuration through the admin node, as M-Files Admin does, then running the queued task.
    public class AdminConfigurationTests
    {
        /// <summary>
        /// Reads the file again on every call, so an edit made for one test never carries into
        /// another; the delegate changes the parsed object before it is returned.
        /// </summary>
        private static JObject Configuration(Action<JObject> change)
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "configuration.json")));
            change(config);
            return config;
        }

        private static string[] Save(VaultApplication app, JObject config)
        {
            // ToArray takes the messages before RunDueTasks runs, so the findings describe only
            // the validation of the saved text.
            var findings = app.AdminConfigurations.Nodes[0].SaveConfiguration(config.ToString()).Select(f => f.Message).ToArray();
            // Saving only queues the work; without running due tasks here, none of the types,
            // views or rule sets the tests look for would exist yet.
            app.RunDueTasks(DateTime.Now);
            return findings;
        }

        /// <summary>
        /// Gives -1 for an alias the vault does not know, which the tests use as proof that a type
        /// was removed.
        /// </summary>
        private static int TypeByAlias(Vault vault, string alias) => vault.ObjectTypeOperations.GetObjectTypeIDByAlias(alias);

        [Fact]
        public void DashboardShowsTheApplication()
        {
            string html = Host.Start().AdminConfigurations.Nodes[0].GetDashboard();
            Assert.Contains("M-Files Process Maps is a document vault application", html);
            Assert.Contains("url(data:image/png;base64,", html);
            Assert.Contains("href='https://github.com/jquery/jquery-ui/blob/master/LICENSE.txt'", html);
        }

        [Fact]
        public void ConfigurationMissingAMethodSymbolIsRefused()
        {
            var app = Host.Start();
            // Index 0 of Symbols is the 'Task' entry, so its removal yields exactly that one
            // finding; the refused save must leave the running configuration at its four symbols
            // and must queue no task.
            var findings = Save(app, Configuration(c => ((JArray)c["BPMNCollaboration"]["Mappings"]["Symbols"]).RemoveAt(0)));
            Assert.Equal(new[] { "The Symbol 'Task' is missing" }, findings);
            Assert.Equal(4, app.Configuration.BPMNCollaboration.Mappings.Symbols.Count);
            Assert.Empty(app.TaskManager.Tasks);
        }

        [Fact]
        public void ProcessDefaultsCreateAndRemoveWhatTheyAskFor()
        {
            var app = Host.Start();
            var vault = app.PermanentVault;
            // An unchanged default configuration gives no findings and exactly one task, which
            // must be completed once the due tasks have run.
            Assert.Empty(Save(app, Configuration(c => { })));
            Assert.Equal(MFTaskState.MFTaskStateCompleted, app.TaskManager.Tasks.Single().State);
            int chance = TypeByAlias(vault, "RensaZo.Chance");
            Assert.True(chance > 0);
            var root = vault.Views.Single(v => v.Name == "Process Map Objects");
            Assert.Contains(vault.Views, v => v.Name == "All Chances" && v.Parent == root.ID);
            Assert.True(vault.PropertyDefOperations.GetPropertyDefIDByAlias("RensaZo.Section.Gen.Description") > 0);
            var rules = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFConfigurationValue, "M-Files.Core.MetadataCard.Configuration.RuleSets");
            Assert.Contains("RensaZo.Section.Gen", rules["v2"].ToString());

            // Objects is replaced by an object that names only Chance, as disabled; Chance and its
            // view go away while Risk, which is not named, stays.
            Save(app, Configuration(c => c["ProcessDefaults"]["Objects"] = JObject.Parse("{Chance:{Enabled:false}}")));
            Assert.Equal(-1, TypeByAlias(vault, "RensaZo.Chance"));
            Assert.DoesNotContain(vault.Views, v => v.Name == "All Chances");
            Assert.True(TypeByAlias(vault, "RensaZo.Risk") > 0);

            // Switching ProcessDefaults off as a whole removes the remaining types and the section
            // properties as well.
            Save(app, Configuration(c => c["ProcessDefaults"]["Enabled"] = false));
            Assert.Equal(-1, TypeByAlias(vault, "RensaZo.Risk"));
            Assert.Equal(-1, vault.PropertyDefOperations.GetPropertyDefIDByAlias("RensaZo.Section.Gen.Description"));
        }

        [Fact]
        public void SectionNamesWithQuotesReachTheMetadataCard()
        {
            var app = Host.Start();
            Save(app, Configuration(c => { }));
            // Starts from the running configuration serialized back to JSON, so one object can be
            // edited and saved on each pass of the loop.
            var config = JObject.FromObject(app.Configuration);
            var section = config["ProcessMetadata"]["Sections"][0];
            // The apostrophe in the acronym becomes part of the rule name, so the lookups below
            // also check single quotes alongside the double quotes in the first name.
            section["Acronym"] = "Gen's";
            // The second, plain name checks that saving again replaces the earlier quoted title
            // instead of keeping it.
            foreach (string name in new[] { "General \"main\"", "Main" })
            {
                section["Name"] = name;
                Save(app, config);
                var rules = app.PermanentVault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFConfigurationValue, "M-Files.Core.MetadataCard.Configuration.RuleSets");
                // The v2 rule set is searched at any depth for the sub-rule named after the
                // section; its first group title must match the name character for character.
                var v2 = JToken.Parse(rules["v2"].ToString()).SelectTokens("$..SubRules[*]").Single(r => (string)r["Name"] == "RensaZo.Section.Gen's");
                Assert.Equal(name, (string)v2["Behavior"]["Groups"][0]["Title"]);
                var primary = JToken.Parse(rules["primary"].ToString()).SelectTokens("$..rules.*").Single(r => (string)r["name"] == "RensaZo.Section.Gen's");
                // In the primary rule set the behavior is itself a JSON string, so it is parsed a
                // second time; the quotes must survive both levels of escaping.
                Assert.Equal(name, (string)JToken.Parse((string)primary["behavior"])["Groups"]["RensaZo.Section.Gen's"]["Title"]);
            }
        }

        [Fact]
        public void PredefinedObjectTypeIsUsedInsteadOfANewOne()
        {
            var app = Host.Start();
            var vault = app.PermanentVault;
            // Maps Organization to the existing object type 101: no RensaZo.Organization type is
            // made, its view is still created, and Person is still created as usual.
            Save(app, Configuration(c => c["ProcessDefaults"]["Objects"] = JObject.Parse("{Organization:{PredefinedObject:101}}")));
            Assert.Equal(-1, TypeByAlias(vault, "RensaZo.Organization"));
            Assert.Contains(vault.Views, v => v.Name == "All Customers");
            Assert.True(TypeByAlias(vault, "RensaZo.Person") > 0);
        }

        [Fact]
        public void UpdateConfigurationSavesTheClientsConfiguration()
        {
            var app = Host.Start();
            // UpdateConfiguration returns an empty string on success and text starting with
            // "error:" for unparsable input; the failed second call must not overwrite the color
            // saved by the first.
            Assert.Equal("", app.CallVaultExtensionMethod("RensaZo.UI.UpdateConfiguration", Configuration(c => c["UserInterface"]["HighlightColor"] = "#123456").ToString(), 1));
            Assert.StartsWith("error:", app.CallVaultExtensionMethod("RensaZo.UI.UpdateConfiguration", "not json", 1));
            Assert.Equal("#123456", app.ConfManager.Load(app.PermanentVault).UserInterface.HighlightColor);
            // A second application started on the same vault reads the color, which shows the
            // value was stored in the vault and not only held in memory.
            Assert.Equal("#123456", Host.Start(app.PermanentVault).Configuration.UserInterface.HighlightColor);
        }
    }
}
