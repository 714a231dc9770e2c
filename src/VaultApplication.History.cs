/*
 * These vault extension methods take pipe-delimited "type|id…" input and either read an object's
 * version history or move it to another workflow state. The two history readers walk versions from
 * newest to oldest. One builds a JSON list of last-modified times. The other counts how often each
 * workflow state was entered, keyed by state id and state GUID. The state changer checks the
 * object out, verifies the expected current state, sets the new one and checks in, undoing the
 * checkout if any step throws. Failures are logged and returned as an empty string, an empty JSON
 * object or an "error:" message.
 */
using System;
using System.Collections.Generic;
using MFilesAPI;

using MFiles.VAF;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Configuration.Domain.Dashboards;
using MFiles.VAF.Extensions;
using MFiles.VAF.Extensions.Dashboards;
using RensaZo.Configuration;
using Aspose.Pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security;



namespace RensaZo
{
    public partial class VaultApplication
        : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {     
        #region History
        /// <summary>
        /// Returns {"data":[{"time":"yyyy-MM-dd &lt;time&gt;"},…]} for input "type|id", one entry
        /// per version, newest first, or "" on any failure.
        /// </summary>
        [VaultExtensionMethod("RensaZo.UI.GetObjectHistoryData", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetObjectHistoryData(EventHandlerEnvironment env)
        {
            string ret;

            try
            {
                // Missing or non-numeric parts throw here and end in the catch, so the caller gets
                // "".
                string[] array = env.Input.Split('|');
                int type = int.Parse(array[0]);
                int id = int.Parse(array[1]);
                ObjID objID = new ObjID();
                objID.Type = type;
                objID.ID = id;
                ObjectVersions objectVersions = env.Vault.ObjectOperations.GetHistory(objID);
                ret = "{\"data\":[";
                // Versions are indexed from 1. Counting down from Count puts the newest version
                // first, and the comma is left off when j reaches 1 so the array has no trailing
                // comma.
                for (int j = objectVersions.Count; j >= 1; j--)
                {
                    ObjectVersion objectVersion = objectVersions[j];
                    string str_month = "";
                    // Month and day are zero-padded by hand, so month 3 becomes "03" and 11 stays
                    // "11".
                    if (objectVersion.LastModifiedUtc.Month >=10)
                    {
                        str_month = objectVersion.LastModifiedUtc.Month + "";
                    }
                    else
                    {
                        str_month = "0" + objectVersion.LastModifiedUtc.Month;
                    }
                    string str_day = "";
                    if (objectVersion.LastModifiedUtc.Day >= 10)
                    {
                        str_day = objectVersion.LastModifiedUtc.Day + "";
                    }
                    else
                    {
                        str_day = "0" + objectVersion.LastModifiedUtc.Day;
                    }
                    // ToLongTimeString follows the server's current culture, so the time part's
                    // format can vary while the date part is fixed.
                    ret += "{\"time\":\"" + objectVersion.LastModifiedUtc.Year + "-" + str_month + "-" + str_day + " " + objectVersion.LastModifiedUtc.ToLongTimeString() + ((j > 1) ? "\"}," : "\"}");
                }
                ret += "]}";
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ret = "";
            }
            return ret;
        }

        /// <summary>
        /// For input "type|id", returns a JSON object whose keys are state ids (and GUIDs) and
        /// whose values hold count, user and version for each entry into that state.
        /// </summary>
        [VaultExtensionMethod("RensaZo.UI.GetObjectHistoryVisitCount", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GetObjectHistoryVisitCount(EventHandlerEnvironment env)
        {
            dynamic jsonData = new JObject();
            try
            {
                string[] array = env.Input.Split('|');
                int type = int.Parse(array[0]);
                int id = int.Parse(array[1]);
                ObjID objID = new ObjID();
                objID.Type = type;
                objID.ID = id;
                ObjectVersions objectVersions = env.Vault.ObjectOperations.GetHistory(objID);
                Dictionary<string, JObject> visitsByState = new Dictionary<string, JObject>();
                ObjectVersion objectVersion = null;
                ObjectVersionWorkflowState objectVersionWorkflowState = null;
                PropertyValue previousState = null;
                int index = objectVersions.Count;
                int stateId = 0;
                JObject node = new JObject();
                ((dynamic)node).count = 0;
                // The seed node starts at count 0, so a later version with state id 0 increments
                // it instead of creating a node. The next key points at the same JObject, so its
                // counts stay identical.
                visitsByState["0"] = node;

                visitsByState["{00000000-0000-0000-0000-000000000000}"] = node;

                // Versions are visited newest to oldest, so later writes overwrite user and
                // version. With runs X(5,4), Y(3), X(2,1), state X ends with count 2 and version
                // 2.
                for (; index >= 1; index--)
                {
                    objectVersion = objectVersions[index];
                    // This is one vault call per version, so long histories cost one round trip
                    // each.
                    objectVersionWorkflowState = env.Vault.ObjectPropertyOperations.GetWorkflowState(objectVersion.ObjVer, false);
                    
                    stateId = objectVersionWorkflowState.State.Value.GetLookupID();

                    // A visit is counted only where the state differs from the next newer version.
                    // The newest version always counts because previousState starts null.
                    if (previousState == null || previousState.Value.GetLookupID() != stateId)
                    {
                        PropertyValue property = env.Vault.ObjectPropertyOperations.GetProperty(objectVersion.ObjVer, (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModifiedByUser);
                        env.Vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListUsers, property.Value.GetLookupID());
                        // Only positive ids are resolved to a value-list item, and only that item
                        // supplies the GUID alias below.
                        ValueListItem stateItem = stateId > 0 ? env.Vault.ValueListItemOperations.GetValueListItemByID((int)MFBuiltInValueList.MFBuiltInValueListStates, stateId) : null;
                        if (visitsByState.ContainsKey(stateId.ToString()))
                        {
                            node = visitsByState[stateId.ToString()];
                            ((dynamic)node).count = (int)((dynamic)node).count + 1;
                            ((dynamic)node).user = property.Value.GetLookupID();
                            ((dynamic)node).version = objectVersion.ObjVer.Version;
                        }
                        else
                        {
                            node = new JObject();
                            ((dynamic)node).count = 1;
                            ((dynamic)node).user = property.Value.GetLookupID();
                            ((dynamic)node).version = objectVersion.ObjVer.Version;
                            visitsByState[stateId.ToString()] = node;
                            if (stateItem != null)
                            {
                                // The GUID key refers to the same JObject as the id key, so
                                // increments made later through the id key also show under the
                                // GUID.
                                visitsByState[stateItem.ItemGUID] = node;
                            }
                        }
                    }
                    // This updates on every version, so each comparison is against the immediately
                    // newer version, not the last counted one.
                    previousState = objectVersionWorkflowState.State;
                }
                
                foreach(var item in visitsByState)
                {
                    jsonData[item.Key] = item.Value;
                }

                
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            // The keys are copied into jsonData only after the loop, so an exception anywhere
            // above yields "{}".
            return JsonConvert.SerializeObject(jsonData);
        }

        /// <summary>
        /// Input is "type|id|version|workflowId|oldState|newState". Returns the version number as
        /// text, or "error:" plus a message.
        /// </summary>
        [VaultExtensionMethod("RensaZo.UI.OPOP.SetWorkflowState", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string OPOPSetWorkflowState(EventHandlerEnvironment env)
        {
            string ret;
            ObjectVersion oVersion = null;
            try
            {
                string[] array = env.Input.Split('|');
                int type = int.Parse(array[0]),
                    id = int.Parse(array[1]),
                    version = int.Parse(array[2]),
                    workflowId = int.Parse(array[3]),
                    oldState = int.Parse(array[4]),
                    newState = int.Parse(array[5]);
                ObjVer objver = new ObjVer();
                objver.Type = type;
                objver.ID = id;
                objver.Version = version;

                // Returns an error without throwing when the object is already checked out, so the
                // catch never undoes a checkout it didn't make.
                if(env.Vault.ObjectOperations.IsObjectCheckedOut(objver.ObjID, false))
                {
                    ret = "error:Cannot change object state. Object is checked out";
                }
                else
                {
                    // From here oVersion is set, so any later exception makes the catch undo this
                    // checkout.
                    oVersion = env.Vault.ObjectOperations.CheckOut(objver.ObjID);
                    // This guards against a concurrent change. If the checked-out copy isn't in
                    // oldState, the throw reaches the catch, which undoes the checkout and returns
                    // "error:Cannot change…".
                    if (env.Vault.ObjectPropertyOperations.GetWorkflowState(oVersion.ObjVer, true).State.Value.GetLookupID() != oldState)
                        throw new InvalidOperationException("Cannot change object state. Object is not in state " + oldState);
                    ObjectVersionWorkflowState oVState = env.Vault.ObjectPropertyOperations.GetWorkflowState(objver, true);
                    
                    // Only the state lookup is replaced. The rest of the workflow-state object is
                    // kept as read.
                    oVState.State.Value.SetValue(MFDataType.MFDatatypeLookup, newState);

                    env.Vault.ObjectPropertyOperations.SetWorkflowState(oVersion.ObjVer, oVState);
                    env.Vault.ObjectOperations.CheckIn(oVersion.ObjVer);

                    ret = oVersion.ObjVer.Version + "";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The checkout is undone only if it succeeded. A failure during parsing or the
                // checked-out test leaves nothing to undo.
                if (oVersion != null)
                    env.Vault.ObjectOperations.UndoCheckout(oVersion.ObjVer);
                ret = "error:" + ex.Message;
            }
            return ret;
        }

        #endregion

    }
}
