/*
 * Takes a JSON search request and runs an M-Files object search. Its condition lists become search
 * conditions, and the conditions are narrowed to what the current user may see unless that user is
 * an administrator. The matches are returned as a JSON summary. Both input lists are added to one
 * SearchConditions collection before the query runs. Any exception produces a response with an
 * error flag instead of a thrown error.
 */
using System;
using MFilesAPI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Extensions;
using MFiles.VAF.AppTasks;
using RensaZo.Util;
using RensaZo.Configuration;

namespace RensaZo
{
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        /// <summary>
        /// No vault access is required to call this, so any per-user narrowing of results happens
        /// inside the method.
        /// </summary>
        [VaultExtensionMethod("RensaZo.UI.SOP.SearchContentData", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string SOPSearchContentData(EventHandlerEnvironment env)
        {
            // The dynamic keyword bypasses compile checking.

            dynamic response = new JObject();
            try
            {
                Vault vault = this.PermanentVault;
                LoginAccount userLoginAccount = vault.UserOperations.GetLoginAccountOfUser(env.CurrentUserID);
                UserAccount userAccount = vault.UserOperations.GetUserAccount(env.CurrentUserID);

                dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>(env.Input);
                SearchConditions searchConditions = new SearchConditions();
                RensaZo.Util.MFSearchOps.SCJSListToSearchCondition(vault, searchConditions, jsonObj.SearchConditions);
                // Filter properties go into the same collection as the search conditions, so the
                // query uses the entries from both lists.
                RensaZo.Util.MFSearchOps.SCJSListToSearchCondition(vault, searchConditions, jsonObj.FilterProps);

                // Each bitwise test is zero when the flag is absent, so only users with neither
                // the full-control vault role nor the system-administrator server role get the
                // visibility condition.
                if ((userAccount.VaultRoles & MFUserAccountVaultRole.MFUserAccountVaultRoleFullControl) == 0 && (userLoginAccount.ServerRoles & MFLoginServerRole.MFLoginServerRoleSystemAdministrator) == 0)
                {
                    RensaZo.Util.MFSearchOps.UserVisibilityToQuery(vault, searchConditions, env.CurrentUserID);
                }

                // The search looks in all versions but returns the latest visible one, sorted,
                // with a 60-second timeout. A maxResults of zero or less is passed as 0.
                ObjectSearchResults searchResults = vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(
                        searchConditions,
                        MFSearchFlags.MFSearchFlagLookInAllVersions | MFSearchFlags.MFSearchFlagReturnLatestVisibleVersion,
                        true,
                        (int)jsonObj.maxResults > 0 ? (int)jsonObj.maxResults : 0,
                        60
                        );

                response.Count = searchResults.Count;
                response.Entries = new JArray();

                // The results collection is 1-based, so indexing runs from 1 through Count.
                for (int ri = 1; ri <= searchResults.Count; ri++)
                {
                    ObjectVersion objectVersion = searchResults[ri];

                    dynamic objResult = new JObject();
                    objResult.Name = objectVersion.Title;
                    // The ID joins type, ID and version, for example "0/123/4".
                    objResult.ID = objectVersion.ObjVer.Type + "/" + objectVersion.ObjVer.ID + "/" + objectVersion.ObjVer.Version;
                    objResult.Class = objectVersion.Class.ToString();
                    
                    
                    response.Entries.Add(objResult);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Count and Entries set before the failure stay in the response alongside the
                // flag.
                response.error = true;
            }

            //return json
            return JsonConvert.SerializeObject(response);

        }
    }
}
