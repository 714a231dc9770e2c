using System;
using System.Collections.Generic;
using MFiles.VAF;
using MFiles.VAF.Configuration;
using MFiles.VAF.Common;
using MFilesAPI;
using MFiles.VAF.Extensions;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Configuration.Logging;
using RensaZo.Configuration;
using RensaZo.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RensaZo
{
	/// <summary>
	/// Class for Vault extension application functionality.
	/// </summary>
	/// <remarks>Keep this class light, it is loaded every time the plugin is instantiated by Vault (including every time Intelligence Service executes something.)
	/// This means that the initialization time for the application directly affects the amount of delay for the autiomatic workflow. 
	/// Consider using multiple classes and/or lazy-loading (e.g. Lazy<T>) to improve performance.</remarks>
	public partial class VaultApplication
		: ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
	{
        // Vault extension methods.
        

        [VaultExtensionMethod("RensaZo.UI.VOP.ViewWebSearchURL", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string VOPWebSearchURL(EventHandlerEnvironment env)
        {


            dynamic returnObj = new JObject();

            // Get all the views
            try {

                Vault curVault = this.PermanentVault;
                var request = JsonConvert.DeserializeObject<dynamic>(env.Input);

                curVault.ViewOperations.GetViewsAdmin(true, env.CurrentUserID);
                Dictionary<int, View> viewsDict = MFViewOps.IDDictionary(curVault, env.CurrentUserID);

                View targetView = (viewsDict.ContainsKey((int)request.View)) ? viewsDict[(int)request.View] : null;

                // Base query and limit are always present. request.Results is appended as-is.
                returnObj.URL = "_tempsearch?";
                returnObj.URL += "limit=" + request.Results;
                
                // For a view the user cannot see, the URL carries only the limit and the two
                // trailing flags.
                if(targetView != null)
                {
                    SearchConditions additionConditions = new SearchConditionsClass();
                    MFViewOps.ViewAndLevelToQuery(curVault, env.CurrentUserID, additionConditions, viewsDict, targetView, request);
                    
                   
                    MFSearchOps.PropertiesToQuery(curVault, env.CurrentUserID, additionConditions, request.FilterProps);

                    MFSearchOps.GroupingDimensionsToQuery(curVault, additionConditions, request.GroupingDimensions);
                    
                    
                    // A fixed en-US culture makes numbers and dates in the filters format the same
                    // whatever the server culture is.
                    System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");


                    List<string> convertedFilters = new List<string>();
                    List<string> convertedFilters2 = new List<string>();
                    // d=include is added first, so it always gets index 0 and becomes
                    // "&0_d=include".
                    convertedFilters.Add("d=include");
                    MFSearchOps.SearchConditions2WebSearch(curVault, cultureInfo, additionConditions, convertedFilters, convertedFilters2);
                    for (var j = 0; j < convertedFilters.Count; j++)
                    {
                        // Keys in the first list are index then underscore, e.g. "&1_...".
                        returnObj.URL += "&" + j + "_" + convertedFilters[j];
                    }
                    for (var j = 0; j < convertedFilters2.Count; j++)
                    {
                        // The second list pads indices 0 to 9 to two digits ("00_" to "09_"), so
                        // its keys never collide with the first list's "0_" to "9_".
                        if (j > 9) { returnObj.URL += "&" + j + "_" + convertedFilters2[j]; }
                        else { returnObj.URL += "&0" + j + "_" + convertedFilters2[j]; }
                        // no leading 0 from 10 on
                    }
                       
                    
                   
                }                
                // These flags are appended even when no view matched.
                returnObj.URL += "&resultsFromEachRepository=true";

                returnObj.URL += "&includeUnmanaged=true";

            } catch (Exception e) {
                Logger.Error(e);
                // The URL may be partly built when error is set.
                returnObj.error = true;
            }
            return JsonConvert.SerializeObject(returnObj);
        }
        
    }
}
