/*
 * Seeds a vault's system named-value namespace with placeholder entries from a JSON resource file,
 * but only while that namespace is still empty. Initialize passes the fixed namespace and file
 * path to Prefill. Prefill loads the namespace, parses the file into a PlaceholderStorePrefill,
 * and stores each entry as JSON under its name. It then writes the whole set back in one call.
 */
using System.Collections.Generic;
using System.IO;
using MFilesAPI;
using Newtonsoft.Json;

namespace RensaZo
{
    public class PlaceholderStorePrefill
    {
        /// <summary>
        /// Filled by JsonConvert.PopulateObject from the file's "entries" array; a file without
        /// that array leaves the list empty.
        /// </summary>
        public List<PlaceholderPrefillEntry> entries = new List<PlaceholderPrefillEntry>();
    }

    public class PlaceholderPrefillEntry
    {
        public string name;
        public string placeholder;
    }

    /// <summary>
    /// Class to manage the placeholder store in which load-on-demand placeholders are stored.
    /// </summary>

    static class PlaceholderStoreManager
    {
        static readonly string PLACEHOLDER_PREFILL = Path.Combine(System.AppContext.BaseDirectory, "resource", "placeholderstore.json");
        const string PLACEHOLDER_NSPACE = "RensaZo-PlaceholderStore";

        public static void Initialize(Vault vault)
        {
            Prefill(vault, PLACEHOLDER_NSPACE, PLACEHOLDER_PREFILL);
        }

        private static void Prefill(Vault vault, string nspace, string filepath)
        {
            NamedValues storeContent = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemNamedValueStorageNamespace, nspace);
            // Only an empty namespace is seeded; once any name exists, entries added to the file
            // later never reach the vault.
            if (storeContent.Names.Count == 0L)
            {
                PlaceholderStorePrefill prefill = ReadPrefillFile(filepath);
                if (prefill != null)
                {
                    for (int i = 0; i < prefill.entries.Count; i++)
                    {
                        // Each value is the whole entry serialized, name included; if the file
                        // repeats a name, the last entry wins.
                        storeContent[prefill.entries[i].name] = JsonConvert.SerializeObject(prefill.entries[i]);
                    }
                    vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFSystemNamedValueStorageNamespace, nspace, storeContent);
                }
            }
        }

        private static PlaceholderStorePrefill ReadPrefillFile(string filepath)
        {
            // File.ReadAllText throws if the file is missing or unreadable, and the exception
            // propagates out of Initialize.
            string json = File.ReadAllText(filepath);
            PlaceholderStorePrefill prefill = new PlaceholderStorePrefill();
            JsonConvert.PopulateObject(json, prefill);
            return prefill;
        }
    }
}
