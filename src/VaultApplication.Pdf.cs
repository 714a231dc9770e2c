/*
 * Turns a JSON request into a PDF and returns it as a base64 data URL. GeneratePDF parses the
 * input, blocks on CreatePdf and encodes the bytes. CreatePdf builds the document on a worker
 * thread: an optional overview page first, then one page per entry in pmpages, then one per entry
 * in viewports. Every page takes its orientation, margins and size from the same request. Failures
 * are logged and produce an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MFiles.VAF.Extensions;
using MFilesAPI;
using MFiles.VAF;
using MFiles.VAF.Common;
using RensaZo.Configuration;
using Aspose.Pdf;
using Aspose.Pdf.Text;
using Newtonsoft.Json.Linq;

namespace RensaZo
{
    public partial class VaultApplication : ConfigurableVaultApplicationBase<RensaZoConfigurationV2>
    {
		#region Report generation
		
		[VaultExtensionMethod("RensaZo.UI.GeneratePDF", RequiredVaultAccess = MFVaultAccess.MFVaultAccessNone)]
        public string GeneratePDF(EventHandlerEnvironment env)
        {
            // Stays empty on any failure, so callers get "" instead of an exception.
            string result = "";

            try
            {
                dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject(env.Input);
                Task<byte[]> task = CreatePdf(data);
                // CreatePdf reports its own failures as an empty array rather than throwing.
                task.Wait();
                string base64 = Convert.ToBase64String(task.Result);
                // An empty array encodes to an empty string, which leaves result as "".
                if (base64.Length > 0) result = "data:application/pdf;base64," + base64;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return result;
        }

        private async Task<byte[]> CreatePdf(dynamic data)
        {
            MemoryStream outStream = new MemoryStream(1024 * 1024);

            bool error = false;

            await Task.Run(() =>
            {
                try
                {
                    Document pdfDocument = new Aspose.Pdf.Document();

                    // Without an overview, the document starts with the pmpages or viewports
                    // pages.
                    if (data.overview != null)
                    {                        
                        Page pdfPage = pdfDocument.Pages.Add();
                        PDFAssignOrientation(pdfPage, data); 
                        PDFAssignMargins(pdfPage, data);
                        PDFAssignSize(pdfPage, data);

                        AddScaledSVGImage(pdfPage, data.overview, false);
                    }

                    // A missing array casts to null and adds no pages.
                    AddScaledSVGImages(pdfDocument, data, (JArray)data.pmpages, true);

                    AddScaledSVGImages(pdfDocument, data, (JArray)data.viewports, true);

                    pdfDocument.Save(outStream);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // A flag is set instead of rethrowing, so a failed build returns an empty
                    // array.
                    error = true;
                }
            });

            return error ? new byte[] { } : outStream.ToArray();
        }

        private void AddScaledSVGImages(Document document, dynamic data, JArray images, bool scaleToLimitOnly)
        {

            if (images == null)
            {
                return;
            }

            for (int i = 0; i < images.Count; i++ )
            {

                // Each image gets its own page, appended after all existing pages.
                Page imagePage = document.Pages.Add();
                PDFAssignOrientation(imagePage, data);
                PDFAssignMargins(imagePage, data);
                PDFAssignSize(imagePage, data);

                AddScaledSVGImage(imagePage, images[i], true);

            }
        }
		#endregion


	}


}
