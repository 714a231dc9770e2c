using System.Text;
using System.IO;
using MFiles.VAF.Configuration;
using MFiles.VAF;
using Newtonsoft.Json;
using MFilesAPI;
using MFiles.VAF.Common;
using MFiles.VAF.Extensions;

using Aspose.Pdf;
using Aspose.Pdf.Text;
using RensaZo.Configuration;

namespace RensaZo
{
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {

        /// <summary>
        /// Add a vector graphic onto
        /// </summary>
        /// <param name="page"></param>
        /// <param name="imgdata"></param>
        /// <param name="scaleToLimitOnly"> If true, scales image to stay within margins
        /// If false, scales image to take up as much of the pageas possible</param>
        private void AddScaledSVGImage(Aspose.Pdf.Page page, dynamic imgdata, bool scaleToLimitOnly)
        {
            // A null entry adds nothing, though a page may already have been added for it.
            if (imgdata == null) { // No image defined, exit
                return;
            }

            // w and h are millimetres, for example 210 mm gives 595.3 pt.
            double w = MM2Point((double)imgdata.w);
            double h = MM2Point((double)imgdata.h);

            // Size of page
            Rectangle pageRect = page.GetPageRect(false);

            // Size that the title takes up (we will need to reduce the size of the image by that much)
            Rectangle titleRect = new Rectangle(0, 0, 0, 0);

            // Add legend text
            if (imgdata.title != null && ((string)imgdata.title).Length > 0)
            {
                TextFragment legendText = new TextFragment((string)imgdata.title);
                legendText.TextState.Font = FontRepository.FindFont("Arial");
                legendText.TextState.FontSize = 16;
                legendText.TextState.FontStyle = FontStyles.Bold;
                page.Paragraphs.Add(legendText);

                // The title's height is subtracted from the available height below, so the title
                // and image share the page.
                titleRect = legendText.Rectangle;
            }
            
            // Figure out if we're trying to fit size to width or height of the page
            double scaleW, scaleH;
            // The page rectangle is read without rotation (false), so in landscape the available
            // width comes from its height and the available height from its width.
            if (page.PageInfo.IsLandscape)
            {
                scaleW = (pageRect.Height - page.PageInfo.Margin.Left - page.PageInfo.Margin.Right) / w;
                scaleH = (pageRect.Width - page.PageInfo.Margin.Top - page.PageInfo.Margin.Bottom - titleRect.Height) / h;
            } else
            {
                scaleW = (pageRect.Width - page.PageInfo.Margin.Left - page.PageInfo.Margin.Right) / w;
                scaleH = (pageRect.Height - page.PageInfo.Margin.Top - page.PageInfo.Margin.Bottom - titleRect.Height) / h;
            }

            // Figure out which scale to use
            // Smaller number means we're fitting the height
            // Larger number means we're fitting the width
            // Margins are *big* factor when deciding which measure to use
            double scale = 1;
            // The smaller ratio is the limiting side, and using it keeps both sides inside the
            // area with the aspect ratio kept. Example: a printable area of 500×700 pt and an
            // image of 1000×1000 pt give scaleW 0.5 and scaleH 0.7, so the image is drawn at
            // 500×500.
            if (scaleW < scaleH)
            {
                // Shrink only. An image that already fits keeps scale 1 and is never enlarged.
                if (scaleToLimitOnly)
                {
                    if (scaleW < 1)
                    {
                        scale = scaleW;
                    }
                } else
                {
                    scale = scaleW;
                }
                
            } else
            {
                if (scaleToLimitOnly)
                {
                    if (scaleH < 1)
                    {
                        scale = scaleH;
                    }
                } else
                {
                    scale = scaleH;
                }
                
            }

            // data holds SVG markup as text, and its UTF-8 bytes form the image stream.
            MemoryStream imgstream = new MemoryStream(((string)imgdata.data).ToBytes(Encoding.UTF8));
            Aspose.Pdf.Image image = new Aspose.Pdf.Image
            {
                FileType = Aspose.Pdf.ImageFileType.Svg,
                ImageStream = imgstream,
                FixWidth = w * scale,
                FixHeight = h * scale,
            };

            image.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
            page.Paragraphs.Add(image);
        }

        /// <summary>
        /// Assign orientation to a page
        /// If LANDSCAPE keyword is found, assign the page into landscape
        /// </summary>
        /// <param name="page"></param>
        /// <param name="data"></param>
        private void PDFAssignOrientation(Aspose.Pdf.Page page, dynamic data)
        {
            // Only the exact uppercase "LANDSCAPE" switches orientation. Anything else, or a
            // missing value, leaves the default.
            if ((string)data.PDFPageOrientation == "LANDSCAPE")
            {
                page.PageInfo.IsLandscape = true;
            }
        }

        /// <summary>
        /// Assign margins to a page
        /// Dimensions are in mm, using margins assigned with a u following the RensaZo 
        /// unit system. 
        /// </summary>
        private void PDFAssignMargins(Aspose.Pdf.Page page, dynamic data)
        {
            // A null or empty margin becomes 0, and a value that does not parse as a number
            // throws.
            MarginInfo margins = new MarginInfo();
            margins.Left = PDFMargin2Point((string)data.marginLeft);
            margins.Right = PDFMargin2Point((string)data.marginRight);
            margins.Top = PDFMargin2Point((string)data.marginTop);
            margins.Bottom = PDFMargin2Point((string)data.marginBottom);
            page.PageInfo.Margin = margins;
        }

        /// <summary>
        /// Assign the page size of the requested page format (see MapPDFGenerationConfiguration.PageFormat), A4 by default
        /// </summary>
        private void PDFAssignSize(Aspose.Pdf.Page page, dynamic data)
        {
            double[] size;
            // A missing format falls back to A4. An unknown name matches nothing and leaves the
            // page size as it is.
            if (PageFormats.TryGetValue((string)data.PDFPageFormat ?? "A4", out size))
            {
                page.PageInfo.Width = MM2Point(size[0]);
                page.PageInfo.Height = MM2Point(size[1]);
            }
        }

        /// <summary>
        /// Width then height in millimetres, portrait. Keys are case-sensitive.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, double[]> PageFormats = new System.Collections.Generic.Dictionary<string, double[]>
        {
            { "A0", new double[] { 841, 1189 } }, { "A1", new double[] { 594, 841 } }, { "A2", new double[] { 420, 594 } },
            { "A3", new double[] { 297, 420 } }, { "A4", new double[] { 210, 297 } }, { "A5", new double[] { 148, 210 } },
            { "LETTER", new double[] { 215.9, 279.4 } }, { "LEGAL", new double[] { 215.9, 355.6 } }, { "LEDGER", new double[] { 279.4, 431.8 } }
        };

        /// <summary>
        /// Millimetres to points (1/72 inch)
        /// </summary>
        private static double MM2Point(double mm)
        {
            // 72 points per inch and 25.4 mm per inch, so 297 mm gives 841.9 pt.
            return mm * 72 / 25.4;
        }

        /// <summary>
        /// A margin in RensaZo units (millimetres, written with a trailing u) to points
        /// </summary>
        private static double PDFMargin2Point(string margin)
        {
            if (string.IsNullOrEmpty(margin))
            {
                return 0;
            }
            // Trailing u, U and spaces are stripped, so "10u" gives 10 mm, which is 28.35 pt. The
            // invariant culture makes "10.5u" parse the same on every server locale.
            return MM2Point(double.Parse(margin.TrimEnd('u', 'U', ' '), System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    static class StringExtensions
    {
        public static byte[] ToBytes(this string text, Encoding encoding)
        {
            return encoding.GetBytes(text);
        }
    }
}
