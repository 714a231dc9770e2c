/*
 * Loads the default method definition files from the resource folder into the vault's named value
 * storage, then builds or upgrades the admin configuration and rebuilds each method's symbol and
 * edge mappings. The mappings come from three inputs: the stored definition, a local mapping file,
 * and the current configuration. The configuration is saved through the configuration manager only
 * when some step reports a change. Validation, reading and writing of admin named values are also
 * exposed here.
 */
using Newtonsoft.Json;
using MFilesAPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using RensaZo.Util;

namespace RensaZo.Configuration
{
	static class ConfigProcessor
	{
		public const string NV_NSPACE_ADMIN     = "";
		/// <summary>
		/// Old namespace: when a configuration is passed in, PopulateConfiguration removes the
		/// entry named after the application from it.
		/// </summary>
		public const string NV_NSPACE_ADMIN_OLD = "M-Files.Configuration.SavedConfigurations";
		public const string NV_NSPACE_RENSAZO     = "RensaZo";

		/// <summary>
		/// All resource paths resolve under AppContext.BaseDirectory. Definition files are public
		/// and are copied into storage, while mapping files are private and are only read locally.
		/// </summary>
		public static readonly string BPMN_COLLABORATION_CONFIG = Path.Combine(AppContext.BaseDirectory, "resource", "config-bpmn-collaboration.json");
		private static readonly string BPMN_COLLABORATION_MAPPING = Path.Combine(AppContext.BaseDirectory, "resource", "config-bpmn-collaboration-mapping.json");

		public static readonly string FLOWCHART_CONFIG = Path.Combine(AppContext.BaseDirectory, "resource", "config-flowchart.json");
		private static readonly string FLOWCHART_MAPPING = Path.Combine(AppContext.BaseDirectory, "resource", "config-flowchart-mapping.json");

		public static readonly string EPCDIAGRAM_CONFIG = Path.Combine(AppContext.BaseDirectory, "resource", "config-epcdiagram.json");
		private static readonly string EPCDIAGRAM_MAPPING = Path.Combine(AppContext.BaseDirectory, "resource", "config-epcdiagram-mapping.json");

		public static readonly string PORTFOLIO_CONFIG = Path.Combine(AppContext.BaseDirectory, "resource", "config-portfolio.json");
		private static readonly string PORTFOLIO_MAPPING = Path.Combine(AppContext.BaseDirectory, "resource", "config-portfolio-mapping.json");

		public static readonly string WORKFLOW_CONFIG = Path.Combine(AppContext.BaseDirectory, "resource", "config-workflow.json");
		private static readonly string WORKFLOW_MAPPING = Path.Combine(AppContext.BaseDirectory, "resource", "config-workflow-mapping.json");

		private static readonly string SHAPES_BASIC_CONFIG = Path.Combine(AppContext.BaseDirectory, "resource", "config-shapes-basic.json");

		//use default config
		public static void PopulateConfiguration(  Vault vault
													, SecureConfigurationManager <RensaZoConfigurationV2> confmanager
													, RensaZoConfigurationV2 pmconfig
												)
		{
			//1. load default settings and store them to background storage
			//2. if missing create a default configuration and populate it

			//load default config files and store them to background storage

			Object bpmnCollaborationMethod = MFNamedValueOps.StoreFileToNamedValueStorage(vault, BPMN_COLLABORATION_CONFIG,NV_NSPACE_RENSAZO);
			// The returned objects are later treated as dynamic by MergeMethod, which reads their
			// Configuration.Symbols and Configuration.Edges.
			Object epcDiagramMethod = MFNamedValueOps.StoreFileToNamedValueStorage(vault, EPCDIAGRAM_CONFIG, NV_NSPACE_RENSAZO);
			Object flowChartMethod = MFNamedValueOps.StoreFileToNamedValueStorage(vault, FLOWCHART_CONFIG, NV_NSPACE_RENSAZO);
			Object portfolioMethod = MFNamedValueOps.StoreFileToNamedValueStorage(vault, PORTFOLIO_CONFIG, NV_NSPACE_RENSAZO);
			Object workflowMethod = MFNamedValueOps.StoreFileToNamedValueStorage(vault, WORKFLOW_CONFIG, NV_NSPACE_RENSAZO);
			MFNamedValueOps.StoreFileToNamedValueStorage(vault, SHAPES_BASIC_CONFIG, NV_NSPACE_RENSAZO);

			Boolean changed = false;

			// A configuration handed in by the caller is upgraded and always saved, even if
			// UpdateConfiguration found nothing to convert.
			if (pmconfig != null)
			{
				UpdateConfiguration(pmconfig);
				changed = true;

				//Delete old named values 
				var namedValueNames = new Strings();
				namedValueNames.Add(-1, ApplicationDefinition.Name);

				MFNamedValueOps.RemoveNamedValuesFromStorage(vault, namedValueNames, NV_NSPACE_ADMIN_OLD);
			}
			else
			{
				//load admin configuration
				pmconfig = GetConfigurationFromNamedValueStorage(vault, confmanager.Namespace, confmanager.Key);

				//no configuration found
				if (pmconfig == null)
				{
					// A fresh default configuration is marked changed so it gets persisted below.
					pmconfig = new RensaZoConfigurationV2();
					changed = true;
				}
				else
				{
					changed = UpdateConfiguration(pmconfig);
				}
			}

			// Using |= rather than || keeps every merge running, so all five methods are rebuilt
			// even after an earlier one reports a change.
			changed |= MergeMethod(bpmnCollaborationMethod, pmconfig.BPMNCollaboration, ReadMethodMappingFile(BPMN_COLLABORATION_MAPPING));
			changed |= MergeMethod(epcDiagramMethod, pmconfig.EPCDiagram, ReadMethodMappingFile(EPCDIAGRAM_MAPPING));
			changed |= MergeMethod(flowChartMethod, pmconfig.FLOWChart, ReadMethodMappingFile(FLOWCHART_MAPPING));
			changed |= MergeMethod(portfolioMethod, pmconfig.Portfolio, ReadMethodMappingFile(PORTFOLIO_MAPPING));
			changed |= MergeMethod(workflowMethod, pmconfig.Workflow, ReadMethodMappingFile(WORKFLOW_MAPPING));

			// Root view creation or repair also counts as a change needing a save.
			changed |= ViewManager.CheckRootView(vault,pmconfig);

			if (changed == true)
			{
				confmanager.Save(vault, JsonConvert.SerializeObject(pmconfig));
			}
		}

		/// <summary>
		/// Moves legacy MFViewContentTabs rows into Views, with every tab set to show on selection,
		/// then empties the legacy array. A second call therefore returns false. Example: 2 views
		/// and 3 legacy rows give 5 views and an empty legacy array.
		/// </summary>
		private static Boolean UpdateConfiguration(RensaZoConfigurationV2 pmconfig)
		{
			// UserInterface and MapOverView must be non-null here; only the tab array itself is
			// null-checked.
			var MFViewContentTabs = pmconfig.UserInterface.MapOverView.MFViewContentTabs;
			//is there something to convert?
			if (MFViewContentTabs != null && MFViewContentTabs.Length > 0)
			{
				List<HomeView> views = new List<HomeView>(pmconfig.UserInterface.MapOverView.Views);

				for (int i=0;i< MFViewContentTabs.Length;i++)
				{
					var row = MFViewContentTabs[i].Copy();

					//all tabs are selected
					for(int j=0;j<row.Tabs.Length;j++)
					{
						row.Tabs[j].ShowOnSelection = true; 
					}					

					views.Add(row);
				}

				pmconfig.UserInterface.MapOverView.Views = views.ToArray();
				// Clearing the legacy array is what stops the same rows being appended again on
				// the next start.
				pmconfig.UserInterface.MapOverView.MFViewContentTabs = new HomeView[0];
				
				return true; //updated configuration
			}

			//no update
			return false;
		}

		/// <summary>
		/// Replaces the configured symbol and edge lists with merged ones and reports whether
		/// either differs. SequenceEqual compares with Symbol's Equals, so what counts as a change
		/// depends on how Symbol defines equality.
		/// </summary>
		private static Boolean MergeMethod(dynamic configJson, MethodConfiguration configapp,MethodConfiguration configfile)
        {
			List<Symbol> symbols=MergeSymbols(configJson.Configuration.Symbols, configapp.Mappings.Symbols, configfile.Mappings.Symbols);
			List<Symbol> edges=MergeSymbols(configJson.Configuration.Edges, configapp.Mappings.Edges, configfile.Mappings.Edges);

			Boolean changed= !symbols.SequenceEqual(configapp.Mappings.Symbols) || !edges.SequenceEqual(configapp.Mappings.Edges);
			
			configapp.Mappings.Symbols = symbols;
			configapp.Mappings.Edges = edges;

			return changed;
		}

		/// <summary>
		/// Merge of Symbols or Edges from JSON, application and method-mapped file information.
		/// </summary>
		/// <param name="symbols">Symbols or Edges JSON object</param>
		/// <param name="symMerge">Merge with</param>
		/// <param name="symNew">New from</param>
		private static List<Symbol> MergeSymbols(dynamic symbols, List<Symbol> symMerge, List<Symbol> symNew)
        {
			// The output follows the definition list in order and membership: names found only in
			// the mapping file or the configuration are dropped.
			List<Symbol> symout = new List<Symbol>();

			// A missing definition list yields an empty list, which MergeMethod then assigns over
			// the configured mappings.
			if (symbols == null)
				return symout;

			foreach(var symbol in symbols)
            {
				// The base entry is the mapping file's own object when one exists, so later
				// merging edits that object in place.
				var sym = FindSymbolByName(symNew, symbol.Name);
				if (sym == null)
				{
					//new entry
					//use default settings
					sym = new Symbol();
					sym.Name = symbol.Name;
				}

				// Only ObjectTypes and ClassTypes are carried over from the configured entry; its
				// other fields are not. Example: file [A] and configured [A, B] give [A, B].
				var sym_edit = FindSymbolByName(symMerge, symbol.Name);
                if (sym_edit != null)
                {
					sym.ObjectTypes=MergeObjectTypes(sym.ObjectTypes, sym_edit.ObjectTypes);
					sym.ClassTypes=MergeClassTypes(sym.ClassTypes, sym_edit.ClassTypes);
                }

				symout.Add(sym);
			}

			return symout;
		}

		/// <summary>
		/// Union keeping all of a first, then the items of b whose Identifier is not yet present.
		/// Duplicates inside a are kept, and either list may be null.
		/// </summary>
		private static List<ObjectType> MergeObjectTypes(List<ObjectType> a, List<ObjectType> b)
		{
			List<ObjectType> merged = new List<ObjectType>();

			if (a == null && b==null)
			{
				return merged;
			}

			if(a!=null)
			merged.AddRange(a);
			
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					if (FindObjectType(merged, b[i])==false)
					{
						merged.Add(b[i]);
					}
				}
			}

			return merged;
		}

		/// <summary>
		/// Linear search by Identifier.Equals, so Identifier must be non-null on list entries.
		/// </summary>
		private static Boolean FindObjectType(List <ObjectType> idlist,ObjectType id)
		{
			for(int i=0;i<idlist.Count;i++)
				if (idlist[i].Identifier.Equals(id.Identifier))
					return true;

			return false;
		}

		/// <summary>
		/// Same union rule as MergeObjectTypes, applied to class types.
		/// </summary>
		private static List<ClassType> MergeClassTypes(List<ClassType> a, List<ClassType> b)
		{
			List<ClassType> merged = new List<ClassType>();

			if (a == null && b == null)
			{
				return merged;
			}

			if (a != null)
				merged.AddRange(a);

			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					if (FindClassType(merged, b[i]) == false)
					{
						merged.Add(b[i]);
					}
				}
			}

			return merged;
		}

		private static Boolean FindClassType(List<ClassType> idlist, ClassType id)
		{
			for (int i = 0; i < idlist.Count; i++)
				if (idlist[i].Identifier.Equals(id.Identifier))
					return true;

			return false;
		}

		/// <summary>
		/// Returns the first exact, case-sensitive name match. The list must be non-null, and every
		/// Name checked before a match must be non-null.
		/// </summary>
		private static Symbol FindSymbolByName(List<Symbol> symbols,string name)
		{
			for(int i=0;i<symbols.Count;i++)
            {
				if (symbols[i].Name.Equals(name))
					return symbols[i];
            }
			return null;
		}

		/// <summary>
		/// PopulateObject fills a new MethodConfiguration, so properties absent from the file keep
		/// their constructor defaults. A missing file throws from ReadAllText.
		/// </summary>
		private static MethodConfiguration ReadMethodMappingFile(string filepath)
		{
		   string contents = File.ReadAllText(filepath);

			MethodConfiguration mc = new MethodConfiguration();
			JsonConvert.PopulateObject(contents, mc);
			return mc;
		}

		/// <summary>
		/// Checks the symbol and edge mappings of each method against the method definitions.
		/// </summary>
		public static List<ValidationFinding> validate(RensaZoConfigurationV2 pmconfig)
		{
			// Findings from all five methods accumulate in one list, each checked against its
			// definition file read fresh from disk.
			List<ValidationFinding> found = new List<ValidationFinding>();
			VaultApplication.ValidateMethod(found, pmconfig.BPMNCollaboration, NewtJson.ReadJsonFromFile(BPMN_COLLABORATION_CONFIG));
			VaultApplication.ValidateMethod(found, pmconfig.FLOWChart, NewtJson.ReadJsonFromFile(FLOWCHART_CONFIG));
			VaultApplication.ValidateMethod(found, pmconfig.EPCDiagram, NewtJson.ReadJsonFromFile(EPCDIAGRAM_CONFIG));
			VaultApplication.ValidateMethod(found, pmconfig.Portfolio, NewtJson.ReadJsonFromFile(PORTFOLIO_CONFIG));
			VaultApplication.ValidateMethod(found, pmconfig.Workflow, NewtJson.ReadJsonFromFile(WORKFLOW_CONFIG));
			return found;
		}

		/// <summary>
		/// Returns null when the namespace holds no values at all. Otherwise, the value under key
		/// is deserialized as the configuration.
		/// </summary>
		public static RensaZoConfigurationV2 GetConfigurationFromNamedValueStorage(Vault vault,String nspace,String key)
		{
			var bkValue = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFAdminConfiguration, nspace);

			//not found
			if (bkValue == null || bkValue.Count == 0)
				return null;

			return JsonConvert.DeserializeObject<RensaZoConfigurationV2>(bkValue.get_Value(key).ToString());
		}

		public static void StoreContentToNamedValueStorage(Vault vault, String nspace, String key, String content)
		{
			// Reads the whole namespace, changes one key and writes it all back, so other keys in
			// the namespace are kept.
			var namedValue = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFAdminConfiguration, nspace);
			namedValue.set_Value(key, content);
			vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFAdminConfiguration, nspace, namedValue);
		}
	}
}
