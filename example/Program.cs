// Does M-Files Server's part for RensaZo: loads a vault, installs and starts the application on it,
// then carries out the commands given, printing each result.
using System;
using System.IO;
using System.Linq;
using MFilesAPI;

// With no arguments the usage text is printed and the process exits with code 1, before any vault
// is loaded.
if (args.Length == 0)
{
    Console.WriteLine("usage: RensaZo.Example <vault.json> [--save <out.json>] [--user <id>] [--at <time>] <command> ...");
    Console.WriteLine("  call <method> <input|@file>   call a vault extension method as a client does");
    Console.WriteLine("  tasks                         run the tasks that are due (now, or at the --at time)");
    Console.WriteLine("  configure <file.json>         save a new admin configuration as M-Files Admin does");
    Console.WriteLine("  dashboard                     show the admin dashboard");
    return 1;
}

// The vault file is always the first argument; the rest are read left to right as options and
// commands.
var vault = Vault.Load(args[0]);
string save = null;
int user = vault.CurrentLoggedInUserID;
DateTime? at = null;
var app = new RensaZo.VaultApplication();
// One started application serves every command, so its task manager keeps tasks across the
// commands of one run.
app.Start(vault);

// "@in.json" gives the text of in.json; any other argument is used as it stands.
string Read(string arg) => arg.StartsWith("@") ? File.ReadAllText(arg.Substring(1)) : arg;

// Options act only on later commands: "--user 5 call m x" calls as user 5, but "call m x --user 5"
// does not.
for (int i = 1; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--save": save = args[++i]; break;
        case "--user": user = int.Parse(args[++i]); break;
        case "--at": at = DateTime.Parse(args[++i]); break;
        case "call":
            string method = args[++i];
            Console.WriteLine(app.CallVaultExtensionMethod(method, Read(args[++i]), user));
            break;
        case "tasks":
            // Counted before the run, so "ran 1 of 3" leaves two waiting, such as tasks that
            // activate after the --at time.
            int waiting = app.TaskManager.Tasks.Count(t => t.State == MFTaskState.MFTaskStateWaiting);
            Console.WriteLine($"ran {app.RunDueTasks(at ?? DateTime.Now)} of {waiting} waiting tasks");
            foreach (var t in app.TaskManager.Tasks)
                Console.WriteLine($"  task {t.TaskId} {t.QueueId}/{t.TaskType} at {t.ActivationTime:yyyy-MM-dd HH:mm:ss}: {t.State}");
            break;
        case "configure":
            // The findings from the first configuration node are printed one per line; an empty
            // list prints the saved message.
            var findings = app.AdminConfigurations.Nodes[0].SaveConfiguration(Read(args[++i])).ToList();
            Console.WriteLine(findings.Count == 0 ? "configuration saved" : string.Join(Environment.NewLine, findings));
            break;
        case "dashboard":
            Console.WriteLine(app.AdminConfigurations.Nodes[0].GetDashboard());
            break;
        default:
            // Ends at once with code 1, so Stop is not called and --save is not honoured.
            Console.Error.WriteLine("unknown command " + args[i]);
            return 1;
    }
}

app.Stop();
if (save != null) vault.Save(save);
return 0;
