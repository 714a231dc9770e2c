/*
 * Hosts the vault application's entry points: lifecycle overrides that install two UI packages,
 * set up object types, configuration and stores, and start scheduled data collections. It also
 * holds a task processor that gathers workflow data into named-value storage, and two extension
 * methods called from the UI. All data collections share one task queue and task type.
 * StartOperations and UpdateConfigurationDefaults first cancel the running and future collection
 * tasks, then add one task per configured collection through StartDataCollectionTask. A workflow
 * collection task that completes without cancellation or abort schedules its own next run, so the
 * chain continues until the tasks are cancelled again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MFiles.VAF;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Extensions.Dashboards;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaZo.Configuration;
using RensaZo.Util;

namespace RensaZo
{
    public partial class VaultApplication : MFiles.VAF.Extensions.ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        /// <summary>
        /// Queue id and task type are shared by the task processor attribute, every AddTask call
        /// and every cancel call, so they must stay identical in all three places.
        /// </summary>
        private const string DataCollectionQueueId = "RensaZo.DataCollection";
        private const string DataCollectionTaskType = "DataCollectionUpdate";
        /// <summary>
        /// Both UI packages are resolved under a "resource" folder next to the application's base
        /// directory, not the process working directory.
        /// </summary>
        private static readonly string PMAPSUI_APP_PATH = Path.Combine(AppContext.BaseDirectory, "resource", "PMapsUI.zip");
        private static readonly string PMAPSUIGRPC_APP_PATH = Path.Combine(AppContext.BaseDirectory, "resource", "PMapsUIGRPC.zip");

        /// <summary>
        /// Returns the user ids of the members of a user group, given by its GUID
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [VaultExtensionMethod("RensaZo.UI.USR.UsersOfGroup", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string USRUsersOfGroup(EventHandlerEnvironment env)
        {
            // The reply always has a "users" array; on any failure it also gets "error": true, and
            // users added before the exception stay in the array.
            Vault vault = this.PermanentVault;
            dynamic result = new JObject();
            result.users = new JArray();

            try
            {
                // The input is expected to be JSON with a "guid" field naming the user group; a
                // missing field or malformed input throws and ends in the error branch.
                dynamic input = JsonConvert.DeserializeObject<dynamic>(env.Input);
                VaultValueListItemOperations valueListItemOperations = vault.ValueListItemOperations;
                int valueListId = (int)MFBuiltInValueList.MFBuiltInValueListUserGroups;

                // The group is found through its value-list item in the built-in user-group list,
                // because that lookup takes a GUID, while GetUserGroup needs the numeric item ID.
                ValueListItem item = valueListItemOperations.GetValueListItemByGUID(valueListId, (string)input.guid, false, true);
                UserGroup group = vault.UserGroupOperations.GetUserGroup(item.ID);

                // Members is indexed from 1 to Count inclusive, so starting at 0 or stopping
                // before Count would skip or miss a member.
                for (int i = 1; i <= group.Members.Count; i++)
                {
                    result.users.Add(group.Members[i]);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                result.error = true;
            }

            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// Runs a scheduled data collection and stores its results
        /// </summary>
        /// <param name="job"></param>
        [TaskProcessor(DataCollectionQueueId, DataCollectionTaskType, MaxRetries = 0, MaxRequeues = 0, ProgressUpdateIntervalInSeconds = 5)]
        [ShowOnDashboard("Data Collections", ShowRunCommand = false)]
        public void DataCollectionUpdate(ITaskProcessingJob<DataCollectionTaskDirective> job)
        {
            // Only directives with a workflow collection are processed here; a directive that
            // carries only objcollection is committed and ends without storing data or being
            // rescheduled, because the Completed handler is attached further down.
            if (job.Directive.wfcollection == null)
            {
                job.Commit((transVault) => { });
                return;
            }

            Logger.Info($"RensaZo: WFDataCollection Update {job.Directive.wfcollection.Workflow} ...");
            DateTime start = DateTime.Now;

            //Schedule the next run once this one has finished
            job.Completed += (sender, args) =>
            {
                if (job.IsTaskCancellationRequested || job.IsJobAbortRequested)
                    return;

                StartDataCollectionTask(job.Directive, job.Directive.wfcollection.Schedule, true);
            };

            try
            {
                Vault vault = this.PermanentVault;
                // The stored timestamp marks the start of collection, not its end, and ToString
                // uses the current culture's date format.
                DateTime timestamp = DateTime.Now;
                MFWorkflowData wfdata = new MFWorkflowData();
                wfdata.FillFromJob(vault, job, job.Directive.wfcollection);

                // Nothing is written when cancellation or abort was requested during FillFromJob,
                // so the previous stored values stay as they were.
                if (!job.IsTaskCancellationRequested && !job.IsJobAbortRequested)
                {
                    // All four values share one storage namespace per collection GUID, so each
                    // collection overwrites only its own earlier results.
                    string storageName = "MFiles.RensaZo.DataCollection." + job.Directive.wfcollection.GUID;

                    MFNamedValueOps.WriteNamedValuesToStorage(vault, storageName, "Timestamp", timestamp.ToString());

                    // The count is read from the "Items" array before serialising, and the "Count"
                    // key is then removed, so Data holds the items but the count lives only in its
                    // own named value.
                    int count = ((JArray)wfdata["Items"]).Count;
                    MFNamedValueOps.WriteNamedValuesToStorage(vault, storageName, "Count", count.ToString());

                    wfdata.Remove("Count");
                    string data = JsonConvert.SerializeObject(wfdata);
                    MFNamedValueOps.WriteNamedValuesToStorage(vault, storageName, "Data", data);

                    // Size is the string length in characters divided by 1024 twice and rounded to
                    // four places; for example 2,097,152 characters give "2mb" and 524,288 give
                    // "0.5mb".
                    double size = Math.Round(data.Length / 1024d / 1024d, 4);
                    MFNamedValueOps.WriteNamedValuesToStorage(vault, storageName, "DataSize", size.ToString() + "mb");
                }
            }
            catch (Exception ex)
            {
                SysUtils.ReportErrorToEventLog(ex);
                job.TaskInfo.State = MFTaskState.MFTaskStateFailed;
            }

            // The commit runs after both success and the caught failure, so the task always
            // reaches a final commit here.
            job.Commit((transVault) => { });

            DateTime end = DateTime.Now;
            string message = " Update " + job.Directive.wfcollection.Workflow?.ToString();
            // Tick difference divided by TicksPerMillisecond gives whole milliseconds; for example
            // 25,000,000 ticks become "2500ms".
            message = message + " took " + ((end.Ticks - start.Ticks) / TimeSpan.TicksPerMillisecond).ToString() + "ms";

            // Only failed and canceled states add a suffix; any other state reports just the
            // duration.
            switch (job.TaskInfo.State)
            {
                case MFTaskState.MFTaskStateFailed:
                    message += " failed";
                    break;
                case MFTaskState.MFTaskStateCanceled:
                    message += " canceled";
                    break;
            }

            SysUtils.ReportInfoToEventLog("RensaZo: WFDataCollection" + message);
        }

        /// <summary>
        /// Schedules the workflow data collections
        /// </summary>
        /// <param name="collections"></param>
        private void StartDataCollections(List<WorkflowDataCollection> collections)
        {
            // Each collection gets its own directive and task, scheduled with restart false so the
            // first run lands on the slot of the current period.
            for (int i = 0; i < collections.Count; i++)
            {
                DataCollectionTaskDirective directive = new DataCollectionTaskDirective();
                directive.wfcollection = collections[i];
                StartDataCollectionTask(directive, collections[i].Schedule, false);
            }
        }

        /// <summary>
        /// Schedules the object data collections
        /// </summary>
        /// <param name="collections"></param>
        private void StartDataCollections(List<ObjectDataCollection> collections)
        {
            for (int i = 0; i < collections.Count; i++)
            {
                DataCollectionTaskDirective directive = new DataCollectionTaskDirective();
                directive.objcollection = collections[i];
                StartDataCollectionTask(directive, collections[i].Schedule, false);
            }
        }

        /// <summary>
        /// Adds a data collection task at the next time given by the schedule
        /// </summary>
        /// <param name="directive"></param>
        /// <param name="schedule"></param>
        /// <param name="restart">Whether to step one interval further</param>
        private void StartDataCollectionTask(DataCollectionTaskDirective directive, DataCollectionSchedule schedule, bool restart)
        {
            DateTime now = DateTime.Now;
            // When Period is not 1 to 5, the switch leaves this value, so the task runs about 30
            // seconds from now, and a restart repeats that same 30-second delay.
            DateTime next = DateTime.Now.AddSeconds(30); //Without a period the collection starts in 30 seconds
            int offset;

            switch (schedule.Period)
            {
                case 1: //Hourly
                    // Offset aligns the hour to the interval grid; for 10:20 with Interval 3,
                    // Shift 0 and Minute 15, offset is 11 % 3 = 2, the slot is 08:15, and a
                    // restart gives 11:15. An Interval of 0 throws DivideByZeroException here and
                    // in the other periods.
                    offset = (now.Hour + 1) % schedule.Interval;
                    now = now.AddHours(-offset + schedule.IntervalShift);
                    next = new DateTime(now.Year, now.Month, now.Day, now.Hour, schedule.Minute, 0);
                    if (restart)
                        next = next.AddHours(schedule.Interval);
                    break;

                case 2: //Daily
                    // For day 100 with Interval 7, offset is 2, so the slot is day 98 at Time, and
                    // a restart gives day 105.
                    offset = now.DayOfYear % schedule.Interval;
                    now = now.AddDays(-offset + schedule.IntervalShift);
                    next = new DateTime(now.Year, now.Month, now.Day, schedule.Time.Hours, schedule.Time.Minutes, schedule.Time.Seconds);
                    if (restart)
                        next = next.AddDays(schedule.Interval);
                    break;

                case 3: //Weekly
                    // Weeks are counted from the first Sunday-based week of the year:
                    // firstWeekDays is the number of days from 1 January up to the next Sunday, 7
                    // when the year starts on a Sunday.
                    DateTime newYear = new DateTime(now.Year, 1, 1, 12, 0, 0);
                    int firstWeekDays = 7 - (int)newYear.DayOfWeek;
                    // With 1 January on a Wednesday, firstWeekDays is 4; on day 40 the week number
                    // is 1 + 36 / 7 = 6, so Interval 2 gives offset 0; integer division makes days
                    // before the first Sunday count as week 1.
                    offset = (1 + (now.DayOfYear - firstWeekDays) / 7) % schedule.Interval;
                    now = now.AddDays(7 * (-offset + schedule.IntervalShift));
                    // dayShift moves the date to the configured weekday within the same
                    // Sunday-to-Saturday week, so it can go backwards; for example Thursday (4)
                    // with DayOfWeek 1 moves back three days to Monday.
                    int dayShift = schedule.DayOfWeek - (int)now.DayOfWeek;
                    now = now.AddDays(dayShift);
                    next = new DateTime(now.Year, now.Month, now.Day, schedule.Time.Hours, schedule.Time.Minutes, schedule.Time.Seconds);
                    if (restart)
                        next = next.AddDays(7 * schedule.Interval);
                    break;

                case 4: //Monthly
                    // In May with Interval 3, offset is 2, so the slot falls on DayOfMonth in
                    // March, and a restart gives June; a DayOfMonth the target month lacks makes
                    // the DateTime constructor throw ArgumentOutOfRangeException.
                    offset = now.Month % schedule.Interval;
                    now = now.AddMonths(-offset + schedule.IntervalShift);
                    next = new DateTime(now.Year, now.Month, schedule.DayOfMonth, schedule.Time.Hours, schedule.Time.Minutes, schedule.Time.Seconds);
                    if (restart)
                        next = next.AddMonths(schedule.Interval);
                    break;

                case 5: //Yearly
                    // In 2025 with Interval 2, offset is 1, so the slot is in 2024 on Month and
                    // DayOfMonth, and a restart gives 2026.
                    offset = now.Year % schedule.Interval;
                    now = now.AddYears(-offset + schedule.IntervalShift);
                    next = new DateTime(now.Year, schedule.Month, schedule.DayOfMonth, schedule.Time.Hours, schedule.Time.Minutes, schedule.Time.Seconds);
                    if (restart)
                        next = next.AddYears(schedule.Interval);
                    break;
            }

            TaskManager.AddTask(this.PermanentVault, DataCollectionQueueId, DataCollectionTaskType, directive, next);
        }

        private void CleanupDataCollections(List<WorkflowDataCollection> collections)
        {
        }

        private void CleanupDataCollections(List<ObjectDataCollection> collections)
        {
        }

        public VaultApplication()
        {
            // Sets the dashboard refresh interval to 5 before the license setup, so it is set even
            // if the setup below throws.
            DashboardRefreshInterval = 5;

            try
            {
                // License setup failures are only logged, so construction always completes and
                // later License use depends on how far this block got.
                LicenseDecoder decoder = new LicenseDecoder(LicenseDecoder.EncMode.Dual);
                decoder.MainKey = "LICENSE_MAIN_KEY_PLACEHOLDER";
                decoder.AltKey = "LICENSE_ALT_KEY_PLACEHOLDER";
                License = new LicenseManagerBase<LicenseContentBase>(decoder);

                // The relative path is resolved against the process working directory, not the
                // application's base directory.
                new Aspose.Pdf.License().SetLicense("..\\..\\..\\..\\..\\Bin\\anycpu\\Aspose.Total.lic");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        protected override SecureConfigurationManager<RensaZoConfigurationV2> GetConfigurationManager()
        {
            return new RensaZo.Configuration.ConfigurationManager<RensaZoConfigurationV2>();
        }

        protected override void InitializeAdminConfigurations(IAdminConfigurations adminConfigurations)
        {
            new AdminConfiguration(this, "RensaZo", adminConfigurations);
        }

        /// <summary>
        /// Installs the user interface applications
        /// </summary>
        /// <param name="vault"></param>
        protected override void InitializeApplication(Vault vault)
        {
            try
            {
                // Each package is installed only if its zip exists; a missing one is reported to
                // both the log and the event log, and the other is still tried.
                if (File.Exists(PMAPSUI_APP_PATH))
                {
                    vault.CustomApplicationManagementOperations.InstallCustomApplication(PMAPSUI_APP_PATH);
                }
                else
                {
                    Logger.Warn($"Application UI could not be installed. Please consult support.");
                    SysUtils.ReportErrorToEventLog("Application UI could not be installed. Please consult support.");
                }

                if (File.Exists(PMAPSUIGRPC_APP_PATH))
                {
                    vault.CustomApplicationManagementOperations.InstallCustomApplication(PMAPSUIGRPC_APP_PATH);
                }
                else
                {
                    Logger.Warn($"Application GRPC-UI could not be installed. Please consult support.");
                    SysUtils.ReportErrorToEventLog("Application GRPC-UI could not be installed. Please consult support.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // The base call sits outside the try, so it runs even when a package installation
            // throws.
            base.InitializeApplication(vault);
        }

        protected override void StartApplication()
        {
            base.StartApplication();
        }

        public override void StartOperations(Vault vaultPersistent)
        {
            try
            {
                License.Evaluate(vaultPersistent, false);

                Dictionary<string, ObjTypeAdmin> objectTypes = ObjectTypeManager.CreateObjectTypes(vaultPersistent);
                // The indexer throws KeyNotFoundException when this alias was not created, which
                // skips configuration population, views and stores by jumping to the catch.
                _ = objectTypes[ObjectTypeManager.PMAP_OBJECTTYPE_ALIAS_NEW];

                ConfigProcessor.PopulateConfiguration(vaultPersistent, ConfManager, Configuration);
                ViewManager.InitializeSubViews(vaultPersistent, objectTypes, (int)Configuration.UserInterface.MapObjectsView);
                PlaceholderStoreManager.Initialize(vaultPersistent);
                ShapeStoreManager.Initialize(vaultPersistent);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // Base operations start outside the first try, so they run even when license
            // evaluation or setup failed.
            base.StartOperations(vaultPersistent);

            try
            {
                // Queued and running collection tasks are cleared before scheduling, so each
                // configured collection is added once from the current configuration.
                CancelRunningExecutions(DataCollectionQueueId, DataCollectionTaskType);
                CancelFutureExecutions(DataCollectionQueueId, DataCollectionTaskType);
                StartDataCollections(Configuration.Workflow.DataCollections);
                StartDataCollections(Configuration.ObjectDataCollections);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public override void Uninitialize(Vault vault)
        {
            try
            {
                // Cancelling both running and future collection tasks here stops the
                // self-rescheduling chain before the base uninitializes.
                CancelRunningExecutions(DataCollectionQueueId, DataCollectionTaskType);
                CancelFutureExecutions(DataCollectionQueueId, DataCollectionTaskType);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            base.Uninitialize(vault);
        }

        protected override void UninitializeApplication(Vault vault)
        {
        }

        /// <summary>
        /// Applies the defaults of a changed configuration and restarts the data collections
        /// </summary>
        /// <param name="job"></param>
        [TaskProcessor("RensaZo.Configuration", "UpdateConfiguration")]
        public void UpdateConfigurationDefaults(ITaskProcessingJob<ConfigurationUpdateTaskDirective> job)
        {
            try
            {
                CancelRunningExecutions(DataCollectionQueueId, DataCollectionTaskType);
                CancelFutureExecutions(DataCollectionQueueId, DataCollectionTaskType);
                CleanupDataCollections(Configuration.Workflow.DataCollections);
                CleanupDataCollections(Configuration.ObjectDataCollections);

                // The alias map is passed into the processor through ConfigData and written back
                // only after Process returns, so the stored map reflects the processing of the new
                // and old configuration.
                dynamic aliases = PMapAliasToGUID.ReadFromNamedValues(this.PermanentVault);
                DefaultsProcessor.ConfigData configData = new DefaultsProcessor.ConfigData(job.Directive.newConfig, job.Directive.oldConfig, aliases);
                DefaultsProcessor.Process(Logger, this.PermanentVault, configData);
                PMapAliasToGUID.StoreToNamedValues(this.PermanentVault, aliases);

                // Collections restart from Configuration as currently loaded, not from the
                // directive's newConfig.
                StartDataCollections(Configuration.Workflow.DataCollections);
                StartDataCollections(Configuration.ObjectDataCollections);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // The commit sits in finally, so the job is committed whether processing succeeded
                // or threw.
                job.Commit((transactionalVault) => { });
            }
        }

        /// <summary>
        /// Saves the configuration sent by the user interface
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [VaultExtensionMethod("RensaZo.UI.UpdateConfiguration", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string UpdateConfiguration(EventHandlerEnvironment env)
        {
            // An empty string means the save succeeded; otherwise the caller receives "error:"
            // followed by the exception message.
            string result = "";

            try
            {
                // The raw input is handed to the configuration manager as is, so any parsing or
                // validation happens inside Save.
                ConfManager.Save(this.PermanentVault, env.Input);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                result = "error:" + ex.Message;
            }

            return result;
        }
    }
}
