/*
 * Resolves a JSON array of "guid/version" strings into vault object-version descriptors, returned
 * as a JSON object keyed by each input string. A failing entry maps to "#error#"; a failure
 * outside the loop is logged, and whatever was collected is still returned.
 */
using MFiles.VAF.Extensions;
using MFiles.VAF.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using MFiles.VAF;
using System;
using MFiles.VAF.Common;


namespace RensaZo
{
	public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
	{
		[VaultExtensionMethod("RensaZo.UI.GetObjectVersionByGUIDOfMultiple", RequiredVaultAccess = MFilesAPI.MFVaultAccess.MFVaultAccessNone)]
		public string GetObjectVersionByGUIDOfMultiple(EventHandlerEnvironment env)
		{
			dynamic result = new JObject();
			try
			{

				var vault = env.Vault;


				dynamic objs = JsonConvert.DeserializeObject<dynamic>(env.Input);

				for (int i = 0; i < objs.Count; i++)
				{
					string objGUID = (string)objs[i];
					// An entry without a slash fails at the version index below and is caught per
					// entry.
					var guidAndVersion = objGUID.Split('/');
					try
					{
						var objid = vault.ObjectOperations.GetObjIDByGUID(guidAndVersion[0]);
						dynamic id = new JObject();
						dynamic objVer = new JObject();
						dynamic objectId = new JObject();
						dynamic internalId = new JObject();
						dynamic ver = new JObject();

						internalId.internal_id = objid.ID;
						objectId.type = objid.Type;
						objectId.item_id = internalId;

						objVer.obj_id = objectId;
						objVer.version = ver;

						// Version "-1" selects type 1 and any other number type 4; both still
						// parse into internal_version.
						if (guidAndVersion[1] == "-1") ver.type = 1;
						else
							ver.type = 4;
						ver.internal_version = int.Parse(guidAndVersion[1]);
						id.obj_ver = objVer;

						// For example, type 0, ID 12 and version "3" give "0/12/3".
						id.key = objid.Type.ToString() + "/" + objid.ID.ToString() + "/" + guidAndVersion[1];

						// Duplicate input strings overwrite the same key.
						result[objGUID] = id;
					}
					catch (Exception)
					{
						result[objGUID] = "#error#";
					}



				}


			}
			catch (Exception ex)
			{
				this.Logger.Error(ex);
			}
			return JsonConvert.SerializeObject(result);
		}

	}
}
