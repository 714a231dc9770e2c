using System.Text;
using System.IO;
using MFiles.VAF.Configuration;
using MFiles.VAF;
using Newtonsoft.Json;
using MFilesAPI;
using MFiles.VAF.Common;
using System.Data.SqlClient;
using MFiles.VAF.Extensions;
using MFiles.VAF.Extensions.Dialogs;
using static MFiles.VAF.Common.MFilesConvert;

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
            if (imgdata == null) { // No image defined, exit
                return;
            }

            double w = MM2Point((double)imgdata.w);
            double h = MM2Point((double)imgdata.h);

            // Size of page
            Rectangle pageRect = page.GetPageRect(false);

            // Size that the title takes up (we will need to reduce the size of the image by that much)
            Rectangle titleRect = new Rectangle(0, 0, 0, 0);

            // Add legend text
            if (imgdata.title != null && ((string)imgdata.title).Length > 0)
            {
                TextFragment LegendText1 = new TextFragment((string)imgdata.title);
                LegendText1.TextState.Font = FontRepository.FindFont("Arial");
                LegendText1.TextState.FontSize = 16;
                LegendText1.TextState.FontStyle = FontStyles.Bold;
                page.Paragraphs.Add(LegendText1);

                titleRect = LegendText1.Rectangle;
            }
            
            // Figure out if we're trying to fit size to width or height of the page
            double scaleW, scaleH;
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
            if (scaleW < scaleH)
            {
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

            MemoryStream imgstream = new MemoryStream(((string)imgdata.data).ToBytes(Encoding.UTF8));
            Aspose.Pdf.Image image1 = new Aspose.Pdf.Image
            {
                FileType = Aspose.Pdf.ImageFileType.Svg,
                ImageStream = imgstream,
                FixWidth = w * scale,
                FixHeight = h * scale,
            };

            image1.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
            page.Paragraphs.Add(image1);
        }

        /// <summary>
        /// Assign orientation to a page
        /// If LANDSCAPE keyword is found, assign the page into landscape
        /// </summary>
        /// <param name="page"></param>
        /// <param name="data"></param>
        private void PDFAssignOrientation(Aspose.Pdf.Page page, dynamic data)
        {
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
            MarginInfo margins = new MarginInfo();
            margins.Left = PDFMargin2Point((string)data.marginLeft);
            margins.Right = PDFMargin2Point((string)data.marginRight);
            margins.Top = PDFMargin2Point((string)data.marginTop);
            margins.Bottom = PDFMargin2Point((string)data.marginBottom);
            page.PageInfo.Margin = margins;
        }
    }
}
