// Replacement for Aspose.Pdf, written from RensaZo's calls: documents of pages holding titles and SVG images,
// laid out top to bottom inside the page margins. SkiaSharp writes the PDF and Svg.Skia draws the SVGs as vectors.
// Aspose's licence call only reads the file it is given and fails when there is none; no licence is made.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Pdf.Text;
using SkiaSharp;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(string path) => File.ReadAllBytes(path);
    }

    public class Rectangle
    {
        public double LLX { get; }
        public double LLY { get; }
        public double URX { get; }
        public double URY { get; }
        public Rectangle(double llx, double lly, double urx, double ury) { LLX = llx; LLY = lly; URX = urx; URY = ury; }
        public double Width => URX - LLX;
        public double Height => URY - LLY;
    }

    public class MarginInfo
    {
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    // Page size in points, A4 portrait unless set; landscape turns it.
    public class PageInfo
    {
        public double Width { get; set; } = 595;
        public double Height { get; set; } = 842;
        public bool IsLandscape { get; set; }
        public MarginInfo Margin { get; set; } = new MarginInfo();
    }

    public enum HorizontalAlignment { Left, Center, Right }
    public enum ImageFileType { Svg }

    public abstract class BaseParagraph
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
        // draws at the top y given, returns the height taken
        internal abstract float Draw(SKCanvas canvas, float left, float width, float top);
    }

    public class Image : BaseParagraph
    {
        public ImageFileType FileType { get; set; }
        public Stream ImageStream { get; set; }
        public double FixWidth { get; set; }
        public double FixHeight { get; set; }

        internal override float Draw(SKCanvas canvas, float left, float width, float top)
        {
            var svg = new Svg.Skia.SKSvg();
            var picture = svg.Load(ImageStream);
            float x = HorizontalAlignment == HorizontalAlignment.Center ? left + (width - (float)FixWidth) / 2 : HorizontalAlignment == HorizontalAlignment.Right ? left + width - (float)FixWidth : left;
            if (picture != null && picture.CullRect.Width > 0 && picture.CullRect.Height > 0)
            {
                canvas.Save();
                canvas.Translate(x, top);
                canvas.Scale((float)FixWidth / picture.CullRect.Width, (float)FixHeight / picture.CullRect.Height);
                canvas.Translate(-picture.CullRect.Left, -picture.CullRect.Top);
                canvas.DrawPicture(picture);
                canvas.Restore();
            }
            return (float)FixHeight;
        }
    }

    public class Paragraphs
    {
        internal readonly List<BaseParagraph> Items = new List<BaseParagraph>();
        public void Add(BaseParagraph paragraph) => Items.Add(paragraph);
        public int Count => Items.Count;
    }

    public class Page
    {
        public PageInfo PageInfo { get; set; } = new PageInfo();
        public Paragraphs Paragraphs { get; } = new Paragraphs();
        public Rectangle GetPageRect(bool includingRotation) => new Rectangle(0, 0, PageInfo.Width, PageInfo.Height);
    }

    public class PageCollection : List<Page>
    {
        public Page Add()
        {
            var page = new Page();
            base.Add(page);
            return page;
        }
    }

    public class Document
    {
        public PageCollection Pages { get; } = new PageCollection();

        public void Save(Stream stream)
        {
            if (Pages.Count == 0)
            {
                WriteEmpty(stream);
                return;
            }
            using (var managed = new SKManagedWStream(stream))
            using (var pdf = SKDocument.CreatePdf(managed))
            {
                foreach (var page in Pages)
                {
                    var info = page.PageInfo;
                    float w = (float)(info.IsLandscape ? info.Height : info.Width), h = (float)(info.IsLandscape ? info.Width : info.Height);
                    var canvas = pdf.BeginPage(w, h);
                    float top = (float)info.Margin.Top, left = (float)info.Margin.Left;
                    float width = w - left - (float)info.Margin.Right;
                    // Paragraphs only go down one page with no break: content past the bottom
                    // margin is not moved to a new page, as Aspose.Pdf would do.
                    foreach (var p in page.Paragraphs.Items) top += p.Draw(canvas, left, width, top);
                    pdf.EndPage();
                }
                pdf.Close();
            }
        }

        // Skia writes nothing for a document without pages: a catalog with an empty page tree.
        private static void WriteEmpty(Stream stream)
        {
            var body = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            foreach (var obj in new[] { "<</Type /Catalog /Pages 2 0 R>>", "<</Type /Pages /Kids [] /Count 0>>" })
            {
                offsets.Add(body.Length);
                body.Append($"{offsets.Count} 0 obj\n{obj}\nendobj\n");
            }
            int xref = body.Length;
            body.Append("xref\n0 3\n0000000000 65535 f \n");
            foreach (int offset in offsets) body.Append($"{offset:D10} 00000 n \n");
            body.Append($"trailer\n<</Size 3 /Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
            var bytes = System.Text.Encoding.ASCII.GetBytes(body.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}

namespace Aspose.Pdf.Text
{
    public enum FontStyles { Regular, Bold }

    public class Font
    {
        public string FontName { get; }
        internal Font(string name) { FontName = name; }
    }

    public static class FontRepository
    {
        public static Font FindFont(string name) => new Font(name);
    }

    public class TextState
    {
        public Font Font { get; set; } = new Font("Arial");
        public float FontSize { get; set; } = 12;
        public FontStyles FontStyle { get; set; }
    }

    public class TextFragment : BaseParagraph
    {
        public string Text { get; }
        public TextState TextState { get; } = new TextState();
        public TextFragment(string text) { Text = text; }

        private SKFont CreateFont() => new SKFont(SKTypeface.FromFamilyName(TextState.Font.FontName, TextState.FontStyle == FontStyles.Bold ? SKFontStyle.Bold : SKFontStyle.Normal), TextState.FontSize);

        // the space the text takes: one line
        public Rectangle Rectangle
        {
            get { using (var font = CreateFont()) return new Rectangle(0, 0, font.MeasureText(Text), TextState.FontSize * 1.2); }
        }

        internal override float Draw(SKCanvas canvas, float left, float width, float top)
        {
            // Text is drawn on a single line at the left margin, ignoring width and
            // HorizontalAlignment, whereas Aspose.Pdf wraps a fragment to the available width and
            // honours its alignment.
            using (var font = CreateFont())
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
                canvas.DrawText(Text, left, top + TextState.FontSize, font, paint);
            return TextState.FontSize * 1.2f;
        }
    }
}
