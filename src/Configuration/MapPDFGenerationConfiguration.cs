using System;
using System.Runtime.Serialization;
using MFiles.VAF.Configuration;
using MFilesAPI;

namespace RensaZo.Configuration
{
    /// <summary>
    /// Class for Map PDF Generation Configurations.
    /// </summary>
    [DataContract]
    public class MapPDFGenerationConfiguration
    {
        /// <summary>
        /// Whether to create a PDF file together with the Map Object.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonConfEditor(Label = "Save PDF With Map")]
        public bool CreatePDF = false;

        /// <summary>
        /// Whether to save a separate SVG file for each viewport.
        /// </summary>
        [DataMember(Order = 6)]
        [JsonConfEditor(Label = "Save SVGs Of All Viewports")]
        public bool SaveViewportSVG = false;

        /// <summary>
        /// Groups that are allowed to edit the PDF generation options.
        /// </summary>
        [DataMember(Order = 1)]
        [MFUserGroup(AllowEmpty = true)]
        [JsonConfEditor(Label = "Edit Allowed For")]
        public MFIdentifier[] AllowEditFor = new MFIdentifier[0];

        /// <summary>
        /// Whether to draw a map overview in the bottom-left corner.
        /// </summary>
        [DataMember(Order = 7)]
        [JsonConfEditor(Label = "PDF: Render Map Overview")]
        public bool RenderOverview = true;

        /// <summary>
        /// Whether to render all the viewports on separate pages.
        /// </summary>
        [DataMember(Order = 8)]
        [JsonConfEditor(Label = "PDF: Render All Viewports")]
        public bool RenderViewports = false;

        /// <summary>
        /// Whether to render pages in page mode as separate pages in the PDF.
        /// </summary>
        [DataMember(Order = 9)]
        [JsonConfEditor(Label = "PDF: Render All Display-Mode Pages")]
        public bool RenderPageMode = false;

        /// <summary>
        /// The page format.
        /// </summary>
        [DataMember(Order = 10)]
        [JsonConfEditor(Label = "Page Format", TypeEditor = "options", Options = "{selectOptions:[\"A0\",\"A1\",\"A2\",\"A3\",\"A4\",\"A5\",{label:\"US Letter\", value:\"LETTER\"},{label:\"US Legal\", value:\"LEGAL\"},{label:\"US Ledger\", value:\"LEDGER\"}]}")]
        public string PageFormat = "A4";

        /// <summary>
        /// The page orientation.
        /// </summary>
        [DataMember(Order = 11)]
        [JsonConfEditor(Label = "Page Orientation", TypeEditor = "options", Options = "{selectOptions:[{label:\"Landscape\", value:\"LANDSCAPE\"},{label:\"Portrait\", value:\"PORTRAIT\"}]}")]
        public string PageOrientation = "LANDSCAPE";

        /// <summary>
        /// Left page margin size.
        /// </summary>
        [DataMember(Order = 15)]
        [JsonConfIntegerEditor(Label = "Page Margin Left (mm)", Min = 0, Max = 100)]
        public int PageMarginLeft = 20;

        /// <summary>
        /// Top page margin size.
        /// </summary>
        [DataMember(Order = 16)]
        [JsonConfIntegerEditor(Label = "Page Margin Top (mm)", Min = 0, Max = 100)]
        public int PageMarginTop = 20;

        /// <summary>
        /// Right page margin size.
        /// </summary>
        [DataMember(Order = 17)]
        [JsonConfIntegerEditor(Label = "Page Margin Right (mm)", Min = 0, Max = 100)]
        public int PageMarginRight = 20;

        /// <summary>
        /// Bottom page margin size.
        /// </summary>
        [DataMember(Order = 18)]
        [JsonConfIntegerEditor(Label = "Page Margin Bottom (mm)", Min = 0, Max = 100)]
        public int PageMarginBottom = 20;
    }
}
