// Stand-in for the Vault Application Framework's application base (MFiles.VAF, MFiles.VAF.Extensions), written from RensaZo's calls.
// It does what M-Files Server does with a vault application: starts it on a vault, dispatches vault extension
// methods by name, runs the due tasks of its queues and hands it its admin configurations.
using System;
using System.Linq;
using System.Reflection;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Configuration.Logging;
using MFilesAPI;

namespace MFiles.VAF
{
    public abstract class VaultApplicationBase
    {
        public Vault PermanentVault { get; protected set; }
        public ILogger Logger { get; } = new ConsoleLogger();
        public TaskManagerEx TaskManager { get; } = new TaskManagerEx();

        protected virtual void InitializeApplication(Vault vault) { }
        protected virtual void StartApplication() { }
        public virtual void StartOperations(Vault vaultPersistent) { }
        public virtual void Uninitialize(Vault vault) { }
        protected virtual void UninitializeApplication(Vault vault) { }

        // A client's call of a vault extension method by name.
        public string CallVaultExtensionMethod(string name, string input, int userId)
        {
            var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<VaultExtensionMethodAttribute>()?.MethodName == name)
                ?? throw new ArgumentException("No vault extension method " + name);
            var env = new EventHandlerEnvironment { Input = input, CurrentUserID = userId, Vault = PermanentVault.ForUser(userId) };
            return (string)method.Invoke(this, new object[] { env });
        }

        // Runs the tasks waiting at the given time through the application's task processors; returns how many ran.
        public int RunDueTasks(DateTime now) => TaskManager.RunDue(this, PermanentVault, now);

        public void Stop()
        {
            Uninitialize(PermanentVault);
            UninitializeApplication(PermanentVault);
        }
    }
}

namespace MFiles.VAF.Extensions
{
    public abstract class ConfigurableVaultApplicationBase<TConfig> : VaultApplicationBase where TConfig : class, new()
    {
        public TConfig Configuration { get; set; }
        public SecureConfigurationManager<TConfig> ConfManager { get; private set; }
        public LicenseManagerBase<LicenseContentBase> License { get; set; }
        public int DashboardRefreshInterval { get; set; }
        public AdminConfigurations AdminConfigurations { get; } = new AdminConfigurations();

        protected virtual SecureConfigurationManager<TConfig> GetConfigurationManager() =>
            new SecureConfigurationManager<TConfig>(GetType().FullName, "configuration", SecurityAttribute.UserLevel.SystemAdmin, null);

        // Where the framework hands the application its admin configurations.
        protected virtual void InitializeAdminConfigurations(IAdminConfigurations adminConfigurations) { }

        // Installs and starts the application on a vault, as M-Files Server does.
        public void Start(Vault vault)
        {
            PermanentVault = vault;
            ApplicationDefinition.Name = GetType().Namespace;
            ConfManager = GetConfigurationManager();
            Configuration = ConfManager.Load(vault) ?? new TConfig();
            InitializeApplication(vault);
            StartApplication();
            StartOperations(vault);
            AdminConfigurations.Save = json => ConfManager.Save(PermanentVault, json);
            AdminConfigurations.Current = () => ConfManager.Storage.Read(PermanentVault, ConfManager.Namespace, ConfManager.Key);
            InitializeAdminConfigurations(AdminConfigurations);
        }
    }
}
