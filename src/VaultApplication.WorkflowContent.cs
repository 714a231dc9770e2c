using System;
using System.Linq;
using MFilesAPI;
using MFiles.VAF;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.Logging;
using MFiles.VAF.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Util;

namespace RensaZo
{
    public partial class VaultApplication : MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<RensaZo.Configuration.RensaZoConfigurationV2>
    {

        /// <summary>
        /// Always returns a JSON string. On success only data is set. On any exception only error
        /// is set to true and the exception is logged, so a client must check error before reading
        /// data.
        /// </summary>
        [MFiles.VAF.Common.VaultExtensionMethod("RensaZo.UI.WFOP.WorkflowContentData", RequiredVaultAccess = MFilesAPI.MFVaultAccess.MFVaultAccessNone)]
        public string WFOPWorkflowContentData(EventHandlerEnvironment env)
        {
            dynamic output = new JObject();

            // Retrieve the permanent vault
            MFilesAPI.Vault vault = PermanentVault;

            try
            {
                // Retrieve the context parameter passed from the client and obtain the workflow ID value from said context parameter
                dynamic ContextParameter = Newtonsoft.Json.JsonConvert.DeserializeObject(env.Input);
                int workflowID = (int)ContextParameter.workflow;

                // Use the MFWorkflowData class to obtain all stage data and pdef data for the provided workflow
                var workflowData = new RensaZo.Util.MFWorkflowData();
                // A missing pdef reaches FillFromOVAP as null. A pdef that is not a JSON array
                // makes the cast throw, which ends in the error result.
                workflowData.FillFromOVAP(vault, workflowID, (JArray)ContextParameter.pdef);

                // Set data
                output.data = workflowData;
            }
            catch (Exception e)
            {
                // There was an issue, log it
                this.Logger.Error(e);

                // Set error
                output.error = true;
            }

            // Return Json string
            return JsonConvert.SerializeObject(output);
        }
    }
}
