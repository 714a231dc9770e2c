using System;
using System.IO;
using MFilesAPI;
using Newtonsoft.Json.Linq;
using RensaZo;

namespace RensaZo.Tests
{
    // Starts RensaZo on a copy of the example's sample vault, as the example does.
    static class Host
    {
        /// <summary>
        /// The file is loaded on every call, so each application gets its own vault and tests share
        /// no state.
        /// </summary>
        public static Vault SampleVault() => Vault.Load(Path.Combine(AppContext.BaseDirectory, "sample-vault.json"));

        public static VaultApplication Start(Vault vault = null)
        {
            var app = new VaultApplication();
            app.Start(vault ?? SampleVault());
            return app;
        }

        /// <summary>
        /// The answer is parsed as JSON, so use this only for methods that return JSON and not
        /// "error:" text. User 1 is the default.
        /// </summary>
        public static JToken Call(this VaultApplication app, string method, string input, int user = 1) =>
            JToken.Parse(app.CallVaultExtensionMethod(method, input, user));
    }
}
