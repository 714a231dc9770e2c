/*
 * Turns a workflow's state transitions, given as JSON, into a JSON array that also carries each
 * transition's trigger mode from the vault's workflow admin data. It also cancels background tasks
 * of one type in one queue, either waiting or in progress. The transition builder looks up each
 * transition by ID with a linear search over the admin transitions. The two cancel helpers use the
 * base class's TaskManager and PermanentVault, and differ only in the task state they query and
 * the cancel call they make.
 */
using System.Collections.Generic;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.JsonAdaptor;

using MFiles.VAF.Extensions;

using MFilesAPI;
using MFiles.VAF.AppTasks;



using System.Xml.Linq;
using System.Xml.XPath;


using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Security.Cryptography;

using System.Runtime.Serialization.Json;

using RensaZo.Configuration;
using System.Runtime.CompilerServices;



using Aspose.Pdf;

namespace RensaZo
{
    public partial class VaultApplication 
        : MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {

        #region inner



        #region useful tools

        JArray WOPCollectStateTransitions(JArray jssttrans, WorkflowAdmin wfadm, State state)
        {
            JArray atrans = new JArray();

            for (int vndx = 0; vndx < jssttrans.Count; vndx++)
            {
                dynamic strans = jssttrans[vndx];
                // Transitions whose target is the given state are dropped, and a null state keeps
                // every transition; for example, state ID 5 skips a transition with toState 5.
                if (!(null != state && state.ID == (int)strans.toState))
                {
                    StateTransition admintrans = WOPFindAdminTransition(wfadm.StateTransitions, (int)strans.id);
                    JObject jstr = new JObject();
                    jstr["ID"] = strans.id;
                    jstr["Name"] = strans.name;
                    jstr["FromState"] = strans.fromState;
                    jstr["ToState"] = strans.toState;
                    // When no admin transition has this ID, the trigger mode falls back to 0.
                    jstr["TriggerMode"] = (admintrans != null) ? ((int)admintrans.TriggerMode) : 0;
                    atrans.Add(jstr);
                }
            }
            return atrans;
        }

        StateTransition WOPFindAdminTransition(StateTransitions atrans, int id)
        {
            // The admin collection is indexed from 1 up to Count inclusive.
            for (int atx = 1; atx <= atrans.Count; atx++)
            {
                if (atrans[atx].ID == id)
                {
                    return atrans[atx];
                }
            }
            return null;
        }


        #endregion

        #endregion


        


        void CancelFutureExecutions(string queueId, string taskType)
        {
            var q = new MFiles.VAF.AppTasks.TaskQuery();
            q.Queue(queueId);
            q.TaskType(taskType);
            q.TaskState(MFTaskState.MFTaskStateWaiting);
            // The query above limits this to tasks still waiting, so tasks that have already
            // started are not touched here.
            foreach (MFiles.VAF.AppTasks.TaskInfo<MFiles.VAF.AppTasks.TaskDirective> waiting in q.FindTasks<MFiles.VAF.AppTasks.TaskDirective>(this.TaskManager))
            {
                try
                {
                    this.TaskManager.CancelWaitingTask(this.PermanentVault, waiting.TaskId, null);
                }
                catch
                {
                    // A failed cancel is only logged, and the loop moves on to the next task.
                    Logger.Warn($"Could not cancel task with id {waiting.TaskId}"); }
            }
        }

        void CancelRunningExecutions(string queueId, string taskType)
        {
            var q = new MFiles.VAF.AppTasks.TaskQuery();
            q.Queue(queueId);
            q.TaskType(taskType);
            q.TaskState(MFTaskState.MFTaskStateInProgress);
            foreach (MFiles.VAF.AppTasks.TaskInfo<MFiles.VAF.AppTasks.TaskDirective> running in q.FindTasks<MFiles.VAF.AppTasks.TaskDirective>(this.TaskManager))
            {
                try
                {
                    // In-progress tasks go through CancelActiveTask, and each failure is only
                    // logged while the loop continues.
                    this.TaskManager.CancelActiveTask(this.PermanentVault, running.TaskId, null);
                }
                catch
                {
                    Logger.Warn($"Could not stop task with id {running.TaskId}");
                }
            }
        }


    }
}
