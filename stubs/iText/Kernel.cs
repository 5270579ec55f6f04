// Stand-in for iText 7 kernel (iText.Kernel.*): the writer, document, page sizes, fonts and colours
// that PrivaNo's PDF services call. The pages are laid out by iText.Layout.Document through
// MigraDocCore/PdfSharpCore.
using System;
using System.IO;

namespace iText.Kernel.Pdf
{
    /// <summary>Opens (creates or overwrites) the output file at once, as the real writer does.</summary>
    public class PdfWriter : IDisposable
    {
        internal Stream Stream { get; private set; }

        public PdfWriter(string filename)
        {
            Stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        }

        public void Close()
        {
            Stream?.Dispose();
            Stream = null;
        }

        public void Dispose() => Close();
    }

    public class PdfDocument : IDisposable
    {
        internal PdfWriter Writer { get; }
        internal iText.Kernel.Geom.PageSize DefaultPageSize { get; private set; } = iText.Kernel.Geom.PageSize.A4;

        public PdfDocument(PdfWriter writer)
        {
            Writer = writer;
        }

        public void SetDefaultPageSize(iText.Kernel.Geom.PageSize pageSize) => DefaultPageSize = pageSize;

        public void Close() => Writer.Close();

        public void Dispose() => Close();
    }
}

namespace iText.Kernel.Pdf.Xobject
{
    /// <summary>A drawing made once and placed as an image: here the bars of a barcode.</summary>
    public class PdfFormXObject
    {
        internal PdfFormXObject(bool[] modules, float moduleWidth, float barHeight, string text, iText.Kernel.Font.PdfFont font)
        {
            Modules = modules;
            Width = modules.Length * moduleWidth;
            BarHeight = barHeight;
            Text = text;
            Font = font;
        }

        /// <summary>One entry per module, left to right: true is a bar.</summary>
        internal bool[] Modules { get; }
        internal float Width { get; }
        internal float BarHeight { get; }
        /// <summary>Human-readable text under the bars, or null when the font was set to null.</summary>
        internal string Text { get; }
        internal iText.Kernel.Font.PdfFont Font { get; }
    }
}

namespace iText.Kernel.Geom
{
    /// <summary>Page size in points (1/72 inch).</summary>
    public class PageSize
    {
        public static readonly PageSize A4 = new PageSize(595, 842);
        public static readonly PageSize LETTER = new PageSize(612, 792);
        public static readonly PageSize LEGAL = new PageSize(612, 1008);

        private readonly float _width;
        private readonly float _height;

        public PageSize(float width, float height)
        {
            _width = width;
            _height = height;
        }

        public float GetWidth() => _width;
        public float GetHeight() => _height;
    }
}

namespace iText.Kernel.Font
{
    /// <summary>One of the standard PDF fonts, drawn with an installed face (see StandardFontResolver).</summary>
    public class PdfFont
    {
        internal PdfFont(string family, bool bold)
        {
            Family = family;
            Bold = bold;
        }

        internal string Family { get; }
        internal bool Bold { get; }
    }

    public static class StandardFonts
    {
        public const string HELVETICA = "Helvetica";
        public const string HELVETICA_BOLD = "Helvetica-Bold";
    }

    public static class PdfFontFactory
    {
        /// <summary>Standard font names: Helvetica or Courier, each with an optional "-Bold".</summary>
        public static PdfFont CreateFont(string fontProgram)
        {
            string[] parts = fontProgram.Split('-');
            bool bold = parts.Length > 1 && parts[1].StartsWith("Bold", StringComparison.Ordinal);
            switch (parts[0])
            {
                case "Helvetica":
                case "Courier":
                    return new PdfFont(parts[0], bold);
                default:
                    throw new IOException("Font is not recognized: " + fontProgram);
            }
        }
    }
}

namespace iText.Kernel.Colors
{
    public abstract class Color
    {
        protected Color(int r, int g, int b)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        internal byte R { get; }
        internal byte G { get; }
        internal byte B { get; }
    }

    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(r, g, b) { }
    }

    public static class ColorConstants
    {
        public static readonly Color BLUE = new DeviceRgb(0, 0, 255);
        public static readonly Color DARK_GRAY = new DeviceRgb(64, 64, 64);
        public static readonly Color GRAY = new DeviceRgb(128, 128, 128);
        public static readonly Color LIGHT_GRAY = new DeviceRgb(192, 192, 192);
        public static readonly Color RED = new DeviceRgb(255, 0, 0);
        public static readonly Color WHITE = new DeviceRgb(255, 255, 255);
    }
}
