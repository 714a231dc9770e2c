using System;
using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Common;
using MFiles.VAF.Extensions;
using MFilesAPI;
using RensaZo.Configuration;
using RensaZo.Util;

namespace RensaZo
{
    public partial class VaultApplication
        :
        MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        #region Vault Extension Methods

        /// <summary>
        /// A vault extension method that is exposed to clients and can be called using:
        /// POST /REST/vaultextensionmethods/RensaZo.UI.VOP.ViewContentData
        /// 
        /// Returns the objects contained in the requested view as JSON.
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        /// <remarks>Note: This method can be accessed by anyone, so sensitive information should be protected.</remarks>
        [
            VaultExtensionMethod(
            "RensaZo.UI.VOP.ViewContentData",
            RequiredVaultAccess = MFilesAPI.MFVaultAccess.MFVaultAccessNone)]
        public string VOPViewContentData(EventHandlerEnvironment env)
        {
            // Create container JSON Object for our result.
            dynamic VOPJsonResult = new JObject();

            // Create empty view array for results
            VOPJsonResult.Entries = new JArray();

            // On any failure the caller still gets JSON with Entries, never an exception.
            try
            {
                MFilesAPI.Vault vault = this.PermanentVault;

                // Both accounts are needed for the administrator check below: vault roles live on
                // the user account, server roles on the login account.
                MFilesAPI.LoginAccount loginAccount = vault.UserOperations.GetLoginAccountOfUser(env.CurrentUserID);
                MFilesAPI.UserAccount userAccount = vault.UserOperations.GetUserAccount(env.CurrentUserID);

                // We have the view ID we need to load up the contents of
                dynamic VOPRequest = JsonConvert.DeserializeObject<object>(env.Input);

                // Create dict of all accessible views
                // Dictionary contains views ID and view.
                Dictionary<int, MFilesAPI.View> userViewDict = MFViewOps.IDDictionary(vault, env.CurrentUserID);

                // Load up the view we need to query, only if the user has access to it.
                MFilesAPI.View view = userViewDict.ContainsKey((int)VOPRequest.View) ? userViewDict[(int)VOPRequest.View] : null;

                // Count is only set once the input has been read. An exception before this point
                // returns Entries alone, without Count.
                VOPJsonResult.Count = 0;
                VOPJsonResult.Entries = new JArray();

                // Only operate on views the user has access to.
                if (view != null)
                {
                    MFilesAPI.SearchConditions SCConditions = new MFilesAPI.SearchConditions();

                    // View and level conditions go in first, then the client's filter properties
                    // are appended to the same set.
                    MFViewOps.ViewAndLevelToQuery(
                        vault,
                        env.CurrentUserID,
                        SCConditions,
                        userViewDict,
                        view,
                        VOPRequest
                    );

                    MFSearchOps.SCJSListToSearchCondition(vault, SCConditions, VOPRequest.FilterProps);

                    // Skip visibility test if the user is an administrator.
                    if ((userAccount.VaultRoles & MFUserAccountVaultRole.MFUserAccountVaultRoleFullControl) == 0 &&
                        (loginAccount.ServerRoles & MFLoginServerRole.MFLoginServerRoleSystemAdministrator) == 0)
                    {
                        // Visibility conditions are added only for users lacking both vault full
                        // control and server system administrator.
                        MFSearchOps.UserVisibilityToQuery(vault, SCConditions, env.CurrentUserID);
                    }

                    // Run the search
                    MFilesAPI.ObjectSearchResults OSResults = vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(
                        SCConditions, // Search conditions
                        MFSearchFlags.MFSearchFlagLookInAllVersions | MFSearchFlags.MFSearchFlagReturnLatestVisibleVersion, // Search Flags
                        true, // Sort results
                        (int)VOPRequest.maxResults > 0 ? (int)VOPRequest.maxResults : 0, // 0 equals 200 by default.
                        60 // If SortResults = True, use this property to set MaxAcceptedValues. 0 equals 64 by default. -1 equals no maximum.
                    );

                    // Update our result count.
                    VOPJsonResult.Count = OSResults.Count;

                    // Loop through and create our results
                    for (int pos = 1; pos <= OSResults.Count; pos++)
                    {
                        // Search results are 1-based.
                        MFilesAPI.ObjectVersion objVer = OSResults[pos];
                        // Our Results
                        dynamic VOPResult = new JObject();

                        // Our working objects for abstraction
                        dynamic VOPResultObjVer = new JObject();
                        dynamic VOPResultObj = new JObject();
                        dynamic VOPResultObjItem = new JObject();
                        dynamic VOPResultObjType = new JObject();

                        // Construct our result object
                        VOPResultObj.item_id = VOPResultObjItem;
                        // Output nests as obj_ver { obj_id { type, item_id { internal_id } },
                        // version { type, internal_version } }.
                        VOPResultObjVer.obj_id = VOPResultObj;
                        VOPResultObjVer.version = VOPResultObjType;

                        VOPResultObj.type = objVer.ObjVer.Type;
                        VOPResultObjItem.internal_id = objVer.ObjVer.ID;

                        // A version of -1 is tagged type 1, any concrete version number type 4.
                        if (objVer.ObjVer.Version == -1)
                        {
                            VOPResultObjType.type = 1;
                        }
                        else
                        {
                            VOPResultObjType.type = 4;
                        }

                        VOPResultObjType.internal_version = objVer.ObjVer.Version;

                        // Title, ID and class are each written under two key spellings. Keep both
                        // in step, since clients may read either.
                        VOPResult.Name = objVer.Title;
                        VOPResult.name = objVer.Title;

                        // Format is type/id/version. For example, type 0, ID 123, version 5 gives
                        // "0/123/5".
                        VOPResult.ID = objVer.ObjVer.Type.ToString() + "/" + objVer.ObjVer.ID.ToString() + "/" + objVer.ObjVer.Version.ToString();
                        VOPResult.id = objVer.ObjVer.Type.ToString() + "/" + objVer.ObjVer.ID.ToString() + "/" + objVer.ObjVer.Version.ToString();

                        VOPResult.Class = objVer.Class.ToString();
                        VOPResult.objclass = objVer.Class.ToString();

                        VOPResult.obj_ver = VOPResultObjVer;

                        // Capture our result and move on
                        VOPJsonResult.Entries.Add(VOPResult);
                    }
                }
            }
            catch (Exception error)
            {
                base.Logger.Error(error);
            }

            // Entries added before a failure are still returned.
            return JsonConvert.SerializeObject(VOPJsonResult);
        }

        #endregion Vault Extension Methods
    }
}
