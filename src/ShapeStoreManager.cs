/*
 * Merges shape definitions from five JSON resource files into five vault named-value namespaces,
 * one file per namespace. For each pair, Prefill loads the stored values and reads the file, and
 * ReadPrefillFile gives any entry without a version a default one. Names missing from the vault
 * are added. A stored entry is replaced only when the file's version is higher. The whole
 * namespace is then written back. Unlike the placeholder store, this runs on every Initialize, so
 * newer resource files replace older stored shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MFilesAPI;
using Newtonsoft.Json;
using VersionNumber = System.Version;

namespace RensaZo
{
    public class ShapeStorePrefill
    {
        public List<PrefillEntry> entries = new List<PrefillEntry>();
    }

    public class PrefillEntry
    {
        public string name;
        public string version;
        public string definition;
        public string icon;
        public List<PrefillImage> images;
    }

    public class PrefillImage
    {
        public string key;
        public string data;
    }

    /// <summary>
    /// Class to manage the shape store in which shapes and images are stored.
    /// </summary>

    static class ShapeStoreManager
    {
        static readonly string BPMNCOLLABORATION_PREFILL = Path.Combine(AppContext.BaseDirectory, "resource", "shapestore-bpmncollaboration.json");
        const string BPMNCOLLABORATION_NSPACE = "RensaZo-ShapeStore-BPMNCollaboration";
        static readonly string EPCDIAGRAM_PREFILL = Path.Combine(AppContext.BaseDirectory, "resource", "shapestore-epcdiagram.json");
        const string EPCDIAGRAM_NSPACE = "RensaZo-ShapeStore-EPCDiagram";
        static readonly string FLOWCHART_PREFILL = Path.Combine(AppContext.BaseDirectory, "resource", "shapestore-flowchart.json");
        const string FLOWCHART_NSPACE = "RensaZo-ShapeStore-FLOWChart";
        static readonly string PORTFOLIO_PREFILL = Path.Combine(AppContext.BaseDirectory, "resource", "shapestore-portfolio.json");
        const string PORTFOLIO_NSPACE = "RensaZo-ShapeStore-Portfolio";
        static readonly string FREESHAPES_PREFILL = Path.Combine(AppContext.BaseDirectory, "resource", "shapestore-independent.json");
        const string FREESHAPES_NSPACE = "RensaZo-ShapeStore-FreeShapes";

        /// <summary>
        /// The calls run in sequence, and nothing here catches exceptions; if one file is missing
        /// or has bad JSON, the exception stops the namespaces after it from being prefilled.
        /// </summary>
        public static void Initialize(Vault vault)
        {
            Prefill(vault, BPMNCOLLABORATION_NSPACE, BPMNCOLLABORATION_PREFILL);
            Prefill(vault, EPCDIAGRAM_NSPACE, EPCDIAGRAM_PREFILL);
            Prefill(vault, FLOWCHART_NSPACE, FLOWCHART_PREFILL);
            Prefill(vault, PORTFOLIO_NSPACE, PORTFOLIO_PREFILL);
            Prefill(vault, FREESHAPES_NSPACE, FREESHAPES_PREFILL);
        }

        private static void Prefill(Vault vault, string nspace, string filepath)
        {
            NamedValues storeContent = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemNamedValueStorageNamespace, nspace);
            ShapeStorePrefill prefill = ReadPrefillFile(filepath);
            if (prefill != null)
            {
                for (int i = 0; i < prefill.entries.Count; i++)
                {
                    if (storeContent.Contains(prefill.entries[i].name) == false)
                    {
                        storeContent[prefill.entries[i].name] = JsonConvert.SerializeObject(prefill.entries[i]);
                    }
                    else
                    {
                        PrefillEntry entry = new PrefillEntry();
                        // The stored JSON is parsed back into a PrefillEntry so its version can be
                        // read; values stored without a version get the default first, so the
                        // comparison below has a string to parse.
                        JsonConvert.PopulateObject((string)storeContent[prefill.entries[i].name], entry);
                        checkVersionNumber(entry);
                        VersionNumber newVersion = new VersionNumber(prefill.entries[i].version);
                        VersionNumber existingVersion = new VersionNumber(entry.version);
                        if (newVersion > existingVersion)
                        { 
                            storeContent[prefill.entries[i].name] = JsonConvert.SerializeObject(prefill.entries[i]);
                        }
                    }
                }
                // Everything is written back, even when no entry was added or replaced.
                vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFSystemNamedValueStorageNamespace, nspace, storeContent);
            }
        }

        private static ShapeStorePrefill ReadPrefillFile(string filepath)
        {
            string json = File.ReadAllText(filepath);
            ShapeStorePrefill prefill = new ShapeStorePrefill();
            JsonConvert.PopulateObject(json, prefill);
            for (int i = 0; i < prefill.entries.Count; i++)
            {
                // Filling the default here lets file entries be compared, and newly added entries
                // are stored with an explicit version.
                checkVersionNumber(prefill.entries[i]);
            }
            return prefill;
        }

        private static void checkVersionNumber(PrefillEntry entry)
        {
            // Only null counts as a missing version; any other string, an empty one included, is
            // passed to the Version constructor as it is.
            if (entry.version == null)
            {
                entry.version = "1.9.5.14"; //version for ShapeStore objects before prefilling was introduced
            }
        }
    }

}
