/*
 * Checks that each symbol and edge name used by a method's configuration is declared in the
 * configuration's mappings, adding one error finding per absent name, and builds HTML anchor
 * strings.
 */
using Newtonsoft.Json;
using RensaZo.Configuration;
using MFiles.VAF;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using MFiles.VAF.Configuration.JsonAdaptor;
using MFiles.VAF.Extensions;
using MFilesAPI;
using System.Collections.Generic;

namespace RensaZo
{
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
        internal static void ValidateMethod(List<ValidationFinding> found, MethodConfiguration config, dynamic method)
        {
            // Round-tripping the dynamic Symbols object through JSON yields a dictionary keyed by
            // its property names; a null Symbols comes back null and skips the check.
            var methodConfiguration = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>((string)JsonConvert.SerializeObject(method.Configuration.Symbols));
            if (methodConfiguration != null)
            {
                foreach (var pair in methodConfiguration)
                {
                    if (!FindSymbol(config.Mappings.Symbols, pair.Key))
                    {
                        // For a method with ID M1 the path reads /M1/Mappings/Symbols.
                        found.Add(new ValidationFinding(ValidationFindingType.Error, "/" + method.ID + "/Mappings/Symbols", "The Symbol '" + pair.Key + "' is missing"));
                    }
                }
            }

            // Edge names are checked against the Edges mapping, which also holds Symbol entries.
            var edges = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>((string)JsonConvert.SerializeObject(method.Configuration.Edges));
            if (edges != null)
            {
                foreach (var pair in edges)
                {
                    if (!FindSymbol(config.Mappings.Edges, pair.Key))
                    {
                        found.Add(new ValidationFinding(ValidationFindingType.Error, "/" + method.ID + "/Mappings/Edges", "The Edge '" + pair.Key + "' is missing"));
                    }
                }
            }
        }

        private static bool FindSymbol(List<Symbol> symbols, string name)
        {
            // Names must match exactly, case included.
            return symbols.Find(x => x.Name == name) != null;
        }

        private string CreateAnchor(string href, string text)
        {
            // A null text falls back to the href, so href x with null text gives <a
            // href='x'>x</a>.
            return "<a href='" + href + "'>" + (text ?? href) + "</a>";
        }
    }
}
