/*
 * Tests scheduled workflow data collections. StartWith writes a stored configuration that holds
 * only the given collections, so at start the application queues one waiting DataCollectionUpdate
 * task for each. Running due tasks executes a collection and stores its result in a system admin
 * named value keyed by the collection GUID. It then queues the next run from the schedule.
 * Collections filters the task list by type and state, which is how the tests see queued, failed
 * and canceled runs.
 */
using System;
using System.Linq;
using MFiles.VAF.AppTasks;
using MFilesAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RensaZo.Tests
{
    public class DataCollectionTests
    {
        /// <summary>
        /// n fills only the last hex digit of the GUID, so it must be a single digit to keep the
        /// GUID valid and distinct; each collection reads workflow 1 with property 1002.
        /// </summary>
        private static string Collection(int n, string schedule) =>
            $"{{GUID:'{{6F1C2C3A-0000-4000-8000-00000000000{n}}}',Workflow:1,PropertyDefs:[1002],Schedule:{schedule}}}";

        // Starts the application on a vault whose stored configuration holds the given workflow data collections.
        private static VaultApplication StartWith(params string[] collections)
        {
            var vault = Host.SampleVault();
            // The collection strings are joined into one JSON array, so StartWith with no
            // arguments stores an empty DataCollections list.
            var config = new JObject { ["Workflow"] = new JObject { ["DataCollections"] = JArray.Parse("[" + string.Join(",", collections) + "]") } };
            var values = new NamedValues();
            values["AdminConfiguration"] = config.ToString();
            vault.NamedValueStorageOperations.SetNamedValues(MFNamedValueType.MFAdminConfiguration, "MFiles.RensaZo.Configuration", values);
            return Host.Start(vault);
        }

        private static TaskInfo<TaskDirective>[] Collections(VaultApplication app, MFTaskState state) =>
            app.TaskManager.Tasks.Where(t => t.TaskType == "DataCollectionUpdate" && t.State == state).ToArray();

        [Fact]
        public void CollectionRunWritesTheWorkflowsObjectsAndQueuesTheNextRun()
        {
            var app = StartWith(Collection(1, "{Period:2,Interval:1,Time:'00:00:00'}"));
            // Single fails unless the start queued exactly one waiting run for the one collection.
            var first = Collections(app, MFTaskState.MFTaskStateWaiting).Single();
            // RunDueTasks returns how many tasks it executed; only the one collection is due.
            Assert.Equal(1, app.RunDueTasks(DateTime.Now));

            var values = app.PermanentVault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, "MFiles.RensaZo.DataCollection.{6F1C2C3A-0000-4000-8000-000000000001}");
            Assert.Equal("2", values["Count"]);
            var data = JObject.Parse(values["Data"].ToString());
            // Each item row carries the object title at index 3.
            Assert.Equal(new[] { "Contract A", "Contract B" }, data["Items"].Select(i => (string)i[3]));
            // Three fixed columns, 21, 23 and 39, come before the configured property 1002, so
            // configured properties are appended after them.
            Assert.Equal(new[] { 21, 23, 39, 1002 }, data["Columns"].Select(c => (int)c["PropID"]));
            // The 3 and 5 entries per object match the version counts of the two contracts in the
            // sample vault.
            Assert.Equal(new[] { 3, 5 }, data["Data"].Select(d => d.Count()));
            Assert.Equal(13, (int)data["Data"][1][0][2]);
            Assert.EndsWith("mb", values["DataSize"].ToString());

            // Period 2 with Interval 1 is daily, so the next waiting run is exactly one day after
            // the first run's activation time, not one day after now.
            Assert.Equal(first.ActivationTime.AddDays(1), Collections(app, MFTaskState.MFTaskStateWaiting).Single().ActivationTime);

            // Changing the property to 9999 makes the run fail, yet a new waiting run is still
            // queued, so a failure does not end the schedule.
            var failing = StartWith(Collection(2, "{Period:2,Interval:1,Time:'00:00:00'}").Replace("1002", "9999"));
            failing.RunDueTasks(DateTime.Now);
            Assert.Single(Collections(failing, MFTaskState.MFTaskStateFailed));
            Assert.Single(Collections(failing, MFTaskState.MFTaskStateWaiting));
        }

        [Fact]
        public void SchedulesGiveTheNextTimeOfTheirPeriod()
        {
            // Periods 1 to 5 are hourly at a minute, daily, weekly on a day of week, monthly on a
            // day of month and yearly on a month and day; the sixth is weekly with Interval 2.
            var app = StartWith(
                Collection(1, "{Period:1,Interval:1,Minute:15}"),
                Collection(2, "{Period:2,Interval:1,Time:'06:30:00'}"),
                Collection(3, "{Period:3,Interval:1,DayOfWeek:2,Time:'07:00:00'}"),
                Collection(4, "{Period:4,Interval:1,DayOfMonth:5,Time:'08:00:00'}"),
                Collection(5, "{Period:5,Interval:1,Month:3,DayOfMonth:9,Time:'09:00:00'}"),
                Collection(6, "{Period:3,Interval:2,DayOfWeek:2,Time:'07:00:00'}"));
            // The indexes below assume the tasks are listed in the order the collections were
            // given.
            var times = Collections(app, MFTaskState.MFTaskStateWaiting).Select(t => t.ActivationTime).ToArray();
            var now = DateTime.Now;
            Assert.Equal(15, times[0].Minute);
            Assert.True(Math.Abs((times[0] - now).TotalHours) < 1);
            // The first activation falls within the current period even if that time has passed:
            // today at 06:30, the 5th of this month, 9 March of this year.
            Assert.Equal(new DateTime(now.Year, now.Month, now.Day, 6, 30, 0), times[1]);
            Assert.Equal(DayOfWeek.Tuesday, times[2].DayOfWeek);
            Assert.Equal(new TimeSpan(7, 0, 0), times[2].TimeOfDay);
            Assert.Equal(new DateTime(now.Year, now.Month, 5, 8, 0, 0), times[3]);
            Assert.Equal(new DateTime(now.Year, 3, 9, 9, 0, 0), times[4]);

            // MaxValue makes every waiting task due, so each collection runs once.
            app.RunDueTasks(DateTime.MaxValue);
            var next = Collections(app, MFTaskState.MFTaskStateWaiting).Select(t => t.ActivationTime).OrderBy(t => t).ToArray();
            // Each next run is one interval after the previous activation: 1 hour, 1 day, 7 days,
            // 1 month, 1 year, and 14 days for the weekly run with Interval 2; both sides are
            // sorted because queue order may differ.
            Assert.Equal(new[] { times[0].AddHours(1), times[1].AddDays(1), times[2].AddDays(7), times[3].AddMonths(1), times[4].AddYears(1), times[5].AddDays(14) }.OrderBy(t => t), next);
        }

        [Fact]
        public void StoppingTheApplicationCancelsTheWaitingCollections()
        {
            var app = StartWith(Collection(1, "{Period:2,Interval:1}"), Collection(2, "{Period:1,Interval:1}"));
            Assert.Equal(2, Collections(app, MFTaskState.MFTaskStateWaiting).Length);
            // Stopping moves both waiting tasks to Canceled instead of leaving them waiting or
            // removing them.
            app.Stop();
            Assert.Empty(Collections(app, MFTaskState.MFTaskStateWaiting));
            Assert.Equal(2, Collections(app, MFTaskState.MFTaskStateCanceled).Length);
        }
    }
}
