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
			dynamic r = new JObject();
			try
			{

				var v = env.Vault;


				dynamic objs = JsonConvert.DeserializeObject<dynamic>(env.Input);

				for (int i = 0; i < objs.Count; i++)
				{
					string objGUID = (string)objs[i];
					var oGUID = objGUID.Split('/');
					try
					{
						var objid = v.ObjectOperations.GetObjIDByGUID(oGUID[0]);
						dynamic id = new JObject();
						dynamic objVer = new JObject();
						dynamic prez = new JObject();
						dynamic internalId = new JObject();
						dynamic ver = new JObject();

						internalId.internal_id = objid.ID;
						prez.type = objid.Type;
						prez.item_id = internalId;

						objVer.obj_id = prez;
						objVer.version = ver;

						if (oGUID[1] == "-1") ver.type = 1;
						else
							ver.type = 4;
						ver.internal_version = int.Parse(oGUID[1]);
						id.obj_ver = objVer;

						id.key = objid.Type.ToString() + "/" + objid.ID.ToString() + "/" + oGUID[1];

						r[objGUID] = id;
					}
					catch (Exception)
					{
						r[objGUID] = "#error#";
					}



				}


			}
			catch (Exception ex)
			{
				this.Logger.Error(ex);
			}
			return JsonConvert.SerializeObject(r);
		}

	}
}
