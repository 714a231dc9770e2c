/*
 * Exposes a vault extension method that takes JSON naming object versions plus a relationship
 * mode, and returns each version's non-deleted related objects grouped by object type. Each input
 * string is parsed into an ObjVer, its relationships are fetched and sorted into one
 * RelationsDataEntry per object type, and the groups are written out as JSON. Each member carries
 * its own version and its latest version. On any exception the error is logged and whatever JSON
 * was built so far is returned.
 */
using MFiles.VAF;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Extensions;
using MFilesAPI;
using RensaZo.Configuration;
using RensaZo.Util;
using System;
using System.Collections.Generic;

namespace RensaZo
{
    /// <summary>
    /// A class that defines an M-Files vault application, built using the Vault Application Framework.
    /// </summary>
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {

        [VaultExtensionMethod("RensaZo.UI.GetObjectRelationsDataOfMultiple",
            RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetObjectRelationsDataOfMultiple(EventHandlerEnvironment env)
        {
            // Created outside the try so that the catch block can still serialize the partial
            // result built before a failure.
            dynamic JSON = new Newtonsoft.Json.Linq.JObject();
            try
            {
                Vault vault = env.Vault;

                // Input is expected to hold an ObjVersions array of strings and a numeric Mode,
                // which is cast to MFRelationshipsMode below.
                dynamic LocalObjectsVersions = Newtonsoft.Json.JsonConvert.DeserializeObject(env.Input);
                JSON.Relations = new Newtonsoft.Json.Linq.JObject();

                for (int i = 0; i < LocalObjectsVersions.ObjVersions.Count; i++)
                {

                    // Each entry has the form type/id/version, so "0/123/4" gives Type 0, ID 123,
                    // Version 4; that original string becomes the key in the output.
                    string objVerString = (string)(LocalObjectsVersions.ObjVersions[i]);
                    // deserialize objVerString
                    // This will rightousely throw an exception if the objVerString is not in the correct format.
                    string[] objVerStringSplit = objVerString.Split('/');
                    ObjVer objVer = new ObjVerClass()
                    {
                        Type = int.Parse(objVerStringSplit[0]),
                        ID = int.Parse(objVerStringSplit[1]),
                        Version = int.Parse(objVerStringSplit[2])
                    };

                    // Retrieve all relations
                    ObjectVersions relations = vault.ObjectOperations.GetRelationships(
                        objVer,
                        (MFRelationshipsMode)LocalObjectsVersions.Mode
                        );

                    // Organize data
                    // Key: Object Type Id
                    Dictionary<int, RelationsDataEntry> relationsByType = new Dictionary<int, RelationsDataEntry>();
                    // The M-Files ObjectVersions collection is indexed from 1, so j runs from 1
                    // through Count inclusive.
                    for (int j = 1; j <= relations.Count; j++)
                    {
                        ObjectVersion ov = relations[j];
                        // Deleted related objects are skipped, so they count towards neither a
                        // group's count nor its members.
                        if (!ov.Deleted)
                        {
                            if (!relationsByType.ContainsKey(ov.ObjVer.Type))
                            {
                                // The object type is fetched only the first time that type id
                                // appears, and the result is reused for the names of every later
                                // member of that type.
                                relationsByType[ov.ObjVer.Type] = new RelationsDataEntry(vault.ObjectTypeOperations.GetObjectType(ov.ObjVer.Type));
                            }
                            // Count and the members list grow together, so count always equals the
                            // number of members written out.
                            relationsByType[ov.ObjVer.Type].count += 1;
                            relationsByType[ov.ObjVer.Type].objectVersions.Add(ov);
                        }
                    }

                    // Provide JSON
                    dynamic PerLocalObjectRelations = new Newtonsoft.Json.Linq.JObject();
                    // An input string that appears twice replaces its earlier entry, and an object
                    // with no non-deleted relations gets an empty object.
                    JSON.Relations[objVerString] = PerLocalObjectRelations;
                    foreach (var relationTypeKVP in relationsByType)
                    {
                        dynamic relationType = new Newtonsoft.Json.Linq.JObject();
                        // Groups are keyed by the object type id as a string, for example "0".
                        PerLocalObjectRelations[relationTypeKVP.Key.ToString()] = relationType;
                        relationType.nameSingular = relationTypeKVP.Value.type.NameSingular;
                        relationType.namePlural = relationTypeKVP.Value.type.NamePlural;
                        relationType.count = relationTypeKVP.Value.count;

                        relationType.members = new Newtonsoft.Json.Linq.JArray();
                        for (int k = 0; k < relationTypeKVP.Value.objectVersions.Count; k++)
                        {
                            ObjectVersion relationObjectOv = relationTypeKVP.Value.objectVersions[k];
                            // One extra vault call per member resolves the related object's newest
                            // version, independent of the version the relationship points to.
                            ObjVer relationObjectLatestObjVer = vault.ObjectOperations.GetLatestObjVer(
                                new ObjIDClass()
                                {
                                    Type = relationObjectOv.ObjVer.Type,
                                    ID = relationObjectOv.ObjVer.ID
                                },
                                false,
                                false);
                            dynamic relationObject = new Newtonsoft.Json.Linq.JObject();
                            relationObject.name = relationObjectOv.Title;
                            // Output ids use colons rather than the slashes of the input, for
                            // example "0:123:4".
                            relationObject.id = relationObjectOv.ObjVer.Type.ToString() +
                                ":" +
                                relationObjectOv.ObjVer.ID.ToString() +
                                ":" +
                                relationObjectOv.ObjVer.Version.ToString();

                            relationObject.latest = relationObjectLatestObjVer.Type.ToString() +
                                ":" +
                                relationObjectLatestObjVer.ID.ToString() +
                                ":" +
                                relationObjectLatestObjVer.Version.ToString();

                            // The indexer is used because class is a reserved word in C# and
                            // cannot follow the dot.
                            relationObject["class"] = relationObjectOv.Class;
                            relationType.members.Add(relationObject);
                        }
                    }
                }
                return Newtonsoft.Json.JsonConvert.SerializeObject(JSON);
            }
            catch (Exception e)
            {
                // The caller receives the JSON built so far, with no error field, so a failure
                // shows only as missing or incomplete entries.
                this.Logger.Error(e);
                return Newtonsoft.Json.JsonConvert.SerializeObject(JSON);
            }
        }



    }
}
