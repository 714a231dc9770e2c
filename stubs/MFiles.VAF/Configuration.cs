// Stand-in for the Vault Application Framework's configuration types (MFiles.VAF.Configuration), written from RensaZo's calls:
// identifiers, configuration editor attributes (data only), the configuration manager kept in the vault's named values,
// validation findings and licensing. The licence stand-in always refuses.
using System;
using System.Collections.Generic;
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MFiles.VAF.Configuration
{
    // An object type, class, property definition ... given by id, GUID or alias.
    [JsonConverter(typeof(MFIdentifierConverter))]
    public class MFIdentifier
    {
        private readonly string text;
        public MFIdentifier() { text = ""; }
        public MFIdentifier(int id) { text = id.ToString(); }
        public MFIdentifier(string value) { text = value ?? ""; }

        public bool IsGuid => text.StartsWith("{");
        public string Guid => IsGuid ? text : null;
        public string Alias => IsGuid || int.TryParse(text, out _) ? "" : text;
        public int ID => int.TryParse(text, out int id) ? id : -1;
        public bool IsEmpty => text.Length == 0;

        public static implicit operator MFIdentifier(int id) => new MFIdentifier(id);
        public static implicit operator MFIdentifier(string value) => new MFIdentifier(value);
        public static explicit operator int(MFIdentifier identifier) => identifier.ID;
        public override bool Equals(object obj) => obj is MFIdentifier other && string.Equals(other.text, text, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => text.ToLowerInvariant().GetHashCode();
        public override string ToString() => text;
    }

    public class MFIdentifierConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(MFIdentifier);
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return null;
            if (token is JObject o) token = o["Value"] ?? o["ID"] ?? o["Alias"] ?? o["GUID"] ?? "";
            return new MFIdentifier(token.ToString());
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var id = (MFIdentifier)value;
            if (id.ID >= 0 && !id.IsGuid && id.Alias.Length == 0) writer.WriteValue(id.ID); else writer.WriteValue(id.ToString());
        }
    }

    public class JsonConfEditorAttribute : Attribute
    {
        public string Label { get; set; }
        public string HelpText { get; set; }
        public bool Hidden { get; set; }
        public string TypeEditor { get; set; }
        public object DefaultValue { get; set; }
        public string Options { get; set; }
        public bool IsRequired { get; set; }
        public string ShowWhen { get; set; }
        public string NameMember { get; set; }
    }
    public class JsonConfIntegerEditorAttribute : JsonConfEditorAttribute
    {
        public int Min { get; set; }
        public int Max { get; set; }
    }
    public class TextEditorAttribute : JsonConfEditorAttribute { }
    public class MultilineTextEditorAttribute : JsonConfEditorAttribute { }

    public class MFMetadataAttribute : Attribute
    {
        public bool Required { get; set; }
        public bool AllowEmpty { get; set; }
    }
    public class MFViewAttribute : MFMetadataAttribute { }
    public class MFClassAttribute : MFMetadataAttribute { }
    public class MFObjTypeAttribute : MFMetadataAttribute { }
    public class MFWorkflowAttribute : MFMetadataAttribute { }
    public class MFStateAttribute : MFMetadataAttribute { }
    public class MFUserGroupAttribute : MFMetadataAttribute { }
    public class MFValueListAttribute : MFMetadataAttribute { public bool AllowObjTypes { get; set; } }
    public class MFPropertyDefAttribute : MFMetadataAttribute { public MFDataType[] Datatypes { get; set; } }

    public class SecurityAttribute : Attribute
    {
        public enum UserLevel { SystemAdmin, VaultAdmin }
    }

    public interface IConfigurationWithLoggingConfiguration
    {
        Logging.ILoggingConfiguration GetLoggingConfiguration();
    }

    // Keeps configurations in the vault's named values of one type.
    public class ConfigurationStorageInVault
    {
        private readonly MFNamedValueType type;
        public ConfigurationStorageInVault(MFNamedValueType type) { this.type = type; }

        public string Read(Vault vault, string nspace, string key) => vault.NamedValueStorageOperations.GetNamedValues(type, nspace)[key].ToString();
        public void Write(Vault vault, string nspace, string key, string json)
        {
            var values = new NamedValues();
            values[key] = json;
            vault.NamedValueStorageOperations.SetNamedValues(type, nspace, values);
        }
    }

    public class SecureConfigurationManager<TConfig> where TConfig : class, new()
    {
        public string Namespace { get; }
        public string Key { get; }
        public ConfigurationStorageInVault Storage { get; set; } = new ConfigurationStorageInVault(MFNamedValueType.MFAdminConfiguration);

        public SecureConfigurationManager(string nspace, string key, SecurityAttribute.UserLevel level, object resources)
        {
            Namespace = nspace;
            Key = key;
        }

        // refuses text that is not a configuration before anything is written
        public void Save(Vault vault, string json)
        {
            JsonConvert.DeserializeObject<TConfig>(json);
            Storage.Write(vault, Namespace, Key, json);
        }

        // the stored configuration, or null when none is stored
        public TConfig Load(Vault vault)
        {
            string json = Storage.Read(vault, Namespace, Key);
            return json.Length == 0 ? null : JsonConvert.DeserializeObject<TConfig>(json);
        }
    }

    public enum ValidationFindingType { Info, Warning, Error }

    public class ValidationFinding
    {
        public ValidationFindingType Type { get; }
        public string Path { get; }
        public string Message { get; }
        public ValidationFinding(ValidationFindingType type, string path, string message) { Type = type; Path = path; Message = message; }
        public override string ToString() => $"{Type} {Path}: {Message}";
    }

    public class LicenseContentBase { }

    public class LicenseDecoder
    {
        public enum EncMode { Dual }
        public EncMode Mode { get; }
        public string MainKey { get; set; }
        public string AltKey { get; set; }
        public LicenseDecoder(EncMode mode) { Mode = mode; }
    }

    // Stand-in of the licence check: it always refuses. A licence installed in the vault cannot be verified here.
    public class LicenseManagerBase<TContent> where TContent : LicenseContentBase
    {
        public const string LicenseNamespace = "MFiles.VAF.License";
        private readonly LicenseDecoder decoder;
        public MFApplicationLicenseStatus LicenseStatus { get; private set; } = MFApplicationLicenseStatus.MFApplicationLicenseStatusNotInstalled;
        public LicenseManagerBase(LicenseDecoder decoder) { this.decoder = decoder; }

        /// <summary>
        /// Neither updateFromServer nor the decoder's keys are read in this stub, and a licence
        /// that is found is always marked invalid, unlike the Vault Application Framework, which
        /// decodes and checks the installed licence before setting its status.
        /// </summary>
        public void Evaluate(Vault vault, bool updateFromServer)
        {
            bool installed = vault.NamedValueStorageOperations.GetNamedValues(MFNamedValueType.MFSystemAdminConfiguration, LicenseNamespace).Count > 0;
            LicenseStatus = installed ? MFApplicationLicenseStatus.MFApplicationLicenseStatusInvalid : MFApplicationLicenseStatus.MFApplicationLicenseStatusNotInstalled;
        }
    }
}

namespace MFiles.VAF.Configuration.Logging
{
    public interface ILogger
    {
        void Error(Exception ex, string message = null);
        void Error(string message);
        void Warn(string message);
        void Warn(Exception ex, string message);
        void Info(string message);
    }

    // Writes the application's log to standard error.
    public class ConsoleLogger : ILogger
    {
        public void Error(Exception ex, string message = null) => Console.Error.WriteLine("ERROR " + (message ?? "") + " " + ex);
        public void Error(string message) => Console.Error.WriteLine("ERROR " + message);
        public void Warn(string message) => Console.Error.WriteLine("WARN " + message);
        public void Warn(Exception ex, string message) => Console.Error.WriteLine("WARN " + message + " " + ex.Message);
        public void Info(string message) => Console.Error.WriteLine("INFO " + message);
    }

    public interface ILoggingConfiguration { }
    public class NLogLoggingConfiguration : ILoggingConfiguration
    {
        public bool Enabled { get; set; }
    }
}
