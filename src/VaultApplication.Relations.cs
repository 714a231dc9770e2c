using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Extensions;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RensaZo.Configuration;
using System;
using System.Collections.Generic;
using System.Web;

namespace RensaZo
{
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
	    /// <summary>
	    /// Input is "type|id|version|mode", where version -1 means latest. Output groups
	    /// non-deleted related objects by object type ID.
	    /// </summary>
	    [VaultExtensionMethod("RensaZo.UI.GetObjectRelationsData", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
	    public string GetObjectRelationsData(EventHandlerEnvironment env)
	    {
			string settings = "";
		    try
		    {
				string[] p = env.Input.Split('|');
				int objtype = int.Parse(p[0]);
				int objid = int.Parse(p[1]);
				int objversion = int.Parse(p[2]);
			    MFRelationshipsMode mode = (MFRelationshipsMode)(int.Parse(p[3]));
				ObjVer ov = new ObjVer { Type=objtype, ID=objid,Version=objversion};
			    if (objversion==-1)
			    {
				    // -1 is resolved to a real version before relationships are read.
				    ov=env.Vault.ObjectOperations.GetLatestObjVer(ov.ObjID, true, true);
				}
				ObjectVersions ovs = env.Vault.ObjectOperations.GetRelationships(ov, mode);
				Dictionary<int, RensaZo.Util.RelationsDataEntry> classCounts = new Dictionary<int, Util.RelationsDataEntry>();
				for (int i=1;i <= ovs.Count; i++)
			    {
				    ObjectVersion x = ovs[i];
					if (!x.Deleted)
					{
						// The object type is fetched once per type, and later members reuse the
						// entry.
						if (!(classCounts.TryGetValue(x.ObjVer.Type,out RensaZo.Util.RelationsDataEntry e)))
						{ classCounts[x.ObjVer.Type]=new Util.RelationsDataEntry(env.Vault.ObjectTypeOperations.GetObjectType(x.ObjVer.Type)); e = classCounts[x.ObjVer.Type]; }
						e.count++;
						e.objectVersions.Add(x);
					}
				}
			    settings = "{";
			    if (classCounts.Count > 0)
			    {
					foreach (KeyValuePair<int, RensaZo.Util.RelationsDataEntry> kv in classCounts)
					{
						// Names go through JsonConvert.ToString so quotes and backslashes are
						// escaped. Numeric parts are written as they are.
						settings += "\"" + kv.Key.ToString()+ "\":{\"nameSingular\":" + JsonConvert.ToString(kv.Value.type.NameSingular) + ",\"namePlural\":" + JsonConvert.ToString(kv.Value.type.NamePlural) + ",\"count\":"+ kv.Value.count.ToString()+ ",\"members\": [";
						for (int i=0;i<kv.Value.objectVersions.Count;i++)
						{
							ObjectVersion x = kv.Value.objectVersions[i];
							if (i>0)
							{ settings += ",";}
							settings += "{";
							settings += "\"name\":" + JsonConvert.ToString(x.Title);
							settings += ",\"id\":\"" + x.ObjVer.Type.ToString() + ":" + x.ObjVer.ID + ":" + x.ObjVer.Version+"\""; 
							// "latest" is looked up per member and differs from "id" when the
							// relation points at an older version.
							ObjVer nv = env.Vault.ObjectOperations.GetLatestObjVer(new ObjID { Type = x.ObjVer.Type, ID = x.ObjVer.ID}, false,false);
							settings += ",\"latest\":\"" + nv.Type.ToString() + ":" + nv.ID + ":" + nv.Version + "\"";
							settings += ",\"class\":\"" + x.Class.ToString() + "\"";
							settings += "}";
						}
						settings += "]},";
					}
								// Removes the comma after the last type. This only runs when a
								// type was written, so no relations gives "{}".
								settings = settings.Substring(0, settings.Length - 1);
				}
				settings += "}";
		    }
		    catch (Exception e)
		    {
				Logger.Error(e);
				// Any failure discards the partial text and returns only this flag.
				settings = "{\"error\":true}";
			}
			return settings;
		}
    }

}
