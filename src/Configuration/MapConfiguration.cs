/*
 * Collects every map setting in one serializable object: designer, relations, PDF generation, the
 * view, workflow and object/class associations, storage, color palettes and fonts. Each member
 * gets its defaults from a field initializer when the object is constructed, including one
 * built-in palette and a font list. The DataMember Order values (1 to 6, then 10 to 12) fix the
 * order in which the members are serialized. The twelve default font family names are the same
 * twelve offered by the Preferred Font options in the designer map settings. That list includes
 * that setting's default, "Arial". The fourteen default sizes run from 6 to 72.
 */
using System;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;
using System.ComponentModel;
using MFiles.VAF.Extensions;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map Configurations
    /// </summary>
    [DataContract]
    public class MapConfiguration
    {
        /// <summary>
        /// Map designer configurations. I.e. what users with edit permission can do.
        /// </summary>
        [DataMember(Order = 1)]
        public MapDesignerConfiguration Designer = new MapDesignerConfiguration();

        /// <summary>
        /// Map related relation configurations.
        /// </summary>
        [DataMember(Order = 2)]
        public MapRelationsConfiguration Relations = new MapRelationsConfiguration();

        /// <summary>
        /// Map PDF generation configurations.
        /// </summary>
        [DataMember(Order = 3)]
        [JsonConfEditor(Label = "PDF Generation")]
        public MapPDFGenerationConfiguration PDFGeneration = new MapPDFGenerationConfiguration();

        /// <summary>
        /// Map-related view association configurations.
        /// </summary>
        [DataMember(Order = 4)]
        [JsonConfEditor(Label = "View Association")]
        public MapViewAssociationConfiguration ViewAssociation = new MapViewAssociationConfiguration();

        /// <summary>
        /// Map-related workflow association configurations.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfEditor(Label = "Workflow Association")]
        public MapWorkflowAssociationConfiguration WorkflowAssociation = new MapWorkflowAssociationConfiguration();

        /// <summary>
        /// Map-related object/class association configurations.
        /// </summary>
        [DataMember(Order = 6)]
        [JsonConfEditor(Label = "Object/Class Association")]
        public MapObjectClassAssociationConfiguration ObjectClassAssociation = new MapObjectClassAssociationConfiguration();

        /// <summary>
        /// Map storage configurations.
        /// </summary>
        [DataMember(Order = 10)]
        public MapStorageConfiguration Storage = new MapStorageConfiguration();

        /// <summary>
        /// Map color palette configurations.
        /// </summary>
        [DataMember(Order = 11)]
        [JsonConfEditor(Label = "Color Palettes", IsRequired = true)]
        public MapColorPaletteConfiguration[] ColorPalettes = new MapColorPaletteConfiguration[]
        {
            new MapColorPaletteConfiguration()
            {
                // The single default palette holds 37 entries. Named colors are grouped as basics,
                // grays, eight primary colors, Negative/Positive/Neutral, Max/Middle/Min, and Base
                // Font/Highlight. Four entries named ">" and one named "-", all #FFFFFF, sit
                // between these groups. Neither Name nor Color is unique within the palette: ">"
                // repeats, and values repeat across names. For example, #00188F is used by Blue
                // Dark, Primary Color #1 and Max, and #1AAB40 by Green and Positive. Code that
                // looks up an entry by either field must therefore expect several matches.
                Name = "MF-Colors",
                Colors = new MapPaletteColor[]
                {
                    new MapPaletteColor(){ Name = "Blue Primary", Color = "#318CCC" },
                    new MapPaletteColor(){ Name = "Blue Manage", Color = "#026491"  },
                    new MapPaletteColor(){ Name = "Blue Dark", Color = "#00188F" },
                    new MapPaletteColor(){ Name = "Blue Light", Color = "#DAE9EF" },
                    new MapPaletteColor(){ Name = "Yellow", Color = "#D9B300" },
                    new MapPaletteColor(){ Name = "Red", Color = "#FF2116" },
                    new MapPaletteColor(){ Name = "Green", Color = "#1AAB40" },
                    new MapPaletteColor(){ Name = ">", Color = "#FFFFFF" },
                    new MapPaletteColor(){ Name = "White", Color = "#FFFFFF" },
                    new MapPaletteColor(){ Name = "Gray 1", Color = "#212121" },
                    new MapPaletteColor(){ Name = "Gray 2", Color = "#333333" },
                    new MapPaletteColor(){ Name = "Gray 3", Color = "#363A40" },
                    new MapPaletteColor(){ Name = "Gray 4", Color = "#767676" },
                    new MapPaletteColor(){ Name = "Gray Light 1", Color = "#ABABAB" },
                    new MapPaletteColor(){ Name = "Gray Light 2", Color = "#E0E0E1" },
                    new MapPaletteColor(){ Name = "Gray Light 3", Color = "#EEEEEE" },
                    new MapPaletteColor(){ Name = "Gray Light 4", Color = "#F4F4F4" },
                    new MapPaletteColor(){ Name = ">", Color = "#FFFFFF" },
                    new MapPaletteColor(){ Name = "Primary Color #1", Color = "#00188F" },
                    new MapPaletteColor(){ Name = "Primary Color #2", Color = "#0072C6" },
                    new MapPaletteColor(){ Name = "Primary Color #3", Color = "#00BCF2" },
                    new MapPaletteColor(){ Name = "Primary Color #4", Color = "#6DC2E9" },
                    new MapPaletteColor(){ Name = "Primary Color #5", Color = "#00D8CC" },
                    new MapPaletteColor(){ Name = "Primary Color #6", Color = "#00B294" },
                    new MapPaletteColor(){ Name = "Primary Color #7", Color = "#007233" },
                    new MapPaletteColor(){ Name = "Primary Color #8", Color = "#08A14E" },
                    new MapPaletteColor(){ Name = ">", Color = "#FFFFFF" },
                    new MapPaletteColor(){ Name = "Negative", Color = "#D64554" },
                    new MapPaletteColor(){ Name = "Positive", Color = "#1AAB40" },
                    new MapPaletteColor(){ Name = "Neutral", Color = "#D9B300" },
                    new MapPaletteColor(){ Name = "-", Color = "#FFFFFF" },
                    new MapPaletteColor(){ Name = "Max", Color = "#00188F" },
                    new MapPaletteColor(){ Name = "Middle", Color = "#0072C6" },
                    new MapPaletteColor(){ Name = "Min", Color = "#00BCF2" },
                    new MapPaletteColor(){ Name = ">", Color = "#FFFFFF" },
                    new MapPaletteColor(){ Name = "Base Font", Color = "#363A40" },
                    new MapPaletteColor(){ Name = "Highlight", Color = "#000000" },
                }
            }
        };

        /// <summary>
        /// Map font configurations.
        /// </summary>
        [DataMember(Order = 12)]
        [JsonConfEditor(Label = "Fonts", IsRequired = true)]
        public MapFontConfiguration FontConfig = new MapFontConfiguration()
        {
            Family = new MapFontFamily[]
            {
                new MapFontFamily(){ Name = "Lato" },
                new MapFontFamily(){ Name = "Segoe UI" },
                new MapFontFamily(){ Name = "Arial" },
                new MapFontFamily(){ Name = "Courier New" },
                new MapFontFamily(){ Name = "Georgia" },
                new MapFontFamily(){ Name = "Lucida" },
                new MapFontFamily(){ Name = "Lucida Sans" },
                new MapFontFamily(){ Name = "Palatino" },
                new MapFontFamily(){ Name = "Tahoma" },
                new MapFontFamily(){ Name = "Times New Roman" },
                new MapFontFamily(){ Name = "Trebuchet MS" },
                new MapFontFamily(){ Name = "Verdana" },
            },

            Size = new int[]
            {
                 6,  8,  9, 10,
                11, 12, 14, 18,
                24, 30, 36, 48,
                60, 72,            }
        };

    }
}
