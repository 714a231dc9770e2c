// Stand-in for MFiles.VAF.Common, written from RensaZo's calls: the extension method attribute and environment,
// event log reports (to the console) and ObjVerEx's placeholder expansion.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using MFilesAPI;

namespace MFiles.VAF.Common
{
    [AttributeUsage(AttributeTargets.Method)]
    public class VaultExtensionMethodAttribute : Attribute
    {
        public string MethodName { get; }
        public MFVaultAccess RequiredVaultAccess { get; set; }
        public VaultExtensionMethodAttribute(string methodName) { MethodName = methodName; }
    }

    public class EventHandlerEnvironment
    {
        public string Input { get; set; }
        public int CurrentUserID { get; set; }
        public Vault Vault { get; set; }
    }

    // The identity of the running application, from its definition.
    public static class ApplicationDefinition
    {
        public static string Name { get; set; } = "";
    }

    public static class SysUtils
    {
        public static void ReportErrorToEventLog(Exception ex) => Console.Error.WriteLine("EVENTLOG ERROR " + ex);
        public static void ReportErrorToEventLog(string message) => Console.Error.WriteLine("EVENTLOG ERROR " + message);
        public static void ReportErrorToEventLog(string source, Exception ex) => Console.Error.WriteLine("EVENTLOG ERROR " + source + " " + ex);
        public static void ReportInfoToEventLog(string message) => Console.Error.WriteLine("EVENTLOG INFO " + message);
    }

    public class ObjVerEx
    {
        private readonly Vault vault;
        private readonly ObjVer objVer;
        public ObjVerEx(Vault vault, ObjVer objVer) { this.vault = vault; this.objVer = objVer; }

        // Replaces %PROPERTY_<id or alias>% with the display value of that property of this object version.
        public string ExpandPlaceholderText(string text, bool removeUnresolved, bool escapeHtml)
        {
            var props = vault.ObjectPropertyOperations.GetProperties(objVer, false);
            // Only single %PROPERTY_...% placeholders are expanded here. The VAF's ObjVerEx also
            // expands chained property paths.
            return Regex.Replace(text ?? "", @"%PROPERTY_\{?([^%{}]+)\}?%", m =>
            {
                string key = m.Groups[1].Value;
                int id = int.TryParse(key, out int n) ? n : vault.PropertyDefOperations.GetPropertyDefIDByAlias(key);
                var pv = props.SearchForProperty(id);
                string value = pv?.TypedValue.DisplayValue ?? (removeUnresolved ? "" : m.Value);
                return escapeHtml ? System.Net.WebUtility.HtmlEncode(value) : value;
            });
        }
    }
}
