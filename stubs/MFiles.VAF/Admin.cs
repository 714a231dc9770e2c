// Stand-in for the VAF's admin configuration nodes, dashboards and JSON adaptors, written from RensaZo's calls.
// Saving a configuration through a node, as M-Files Admin does, runs the validator, stores it and raises Changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MFilesAPI;
using Newtonsoft.Json;

namespace MFiles.VAF.Configuration.AdminConfigurations
{
    public interface IAdminConfigurations
    {
        ConfigurationNode<TConfig> AddSimpleConfigurationNode<TConfig>(string name, Func<string> dashboardGenerator) where TConfig : class, new();
    }

    public interface IConfigurationNode
    {
        string Name { get; }
        string GetDashboard();
        IEnumerable<ValidationFinding> SaveConfiguration(string json);
    }

    public class ConfigurationNode<TConfig> : IConfigurationNode where TConfig : class, new()
    {
        private readonly Func<string> dashboardGenerator;
        private readonly Action<string> store;
        private string storedJson;
        public string Name { get; }
        public Func<TConfig, IEnumerable<ValidationFinding>> Validator { get; set; }
        public event Action<TConfig, TConfig> Changed;

        internal ConfigurationNode(string name, Func<string> dashboardGenerator, Action<string> store, string current)
        {
            Name = name;
            this.dashboardGenerator = dashboardGenerator;
            this.store = store;
            storedJson = current;
        }

        public string GetDashboard() => dashboardGenerator();

        // Validates, stores and announces a new configuration; returns the findings, and stores nothing when one is an error.
        public IEnumerable<ValidationFinding> SaveConfiguration(string json)
        {
            var newConfig = JsonConvert.DeserializeObject<TConfig>(json) ?? new TConfig();
            var findings = (Validator?.Invoke(newConfig) ?? Enumerable.Empty<ValidationFinding>()).ToList();
            if (findings.Any(f => f.Type == ValidationFindingType.Error)) return findings;
            var oldConfig = string.IsNullOrEmpty(storedJson) ? new TConfig() : JsonConvert.DeserializeObject<TConfig>(storedJson);
            store(json);
            storedJson = json;
            Changed?.Invoke(oldConfig, JsonConvert.DeserializeObject<TConfig>(json));
            return findings;
        }
    }

    public class AdminConfigurations : IAdminConfigurations
    {
        public List<IConfigurationNode> Nodes { get; } = new List<IConfigurationNode>();
        public Action<string> Save { get; set; }
        public Func<string> Current { get; set; }

        public ConfigurationNode<TConfig> AddSimpleConfigurationNode<TConfig>(string name, Func<string> dashboardGenerator) where TConfig : class, new()
        {
            var node = new ConfigurationNode<TConfig>(name, dashboardGenerator, Save, Current?.Invoke());
            Nodes.Add(node);
            return node;
        }
    }
}

namespace MFiles.VAF.Configuration.Domain.Dashboards
{
    public abstract class DashboardContent
    {
        public abstract string ToHtml();
        public override string ToString() => ToHtml();
    }

    public class DashboardCustomContent : DashboardContent
    {
        private readonly string html;
        public DashboardCustomContent(string html) { this.html = html; }
        public override string ToHtml() => html;
    }

    public class DashboardContentCollection : List<DashboardContent>
    {
        public string ToHtml() => string.Concat(this.Select(c => c.ToHtml()));
    }

    public class DashboardPanel : DashboardContent
    {
        public DashboardContentCollection InnerContent { get; set; } = new DashboardContentCollection();
        public override string ToHtml() => "<div class='panel'>" + InnerContent.ToHtml() + "</div>";
    }

    public class StatusDashboard
    {
        public DashboardContentCollection Contents { get; } = new DashboardContentCollection();
        public override string ToString() => "<div class='dashboard'>" + Contents.ToHtml() + "</div>";
    }

    public static class DashboardHelper
    {
        public static string ImageFileToDataUri(string path) =>
            "data:image/" + Path.GetExtension(path).TrimStart('.').ToLowerInvariant() + ";base64," + Convert.ToBase64String(File.ReadAllBytes(path));
    }
}

namespace MFiles.VAF.Configuration.JsonAdaptor
{
    // Search conditions in a configuration, in JSON whose fields mirror the API's objects.
    public class SearchConditionsJA : List<SearchCondition>
    {
        /// <summary>
        /// The vault argument goes unused here: each condition is cloned as it was deserialized,
        /// with nothing looked up in the vault, whereas the framework's adaptor builds the API
        /// object against the vault it is given.
        /// </summary>
        public SearchConditions ToApiObject(Vault vault)
        {
            var result = new SearchConditions();
            foreach (var c in this) result.Add(-1, c.Clone());
            return result;
        }
    }

    public class ExpressionJA
    {
        private Expression expression;
        public static ExpressionJA FromJson(string json) => new ExpressionJA { expression = JsonConvert.DeserializeObject<Expression>(json) ?? new Expression() };
        public Expression ToApiObject(Vault vault) => expression;
    }

    public class TypedValueJA
    {
        private TypedValue value;
        public static TypedValueJA FromJson(string json) => new TypedValueJA { value = JsonConvert.DeserializeObject<TypedValue>(json) ?? new TypedValue() };
        public TypedValue ToApiObject(Vault vault) => value;
    }
}

namespace MFiles.VAF.Extensions.Dashboards
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ShowOnDashboardAttribute : Attribute
    {
        public string Label { get; }
        public bool ShowRunCommand { get; set; }
        public ShowOnDashboardAttribute(string label) { Label = label; }
    }
}
