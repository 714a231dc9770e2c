/*
 * Defines three grid style choices, each shown by its label in the configuration editor.
 */
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration
{
    public enum DesignerUIGridStyle
    {
        [JsonConfEditor(Label = "Grid")]Grid,
        [JsonConfEditor(Label = "Crosses")]Crosses,
        [JsonConfEditor(Label = "Dots")]Dots
    }
}
