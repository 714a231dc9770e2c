using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace RensaZo.Tests
{
    public class PdfJobTests
    {
        private const string Svg = "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'><rect width='200' height='100' fill='red'/></svg>";

        private static string Pdf(string input)
        {
            string uri = Host.Start().CallVaultExtensionMethod("RensaZo.UI.GeneratePDF", input, 1);
            Assert.StartsWith("data:application/pdf;base64,", uri);
            return Encoding.Latin1.GetString(Convert.FromBase64String(uri.Substring(uri.IndexOf(',') + 1)));
        }

        private static string[] MediaBoxes(string pdf) => Regex.Matches(pdf, @"/MediaBox \[0 0 ([\d.]+) ([\d.]+)\]").Select(m => $"{Math.Round(double.Parse(m.Groups[1].Value))}x{Math.Round(double.Parse(m.Groups[2].Value))}").ToArray();

        [Fact]
        public void OverviewAndPagesBecomeLandscapePagesOfTheFormat()
        {
            string image = $"{{w:100,h:50,title:'Page',data:\"{Svg}\"}}";
            string pdf = Pdf($"{{overview:{image},pmpages:[{image}],viewports:[{image}],PDFPageOrientation:'LANDSCAPE',PDFPageFormat:'A3',marginLeft:'10u',marginRight:'10u',marginTop:'10u',marginBottom:'10u'}}");
            Assert.StartsWith("%PDF-", pdf);
            Assert.Equal(new[] { "1191x842", "1191x842", "1191x842" }, MediaBoxes(pdf));
        }

        [Fact]
        public void InputWithoutImagesGivesNoImagePages()
        {
            string pdf = Pdf("{PDFPageOrientation:'PORTRAIT',pmpages:[],marginLeft:'10u'}");
            Assert.StartsWith("%PDF-", pdf);
            Assert.Empty(MediaBoxes(pdf));
            Assert.Equal("", Host.Start().CallVaultExtensionMethod("RensaZo.UI.GeneratePDF", "{pmpages:[{h:50}]}", 1));
        }
    }
}
