// Stand-in for iText 7 layout (iText.Layout.*): the elements and properties PrivaNo's PDF services
// call. Elements only record what is asked of them; Document.Close lays the pages out through
// MigraDocCore (see Rendering.cs).
using System.Collections.Generic;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf.Xobject;
using iText.Layout.Borders;
using iText.Layout.Properties;

namespace iText.Layout.Properties
{
    /// <summary>
    /// Only three values, unlike iText, whose TextAlignment also has JUSTIFIED and JUSTIFIED_ALL.
    /// </summary>
    public enum TextAlignment { LEFT, CENTER, RIGHT }

    /// <summary>
    /// There is no BOTTOM here, unlike iText's VerticalAlignment.
    /// </summary>
    public enum VerticalAlignment { TOP, MIDDLE }

    /// <summary>Same order as TextAlignment.</summary>
    public enum HorizontalAlignment { LEFT, CENTER, RIGHT }

    public class UnitValue
    {
        internal UnitValue(float value) { Value = value; }

        internal float Value { get; }

        /// <summary>Relative column weights, turned into percents of the whole.</summary>
        public static UnitValue[] CreatePercentArray(float[] values)
        {
            float sum = 0;
            foreach (float v in values) sum += v;
            var result = new UnitValue[values.Length];
            for (int i = 0; i < values.Length; i++) result[i] = new UnitValue(sum > 0 ? values[i] * 100f / sum : 0);
            return result;
        }
    }
}

namespace iText.Layout.Borders
{
    public abstract class Border
    {
        /// <summary>No border at all.</summary>
        public static readonly Border NO_BORDER = null;

        protected Border(float width) { Width = width; }

        internal float Width { get; }
    }

    public class SolidBorder : Border
    {
        public SolidBorder(float width) : base(width) { }
    }

    public class DashedBorder : Border
    {
        public DashedBorder(float width) : base(width) { }
    }
}

namespace iText.Layout.Element
{
    public interface IElement { }

    public interface IBlockElement : IElement { }

    /// <summary>Properties shared by every element; a cell's text properties pass to its content.</summary>
    public abstract class ElementPropertyContainer<T> : IElement where T : ElementPropertyContainer<T>
    {
        internal PdfFont Font;
        internal float? FontSize;
        internal Color FontColor;
        internal TextAlignment? TextAlign;
        internal float? MarginTop, MarginBottom;
        internal Color Background;
        internal float? Padding;
        internal bool BorderSet;
        internal Border Border;
        internal float? Width, Height;
        internal VerticalAlignment? VerticalAlign;
        internal HorizontalAlignment? HorizontalAlign;

        public T SetFont(PdfFont font) { Font = font; return (T)this; }
        public T SetFontSize(float fontSize) { FontSize = fontSize; return (T)this; }
        public T SetFontColor(Color fontColor) { FontColor = fontColor; return (T)this; }
        public T SetTextAlignment(TextAlignment alignment) { TextAlign = alignment; return (T)this; }
        public T SetMarginTop(float value) { MarginTop = value; return (T)this; }
        public T SetMarginBottom(float value) { MarginBottom = value; return (T)this; }
        public T SetBackgroundColor(Color backgroundColor) { Background = backgroundColor; return (T)this; }
        public T SetPadding(float padding) { Padding = padding; return (T)this; }
        public T SetBorder(Border border) { Border = border; BorderSet = true; return (T)this; }
        public T SetWidth(float width) { Width = width; return (T)this; }
        public T SetHeight(float height) { Height = height; return (T)this; }
        public T SetVerticalAlignment(VerticalAlignment? alignment) { VerticalAlign = alignment; return (T)this; }
        public T SetHorizontalAlignment(HorizontalAlignment? alignment) { HorizontalAlign = alignment; return (T)this; }
    }

    /// <summary>Text; "\n" breaks the line.</summary>
    public class Paragraph : ElementPropertyContainer<Paragraph>, IBlockElement
    {
        public Paragraph(string text) { Text = text ?? ""; }

        internal string Text { get; }
    }

    public class Image : ElementPropertyContainer<Image>
    {
        public Image(PdfFormXObject xObject) { XObject = xObject; }

        internal PdfFormXObject XObject { get; }
    }

    public class Cell : ElementPropertyContainer<Cell>
    {
        internal readonly List<IElement> Content = new List<IElement>();

        public Cell Add(IBlockElement element) { Content.Add(element); return this; }
        public Cell Add(Image element) { Content.Add(element); return this; }
    }

    /// <summary>Cells fill the columns left to right, a new row each time a row is full.</summary>
    public class Table : ElementPropertyContainer<Table>, IBlockElement
    {
        internal readonly UnitValue[] Columns;
        internal readonly List<Cell> HeaderCells = new List<Cell>();
        internal readonly List<Cell> Cells = new List<Cell>();

        public Table(UnitValue[] columnWidths) { Columns = columnWidths; }

        /// <summary>
        /// This records nothing, unlike iText, which sets the table's width to 100 percent. Here
        /// MigraDocLayout.AddTable shares the width left by fixed-width columns among the percent
        /// columns whether or not this is called.
        /// </summary>
        public Table UseAllAvailableWidth() => this;
        public Table AddHeaderCell(Cell headerCell) { HeaderCells.Add(headerCell); return this; }
        public Table AddCell(Cell cell) { Cells.Add(cell); return this; }
    }
}

namespace iText.Layout
{
    public class Document
    {
        private readonly iText.Kernel.Pdf.PdfDocument _pdf;
        private readonly iText.Kernel.Geom.PageSize _pageSize;
        private float _top = 36, _right = 36, _bottom = 36, _left = 36;
        private readonly List<Element.IBlockElement> _elements = new List<Element.IBlockElement>();

        public Document(iText.Kernel.Pdf.PdfDocument pdfDoc) : this(pdfDoc, pdfDoc.DefaultPageSize) { }

        public Document(iText.Kernel.Pdf.PdfDocument pdfDoc, iText.Kernel.Geom.PageSize pageSize)
        {
            _pdf = pdfDoc;
            _pageSize = pageSize;
        }

        public void SetMargins(float topMargin, float rightMargin, float bottomMargin, float leftMargin)
        {
            _top = topMargin;
            _right = rightMargin;
            _bottom = bottomMargin;
            _left = leftMargin;
        }

        /// <summary>
        /// The element is only kept until Close. In iText, Document by default lays an added
        /// element out and flushes it at once. Here, changes made to an element after Add still
        /// show in the PDF.
        /// </summary>
        public Document Add(Element.IBlockElement element)
        {
            _elements.Add(element);
            return this;
        }

        /// <summary>Lays out the pages, writes them and closes the PDF document and its writer.</summary>
        public void Close()
        {
            if (_pdf.Writer.Stream != null)
                MigraDocLayout.Write(_elements, _pageSize, _top, _right, _bottom, _left, _pdf.Writer.Stream);
            _pdf.Close();
        }
    }
}
