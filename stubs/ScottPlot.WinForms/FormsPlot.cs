// Stand-in for ScottPlot.WinForms' FormsPlot: a control holding a real ScottPlot.Plot (ScottPlot 5)
// that paints the plot's image at the control's size.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ScottPlot.WinForms
{
    public class FormsPlot : UserControl
    {
        public FormsPlot()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Plot Plot { get; } = new Plot();

        /// <summary>Display scaling: the plot's fonts and lines are drawn this many times larger.</summary>
        public float DisplayScale { get; set; } = 1f;

        /// <summary>Draws the plot again with its current contents.</summary>
        public override void Refresh()
        {
            Invalidate();
            base.Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ClientSize.Width < 1 || ClientSize.Height < 1) return;
            Plot.ScaleFactor = DisplayScale;
            byte[] png = Plot.GetImageBytes(ClientSize.Width, ClientSize.Height, ImageFormat.Png);
            using (var ms = new MemoryStream(png))
            using (var bitmap = new Bitmap(ms))
            {
                e.Graphics.DrawImage(bitmap, 0, 0, ClientSize.Width, ClientSize.Height);
            }
        }
    }
}
