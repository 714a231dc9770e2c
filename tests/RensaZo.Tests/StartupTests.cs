/*
 * Tests what starting the application does to the sample vault. It must create the process map
 * object type with five classes and tie the process map properties to the workflow class. It must
 * also build a view folder with six child views and fill named value stores for methods,
 * placeholders, shapes and alias-to-GUID mappings. Other tests check that a UI package is
 * installed only when its zip is present, and that older home content tabs are moved to views. The
 * last test checks that a second start on a saved copy leaves types, classes, properties, views
 * and named values identical.
 */
using System.IO;
using System.Linq;
using MFilesAPI;
using Newtonsoft.Json;
using Xunit;

namespace RensaZo.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartCreatesProcessMapStructureViewsAndStores()
        {
            var vault = Host.SampleVault();
            var app = Host.Start(vault);

            int type = vault.ObjectTypeOperations.GetObjectTypeIDByAlias("M-Files.ProcessMaps.ObjType.ProcessMap");
            Assert.True(type > 0);
            var classes = vault.ClassOperations.GetObjectClassesAdmin(type).Cast<ObjectClassAdmin>().Select(c => c.Name).ToList();
            // The class names are checked in order, not only for presence.
            Assert.Equal(new[] { "BPMN Collaboration", "FLOW Chart", "EPC Diagram", "Portfolio", "Workflow" }, classes);
            var workflowClass = vault.ClassOperations.GetObjectClass(vault.ClassOperations.GetObjectClassIDByAlias("M-Files.ProcessMaps.ObjClass.Workflow"));
            foreach (var alias in new[] { "TabTitle", "TabFocus", "Workflow", "Priority", "Hidden" })
            {
                int pdef = vault.PropertyDefOperations.GetPropertyDefIDByAlias("M-Files.ProcessMaps.Property." + alias);
                Assert.Contains(workflowClass.AssociatedPropertyDefs.Cast<AssociatedPropertyDef>(), a => a.PropertyDef == pdef);
            }

            var root = vault.Views.Single(v => v.Name == "Process Map Objects");
            // The ID of the view created on this start is written back into the configuration as
            // MapObjectsView.
            Assert.Equal(root.ID, (int)app.Configuration.UserInterface.MapObjectsView);
            Assert.Equal(6, vault.Views.Count(v => v.HasParent && v.Parent == root.ID));

            var methods = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, "RensaZo");
            Assert.True(methods.Contains("config-bpmn-collaboration") && methods.Contains("config-shapes-basic"));
            // The placeholder store must hold exactly two entries.
            Assert.Equal(2, vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemNamedValueStorageNamespace, "RensaZo-PlaceholderStore").Count);
            Assert.True(vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemNamedValueStorageNamespace, "RensaZo-ShapeStore-FLOWChart").Contains("Box"));
            var aliases = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFConfigurationValue, "RensaZo-AliasToGUID");
            // The alias map stores the created type's GUID under "ObjectType".
            Assert.Contains(vault.ObjectTypeOperations.GetObjectType(type).GUID, aliases["ObjectType"].ToString());
            Assert.Equal(4, app.Configuration.BPMNCollaboration.Mappings.Symbols.Count);
        }

        [Fact]
        public void UserInterfacePackagesAreInstalledWhenPresent()
        {
            var vault = Host.SampleVault();
            Host.Start(vault);
            // Without resource/PMapsUI.zip in the output folder, nothing is installed.
            Assert.Empty(vault.InstalledApplications);

            string package = Path.Combine(System.AppContext.BaseDirectory, "resource", "PMapsUI.zip");
            // Only the presence of the file is needed; finally deletes it so later tests that
            // share the output folder again find no package.
            File.WriteAllText(package, "package");
            try
            {
                Host.Start(vault);
                Assert.Equal(new[] { "PMapsUI.zip" }, vault.InstalledApplications);
            }
            finally
            {
                File.Delete(package);
            }
        }

        [Fact]
        public void HomeContentTabsOfAnOlderConfigurationBecomeHomeViews()
        {
            var vault = Host.SampleVault();
            var values = new NamedValues();
            // Older shape: MFViewContentTabs under MapOverView, each with a ViewPath and Tabs, and
            // VisibleFor as a plain list of IDs.
            values["AdminConfiguration"] = "{UserInterface:{MapOverView:{MFViewContentTabs:[{ViewPath:'Root',Tabs:[{Name:'Map',CloseAfterViewNavigation:true,VisibleFor:[3]}]}]}}}";
            vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFAdminConfiguration, "MFiles.RensaZo.Configuration", values);
            var app = Host.Start(vault);

            // After the start, the stored configuration holds Views with the one tab;
            // ShowOnSelection is set although the old input lacked it, CloseAfterViewNavigation is
            // kept, and each VisibleFor ID becomes an object with an ID.
            var tab = app.ConfManager.Load(vault).UserInterface.MapOverView.Views.Single().Tabs.Single();
            Assert.True(tab.ShowOnSelection);
            Assert.True(tab.CloseAfterViewNavigation);
            Assert.Equal(3, tab.VisibleFor.Single().ID);
        }

        [Fact]
        public void SecondStartChangesNothing()
        {
            var vault = Host.SampleVault();
            Host.Start(vault);
            var path = Path.GetTempFileName();
            // Saving after the first start and loading the file gives a separate vault for the
            // second start to change.
            vault.Save(path);

            var again = Vault.Load(path);
            Host.Start(again);
            Assert.Equal(vault.ObjectTypes.Select(o => o.ObjectType.ID), again.ObjectTypes.Select(o => o.ObjectType.ID));
            Assert.Equal(vault.Classes.Select(c => c.ID + c.Name), again.Classes.Select(c => c.ID + c.Name));
            Assert.Equal(vault.PropertyDefs.Select(p => p.PropertyDef.ID), again.PropertyDefs.Select(p => p.PropertyDef.ID));
            Assert.Equal(vault.Views.Select(v => v.ID + v.Name), again.Views.Select(v => v.ID + v.Name));
            // The whole store is compared as serialized JSON, so any value that is rewritten or
            // added makes the test fail.
            Assert.Equal(JsonConvert.SerializeObject(vault.NamedValueStore), JsonConvert.SerializeObject(again.NamedValueStore));
        }
    }
}
