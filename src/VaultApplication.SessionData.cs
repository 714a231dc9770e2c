/*
 * Builds one JSON string of session data for the caller: the license state, object type and class
 * data, and the calling user's roles and group IDs. A single dynamic JObject is filled section by
 * section, with parts of it handed to ObjectTypeManager helpers, and is then serialized as the
 * return value. If any step throws, filling stops, the error is logged, and whatever was filled so
 * far is still returned.
 */
using MFiles.VAF;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Configuration.Domain.Dashboards;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Extensions;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using System;
using System.Runtime.CompilerServices;

namespace RensaZo
{
	/// <summary>
	/// Vault application framework event handler class. Used to register event handlers.
	/// </summary>
	public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
	{
		/// <summary>
		/// Registered under this name as a vault extension method that needs no vault access, so
		/// any logged-in caller can invoke it.
		/// </summary>
		[VaultExtensionMethod("RensaZo.UI.ModuleSessionData", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
		private string RensaZo_ModuleSessionData(EventHandlerEnvironment env)
		{
			Vault vault = PermanentVault;
			// Being dynamic, this JObject gains JSON properties by plain assignment, such as
			// obj.License.State.
			dynamic obj = new JObject();

			try
			{
				#region Vault's PM license
				// The Vault's PM license + some logic
				obj.License = new JObject();

				// The state is a string code, not a number: valid gives "0", expired "-1", not
				// installed "-2", and any other status "-3". Every non-zero state also carries a
				// Message.
				switch (License.LicenseStatus)
				{
					case MFApplicationLicenseStatus.MFApplicationLicenseStatusValid:
						obj.License.State = "0";
						break;
					case MFApplicationLicenseStatus.MFApplicationLicenseStatusExpired:
						obj.License.State = "-1";
						obj.License.Message = string.Format("Your M-Files Process Maps license is invalid! Please contact your M-Files Partner to get a valid license code. {0}.", License.LicenseStatus);
						break;
					case MFApplicationLicenseStatus.MFApplicationLicenseStatusNotInstalled:
						obj.License.State = "-2";
						obj.License.Message = string.Format("You have no M-Files Process Maps license installed! Please contact your M-Files Partner to get one. {0}.", License.LicenseStatus);
						break;
					default:
						obj.License.State = "-3";
						obj.License.Message = string.Format("The M-Files Process Maps license is in an unexpected state: {0}.", License.LicenseStatus);
						break;
				}
				#endregion

				#region Vault's PM data

				// Append P Maps object type definitions
				obj.PMapClassData = new JObject();
				// Both sub-objects must exist before the next lines run, because the helpers
				// receive them directly.
				obj.PMapClassPropertyData = new JObject();
				ObjectTypeManager.AppendPMObjectType(vault, obj);
				ObjectTypeManager.AppendClassData(vault, obj.PMapClassData);
				ObjectTypeManager.AppendClassPropertyData(vault, obj.PMapClassPropertyData);

				#endregion

				#region Current user's roles
				// Roles and groups of the current user
				int userId = env.CurrentUserID;

				// User account of the current login account 
				LoginAccount loginAccount = vault.UserOperations.GetLoginAccountOfUser(userId);
				UserAccount userAccount = vault.UserOperations.GetUserAccount(userId);


				// These false defaults stay in the JSON if reading a role throws partway through
				// the assignments below.
				obj.UserRoles = new JObject();
				obj.UserRoles.serverSystemAdmin = false;
				obj.UserRoles.vaultFullControl = false;
				obj.UserRoles.vaultManageWorkflows = false;
				obj.UserRoles.vaultManageCommonViews = false;

				obj.UserRoles.serverSystemAdmin = (loginAccount.ServerRoles & MFLoginServerRole.MFLoginServerRoleSystemAdministrator) != 0;
				obj.UserRoles.vaultFullControl = (userAccount.VaultRoles & MFUserAccountVaultRole.MFUserAccountVaultRoleFullControl) != 0;
				obj.UserRoles.vaultManageWorkflows = (userAccount.VaultRoles & MFUserAccountVaultRole.MFUserAccountVaultRoleManageWorkflows) != 0;
				obj.UserRoles.vaultManageCommonViews = (userAccount.VaultRoles & MFUserAccountVaultRole.MFUserAccountVaultRoleManageCommonViews) != 0;

				var groupIds = vault.UserGroupOperations.GetGroupsOfUserOrGroup(userId, false);

				var arrUserGroups = new JArray();
				// The groups collection from the M-Files API is 1-based, so the loop runs from 1
				// to Count inclusive.
				for (int i = 1; i <= groupIds.Count; i++)
				{
					arrUserGroups.Add(groupIds[i].ID);
				}

				obj.UserGroups = arrUserGroups;

				#endregion
			}
			catch (Exception e)
			{
				// The error is only logged and not rethrown, so the caller receives a partial JSON
				// object instead of an error.
				Logger.Error(e);
			}

			return JsonConvert.SerializeObject(obj);
		}
	}
}
