/*
 * Two vault extension methods read a workflow from the permanent vault and return JSON text to the
 * caller. The first groups the workflow's state transitions by source state ID, and the second
 * wraps the workflow's stored layout data under a "Data" key. Both log any exception and return
 * "{}" instead.
 */
using System;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFilesAPI;
using MFiles.VAF.Extensions;
using MFiles.VAF.Configuration.AdminConfigurations;
using Newtonsoft.Json;
using Aspose.Pdf;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;

namespace RensaZo
{
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        [VaultExtensionMethod("RensaZo.UI.WOP.StateTransitionsAsJSON", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string WOPStateTransitionsAsJSON(EventHandlerEnvironment env)
        {
            try
            {
                Vault vault = PermanentVault;

                // Input is pipe-delimited and only the first segment is used as the workflow ID,
                // so "12|abc" gives 12; non-numeric text throws and yields "{}".
                int wfID = Int32.Parse(env.Input.Split('|')[0]);

                WorkflowAdmin workFlow = vault.WorkflowOperations.GetWorkflowAdmin(wfID);

                States states = vault.WorkflowOperations.GetWorkflowStates(wfID, null);

                dynamic stateTransitions = new JObject();

                foreach (StateTransition st in workFlow.StateTransitions)
                {

                    // The array for a source state is created on first sight, so later transitions
                    // from the same state append to it; keys are the state ID as text.
                    if (stateTransitions[st.FromState.ToString()] == null)
                    {
                        stateTransitions[st.FromState.ToString()] = new JArray();
                    }

                    stateTransitions[st.FromState.ToString()].Add(new JObject()
                    {
                        { "ID", st.ID },
                        { "Name", st.Name},
                        { "FromState", st.FromState},
                        { "ToState", st.ToState },
                        { "TriggerMode", ((int)st.TriggerMode)}
                    });

                }

                return JsonConvert.SerializeObject(stateTransitions);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return "{}";

        }

        [VaultExtensionMethod("RensaZo.UI.WOP.WorkflowLayoutData", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string WOPWorkflowLayoutData(EventHandlerEnvironment env)
        {
            try
            {
                Vault vault = PermanentVault;

                dynamic wfInfo = JsonConvert.DeserializeObject<dynamic>(env.Input);

                // Input must be JSON carrying a numeric WorkflowID; otherwise this throws into the
                // catch below.
                var wfAdmin = vault.WorkflowOperations.GetWorkflowAdmin((int)wfInfo.WorkflowID);

                dynamic d = new JObject();

                // LayoutData is parsed so it nests as JSON rather than as an escaped string.
                d.Data = JsonConvert.DeserializeObject<dynamic>(wfAdmin.LayoutData);

                return JsonConvert.SerializeObject(d);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return "{}";
        }

    }
}
