/*
 * Handles a vault extension call that receives JSON with a slash-separated view path, turns that
 * path into search conditions, and replies with JSON holding the number of matching objects. Users
 * without the full-control vault role or the system-administrator server role also get visibility
 * conditions added before counting. Exceptions are logged rather than thrown, so the caller still
 * gets a JSON reply.
 */
using MFiles.VAF;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using RensaZo.Util;
using System;

namespace RensaZo
{
    public partial class VaultApplication
        : MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        #region VAULT EXTENSIONS

        [VaultExtensionMethod("RensaZo.UI.VOP.ViewContentCount", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string VOPViewContentCount(EventHandlerEnvironment env)
        {
            // A dynamic JObject lets properties be set by name; count starts at 0 so an unknown
            // view or an early failure still serializes with a count.
            dynamic countResult = new JObject();
            countResult.count = 0;
            try
            {
                //Get the login account so that we know what the highest priveleges to which this user has access are
                Vault vault = PermanentVault;
                LoginAccount loginAccount = vault.UserOperations.GetLoginAccountOfUser(env.CurrentUserID);
                UserAccount userAccount = vault.UserOperations.GetUserAccount(env.CurrentUserID);

                //Get the inputs from the JSON message
                dynamic jsonInput = JsonConvert.DeserializeObject<object>(env.Input);
                var ids = MFViewOps.IDDictionary(vault, env.CurrentUserID);
                var paths = ((string)jsonInput.path).Split('/');
                // The part of the first path segment before any underscore is used as the view
                // GUID, e.g. "abc_x/1/2" gives "abc".
                var viewSegments = paths[0].Split('_');
                var viewID = PermanentVault.ViewOperations.GetViewIDByGUID(viewSegments[0]);
                // A view absent from the dictionary built for this user leaves the count at 0.
                View view = ids.ContainsKey(viewID) ? ids[viewID] : null;
                if (view != null)
                {
                    SearchConditions conditions = new SearchConditions();
                    MFViewOps.ViewPathToQuery(vault, env.CurrentUserID, conditions, ids, view, paths);
                    // Having either role skips the visibility filter.
                    if ((userAccount.VaultRoles & MFUserAccountVaultRole.MFUserAccountVaultRoleFullControl) == 0 && (loginAccount.ServerRoles & MFLoginServerRole.MFLoginServerRoleSystemAdministrator) == 0)
                    {
                        MFSearchOps.UserVisibilityToQuery(vault, conditions, env.CurrentUserID);
                    }
                    countResult.count = vault.ObjectSearchOperations.GetObjectCountInSearch(conditions, MFSearchFlags.MFSearchFlagDisableRelevancyRanking | MFSearchFlags.MFSearchFlagReturnLatestVisibleVersion);
                    // Runs after the count is set, so its additions end up in the same reply.
                    MFSearchOps.CaptureConditionData(vault, conditions, countResult);
                }
            }
            catch (Exception x)
            {
                Logger.Error(x);
            }
            return JsonConvert.SerializeObject(countResult);
        }

        #endregion VAULT EXTENSIONS

    }
}
