// Stand-in for iText 7's page layout: turns the recorded iText elements into a MigraDocCore document
// and renders it with PdfSharpCore. The standard fonts are drawn with installed faces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iText.Kernel.Colors;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Color = iText.Kernel.Colors.Color;
using Image = iText.Layout.Element.Image;
using MD = MigraDocCore.DocumentObjectModel;

namespace iText.Layout
{
    internal static class MigraDocLayout
    {
        private const float DefaultFontSize = 12f, ParagraphMargin = 4f, CellPadding = 2f;

        static MigraDocLayout()
        {
            GlobalFontSettings.FontResolver = new StandardFontResolver();
            if (ImageSource.ImageSourceImpl == null) ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
        }

        internal static void Write(List<IBlockElement> elements, iText.Kernel.Geom.PageSize pageSize,
            float top, float right, float bottom, float left, Stream output)
        {
            var doc = new MD.Document();
            var section = doc.AddSection();
            section.PageSetup = doc.DefaultPageSetup.Clone();
            section.PageSetup.PageWidth = MD.Unit.FromPoint(pageSize.GetWidth());
            section.PageSetup.PageHeight = MD.Unit.FromPoint(pageSize.GetHeight());
            section.PageSetup.TopMargin = MD.Unit.FromPoint(top);
            section.PageSetup.RightMargin = MD.Unit.FromPoint(right);
            section.PageSetup.BottomMargin = MD.Unit.FromPoint(bottom);
            section.PageSetup.LeftMargin = MD.Unit.FromPoint(left);
            float available = pageSize.GetWidth() - left - right;

            foreach (var element in elements)
            {
                if (element is Paragraph p) FillParagraph(section.AddParagraph(), p, null);
                else if (element is Table t) AddTable(section, t, available);
            }

            var renderer = new PdfDocumentRenderer(true) { Document = doc };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(output, false);
        }

        private static void FillParagraph(MD.Paragraph para, Paragraph p, Cell cell)
        {
            // Text properties come only from the paragraph and its cell. In iText they are also
            // inherited from the table and the document, but here a font, size, colour or
            // alignment set on a Table is not read. A paragraph's own background, padding, border,
            // width, height, vertical and horizontal alignment are not drawn either.
            var font = p.Font ?? cell?.Font;
            para.Format.Font.Name = font?.Family ?? "Helvetica";
            para.Format.Font.Bold = font?.Bold ?? false;
            para.Format.Font.Size = p.FontSize ?? cell?.FontSize ?? DefaultFontSize;
            para.Format.Font.Color = ToColor(p.FontColor ?? cell?.FontColor ?? new DeviceRgb(0, 0, 0));
            para.Format.Alignment = ToAlignment(p.TextAlign ?? cell?.TextAlign);
            para.Format.SpaceBefore = MD.Unit.FromPoint(p.MarginTop ?? ParagraphMargin);
            para.Format.SpaceAfter = MD.Unit.FromPoint(p.MarginBottom ?? ParagraphMargin);
            string[] lines = p.Text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) para.AddLineBreak();
                if (lines[i].Length > 0) para.AddText(lines[i]);
            }
        }

        private static void FillImage(MD.Paragraph para, Image img, Cell cell)
        {
            var x = img.XObject;
            float width = img.Width ?? x.Width;
            float height = img.Height ?? x.BarHeight * width / x.Width;
            para.Format.Alignment = img.HorizontalAlign.HasValue
                ? ToAlignment((TextAlignment)(int)img.HorizontalAlign.Value)
                : ToAlignment(cell?.TextAlign);
            para.Format.SpaceBefore = MD.Unit.FromPoint(0);
            para.Format.SpaceAfter = MD.Unit.FromPoint(0);

            // Ten pixels a module: PdfSharpCore marks images for smoothing, which then blurs only the
            // edge of each bar.
            const int scale = 10;
            byte[] png;
            // The bars become a raster PNG here, whereas iText draws a barcode's form XObject as
            // vector bars.
            using (var bars = new Image<Rgba32>(x.Modules.Length * scale, 1))
            {
                for (int i = 0; i < bars.Width; i++)
                    bars[i, 0] = x.Modules[i / scale] ? new Rgba32(0, 0, 0) : new Rgba32(255, 255, 255);
                using (var ms = new MemoryStream())
                {
                    bars.SaveAsPng(ms);
                    png = ms.ToArray();
                }
            }
            var shape = para.AddImage(ImageSource.FromBinary("barcode-" + Guid.NewGuid().ToString("N") + ".png", () => png));
            shape.LockAspectRatio = false;
            shape.Width = MD.Unit.FromPoint(width);
            shape.Height = MD.Unit.FromPoint(height);

            if (x.Text != null)
            {
                para.AddLineBreak();
                var text = para.AddFormattedText(x.Text);
                text.Font.Name = x.Font.Family;
                text.Font.Bold = x.Font.Bold;
                text.Font.Size = 8 * width / x.Width; // the text scales with the bars, as part of the drawing
            }
        }

        private static void AddTable(MD.Section section, Table t, float available)
        {
            // Margins, border, background, width and height set on the Table element itself are
            // not read, unlike iText, which applies them.
            int n = t.Columns.Length;
            var table = section.AddTable();
            table.TopPadding = table.BottomPadding = table.LeftPadding = table.RightPadding = MD.Unit.FromPoint(0);

            // A column takes the width its cells ask for; the rest of the line is shared by percent.
            var fixedWidths = new float[n];
            var all = t.HeaderCells.Concat(t.Cells).ToList();
            for (int i = 0; i < t.HeaderCells.Count; i++) fixedWidths[i % n] = Math.Max(fixedWidths[i % n], t.HeaderCells[i].Width ?? 0);
            for (int i = 0; i < t.Cells.Count; i++) fixedWidths[i % n] = Math.Max(fixedWidths[i % n], t.Cells[i].Width ?? 0);
            float remaining = Math.Max(0, available - fixedWidths.Sum());
            float percents = t.Columns.Where((c, i) => fixedWidths[i] == 0).Sum(c => c.Value);
            for (int i = 0; i < n; i++)
            {
                float width = fixedWidths[i] > 0 ? fixedWidths[i] : (percents > 0 ? remaining * t.Columns[i].Value / percents : 0);
                var column = table.AddColumn(MD.Unit.FromPoint(width));
                column.LeftPadding = column.RightPadding = MD.Unit.FromPoint(0);
            }

            AddRows(table, t.HeaderCells, n, true);
            AddRows(table, t.Cells, n, false);
        }

        private static void AddRows(MD.Tables.Table table, List<Cell> cells, int n, bool heading)
        {
            for (int start = 0; start < cells.Count; start += n)
            {
                var row = table.AddRow();
                row.HeadingFormat = heading;
                var rowCells = cells.Skip(start).Take(n).ToList();
                float height = rowCells.Max(c => c.Height ?? 0);
                if (height > 0)
                {
                    row.Height = MD.Unit.FromPoint(height);
                    row.HeightRule = MD.Tables.RowHeightRule.Exactly;
                }
                for (int j = 0; j < rowCells.Count; j++) FillCell(row.Cells[j], rowCells[j]);
            }
        }

        private static void FillCell(MD.Tables.Cell mc, Cell c)
        {
            var border = c.BorderSet ? c.Border : new SolidBorder(0.5f);
            if (border == null)
            {
                mc.Borders.Visible = false;
            }
            else
            {
                mc.Borders.Width = MD.Unit.FromPoint(border.Width);
                mc.Borders.Color = new MD.Color(0, 0, 0);
                mc.Borders.Style = border is DashedBorder ? MD.BorderStyle.DashLargeGap : MD.BorderStyle.Single;
            }
            if (c.Background != null) mc.Shading.Color = ToColor(c.Background);
            mc.VerticalAlignment = c.VerticalAlign == VerticalAlignment.MIDDLE ? MD.Tables.VerticalAlignment.Center : MD.Tables.VerticalAlignment.Top;

            float pad = c.Padding ?? CellPadding;
            for (int i = 0; i < c.Content.Count; i++)
            {
                var para = mc.AddParagraph();
                if (c.Content[i] is Paragraph p) FillParagraph(para, p, c);
                else if (c.Content[i] is Image img) FillImage(para, img, c);
                para.Format.LeftIndent = para.Format.RightIndent = MD.Unit.FromPoint(pad);
                if (i == 0) para.Format.SpaceBefore = MD.Unit.FromPoint(para.Format.SpaceBefore.Point + pad);
                if (i == c.Content.Count - 1) para.Format.SpaceAfter = MD.Unit.FromPoint(para.Format.SpaceAfter.Point + pad);
            }
        }

        private static MD.Color ToColor(Color color) => new MD.Color(color.R, color.G, color.B);

        private static MD.ParagraphAlignment ToAlignment(TextAlignment? alignment)
        {
            switch (alignment)
            {
                case TextAlignment.CENTER: return MD.ParagraphAlignment.Center;
                case TextAlignment.RIGHT: return MD.ParagraphAlignment.Right;
                default: return MD.ParagraphAlignment.Left;
            }
        }
    }

    /// <summary>
    /// Helvetica and Courier (the standard PDF fonts the services name) drawn with installed
    /// metric-compatible faces: Liberation (Debian fonts-liberation), else DejaVu, else Windows' own.
    /// </summary>
    internal class StandardFontResolver : IFontResolver
    {
        private static readonly Dictionary<string, string> Found = new Dictionary<string, string>();

        public string DefaultFontName => "Helvetica";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string[] candidates = familyName == "Courier"
                ? (isBold ? new[] { "LiberationMono-Bold.ttf", "DejaVuSansMono-Bold.ttf", "courbd.ttf" }
                          : new[] { "LiberationMono-Regular.ttf", "DejaVuSansMono.ttf", "cour.ttf" })
                : (isBold ? new[] { "LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf", "arialbd.ttf" }
                          : new[] { "LiberationSans-Regular.ttf", "DejaVuSans.ttf", "arial.ttf" });
            string key = string.Join("|", candidates);
            lock (Found)
            {
                if (!Found.TryGetValue(key, out string path))
                {
                    var dirs = new[] { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) }
                        .Where(d => d.Length > 0 && Directory.Exists(d)).ToList();
                    // One of these font files must be installed, or this throws
                    // FileNotFoundException. iText instead draws Helvetica and Courier as built-in
                    // standard fonts without any font file.
                    path = candidates
                        .Select(name => dirs.SelectMany(d => Directory.EnumerateFiles(d, name, SearchOption.AllDirectories)).FirstOrDefault())
                        .FirstOrDefault(f => f != null)
                        ?? throw new FileNotFoundException($"No installed font for {familyName} (install fonts-liberation).");
                    Found[key] = path;
                }
                return new FontResolverInfo(path);
            }
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
    }
}
