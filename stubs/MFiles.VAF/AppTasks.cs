// Stand-in for MFiles.VAF.AppTasks, written from RensaZo's calls: directives, the task processor attribute,
// the task manager with its queue, task queries and processing jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MFilesAPI;

namespace MFiles.VAF.AppTasks
{
    public class TaskDirective { }
    public class BroadcastDirective : TaskDirective { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TaskProcessorAttribute : Attribute
    {
        public string QueueId { get; }
        public string TaskType { get; }
        public int MaxRetries { get; set; }
        public int MaxRequeues { get; set; }
        public int ProgressUpdateIntervalInSeconds { get; set; }
        public TaskProcessorAttribute(string queueId, string taskType) { QueueId = queueId; TaskType = taskType; }
    }

    public class TaskInfo<TDirective> where TDirective : TaskDirective
    {
        public string TaskId { get; internal set; }
        public string QueueId { get; internal set; }
        public string TaskType { get; internal set; }
        public DateTime ActivationTime { get; internal set; }
        public MFTaskState State { get; set; }
        public TDirective Directive { get; internal set; }
        internal bool CancellationRequested;
    }

    public interface ITaskProcessingJob<TDirective> where TDirective : TaskDirective
    {
        TDirective Directive { get; }
        TaskInfo<TaskDirective> TaskInfo { get; }
        bool IsTaskCancellationRequested { get; }
        bool IsJobAbortRequested { get; }
        void Commit(Action<Vault> transaction);
        void Update(int percentComplete, string details);
        event EventHandler Completed;
    }

    internal class TaskProcessingJob<TDirective> : ITaskProcessingJob<TDirective> where TDirective : TaskDirective
    {
        private readonly Vault vault;
        public TaskProcessingJob(Vault vault, TaskInfo<TaskDirective> info) { this.vault = vault; TaskInfo = info; }
        public TDirective Directive => (TDirective)TaskInfo.Directive;
        public TaskInfo<TaskDirective> TaskInfo { get; }
        public bool IsTaskCancellationRequested => TaskInfo.CancellationRequested;
        /// <summary>
        /// Always false here, whereas in the framework it turns true when the job should stop, for
        /// example while the application shuts down.
        /// </summary>
        public bool IsJobAbortRequested => false;
        public string Progress { get; private set; }
        public void Commit(Action<Vault> transaction) => transaction(vault);
        public void Update(int percentComplete, string details) => Progress = percentComplete + "% " + details;
        public event EventHandler Completed;
        public void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class TaskQuery
    {
        private string queue, type;
        private MFTaskState? state;
        public void Queue(string queueId) => queue = queueId;
        public void TaskType(string taskType) => type = taskType;
        public void TaskState(MFTaskState taskState) => state = taskState;

        public IEnumerable<TaskInfo<TDirective>> FindTasks<TDirective>(TaskManagerEx manager) where TDirective : TaskDirective =>
            manager.Tasks.Where(t => (queue == null || t.QueueId == queue) && (type == null || t.TaskType == type) && (state == null || t.State == state))
                .Select(t => new TaskInfo<TDirective> { TaskId = t.TaskId, QueueId = t.QueueId, TaskType = t.TaskType, ActivationTime = t.ActivationTime, State = t.State, Directive = t.Directive as TDirective })
                .ToList();
    }

    // The application's task queues, kept for as long as the application runs.
    public class TaskManagerEx
    {
        private int lastId;
        public List<TaskInfo<TaskDirective>> Tasks { get; } = new List<TaskInfo<TaskDirective>>();

        public string AddTask(Vault vault, string queueId, string taskType, TaskDirective directive, DateTime? activationTimestamp = null)
        {
            var info = new TaskInfo<TaskDirective> { TaskId = (++lastId).ToString(), QueueId = queueId, TaskType = taskType, Directive = directive, ActivationTime = activationTimestamp ?? DateTime.Now, State = MFTaskState.MFTaskStateWaiting };
            Tasks.Add(info);
            return info.TaskId;
        }

        private TaskInfo<TaskDirective> Find(string taskId) => Tasks.FirstOrDefault(t => t.TaskId == taskId) ?? throw new ArgumentException("No task " + taskId);

        public void CancelWaitingTask(Vault vault, string taskId, object reason)
        {
            var task = Find(taskId);
            if (task.State != MFTaskState.MFTaskStateWaiting) throw new InvalidOperationException("Task " + taskId + " is not waiting");
            task.State = MFTaskState.MFTaskStateCanceled;
        }

        public void CancelActiveTask(Vault vault, string taskId, object reason)
        {
            var task = Find(taskId);
            if (task.State != MFTaskState.MFTaskStateInProgress) throw new InvalidOperationException("Task " + taskId + " is not running");
            task.CancellationRequested = true;
        }

        // Runs, in activation order, the tasks that were waiting with an activation time not after now.
        public int RunDue(object application, Vault vault, DateTime now)
        {
            var due = Tasks.Where(t => t.State == MFTaskState.MFTaskStateWaiting && t.ActivationTime <= now).OrderBy(t => t.ActivationTime).ToList();
            foreach (var task in due)
            {
                var method = application.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.GetCustomAttribute<TaskProcessorAttribute>() is TaskProcessorAttribute a && a.QueueId == task.QueueId && a.TaskType == task.TaskType);
                if (method == null) continue;
                var directiveType = method.GetParameters()[0].ParameterType.GetGenericArguments()[0];
                dynamic job = Activator.CreateInstance(typeof(TaskProcessingJob<>).MakeGenericType(directiveType), vault, task);
                task.State = MFTaskState.MFTaskStateInProgress;
                try
                {
                    method.Invoke(application, new object[] { job });
                    if (task.State == MFTaskState.MFTaskStateInProgress)
                        task.State = task.CancellationRequested ? MFTaskState.MFTaskStateCanceled : MFTaskState.MFTaskStateCompleted;
                }
                catch (Exception ex)
                {
                    // RunDue reads none of MaxRetries, MaxRequeues or
                    // ProgressUpdateIntervalInSeconds, so a processor that throws leaves its task
                    // failed with no retry, where the framework retries up to MaxRetries.
                    task.State = MFTaskState.MFTaskStateFailed;
                    Console.Error.WriteLine("Task " + task.TaskId + " failed: " + ex.InnerException?.Message);
                }
                job.RaiseCompleted();
            }
            return due.Count;
        }
    }
}
