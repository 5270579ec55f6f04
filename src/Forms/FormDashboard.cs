/*
 * A WinForms home dashboard shows four KPI cards, three ScottPlot charts (daily sales line, top
 * products bars, payment methods pie) and a grid of upcoming due items, all filled from
 * DashboardService. The constructor builds the docked layout through InitializeComponent, then
 * creates the gradient KPI cards and places them in the top flow panel. Data is loaded once, when
 * the form is first shown: the Shown handler awaits five service calls one after another and
 * styles and redraws each chart as its data arrives. An exception at any step stops the remaining
 * steps and puts "Error" in the day-sales card.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ScottPlot.WinForms;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Panel de inicio / dashboard profesional. Muestra KPIs,
    /// gráficos de ventas, notificaciones de stock bajo y próximos vencimientos.
    /// </summary>
    public class FormDashboard : Form
    {
        /// <summary>
        /// Created in the constructor and used only by the Shown handler, which queries it once per
        /// showing.
        /// </summary>
        private DashboardService _service;

        // KPIs
        private Panel pnlKpiDia, pnlKpiMes, pnlKpiCant, pnlKpiStock;
        /// <summary>
        /// Each value label is handed back through the out parameter of CreateKpiCard, so these
        /// fields are the only references the load handler has to the card texts.
        /// </summary>
        private Label lblKpiDiaValue, lblKpiMesValue, lblKpiCantValue, lblKpiStockValue;

        // Charts
        private FormsPlot plotVentasSemana; // Ventas Line
        /// <summary>
        /// Docked to the top, it lays the KPI cards left to right and wraps them to a new row when
        /// the form is too narrow.
        /// </summary>
        private FlowLayoutPanel flowKpis;
        /// <summary>
        /// One row split into three equal percentage columns, one chart per column, filling the
        /// space between the KPI strip and the due-items panel.
        /// </summary>
        private TableLayoutPanel tableCharts;
        private FormsPlot plotTopProductos; // Top Products Bar
        private FormsPlot plotMediosPago; // Medios Pago Pie
        
        /// <summary>
        /// Docked to the bottom with a fixed 200 pixel height, holding the title label above the
        /// fill-docked grid.
        /// </summary>
        private Panel pnlVencimientos;
        private Label lblVencimientosTitulo;
        private DataGridView gridVencimientos;

        /// <summary>
        /// The constructor only builds controls; no data is requested until the form raises Shown.
        /// </summary>
        public FormDashboard()
        {
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this);
            
            // The service is created after InitializeComponent because the KPI cards below are
            // added to flowKpis, which exists only once that call has run.
            _service = new DashboardService();

            // 1. Crear KPIs (Elementos Simples)
            pnlKpiDia = CreateKpiCard("💰 Ventas Hoy", Color.FromArgb(0, 150, 136), Color.FromArgb(0, 180, 160), out lblKpiDiaValue);
            pnlKpiMes = CreateKpiCard("📅 Ventas Mes", Color.FromArgb(0, 122, 204), Color.FromArgb(60, 160, 240), out lblKpiMesValue);
            pnlKpiCant = CreateKpiCard("📦 Cantidad", Color.FromArgb(255, 152, 0), Color.FromArgb(255, 183, 77), out lblKpiCantValue);
            pnlKpiStock = CreateKpiCard("⚠️ Stock Bajo", Color.FromArgb(211, 47, 47), Color.FromArgb(239, 83, 80), out lblKpiStockValue);

            // The order of these Add calls is the left-to-right order of the cards in the flow
            // panel.
            flowKpis.Controls.Add(pnlKpiDia);
            flowKpis.Controls.Add(pnlKpiMes);
            flowKpis.Controls.Add(pnlKpiCant);
            flowKpis.Controls.Add(pnlKpiStock);

            // Cargar datos al mostrar
            this.Shown += FormDashboard_Shown;
            // A fill-docked control must be at the front of the z-order so it is laid out last and
            // takes only the space left by the top and bottom docked panels.
            tableCharts.BringToFront();
        }

        /// <summary>
        /// SuspendLayout and ResumeLayout bracket the setup so layout runs once at the end rather
        /// than after every property change.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowKpis = new FlowLayoutPanel();
            this.tableCharts = new TableLayoutPanel();
            this.plotVentasSemana = new FormsPlot();
            this.plotTopProductos = new FormsPlot();
            this.plotMediosPago = new FormsPlot();
            this.pnlVencimientos = new Panel();
            this.lblVencimientosTitulo = new Label();
            this.gridVencimientos = new DataGridView();
            this.tableCharts.SuspendLayout();
            this.pnlVencimientos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridVencimientos)).BeginInit();
            this.SuspendLayout();

            // 
            // flowKpis
            // 
            this.flowKpis.BackColor = Color.Transparent;
            this.flowKpis.Dock = DockStyle.Top;
            this.flowKpis.Location = new Point(0, 0);
            this.flowKpis.Name = "flowKpis";
            this.flowKpis.Padding = new Padding(20, 15, 20, 15);
            this.flowKpis.Size = new Size(1000, 140);
            this.flowKpis.TabIndex = 0;
            this.flowKpis.WrapContents = true;

            // 
            // tableCharts
            // 
            this.tableCharts.BackColor = Color.Transparent;
            this.tableCharts.Dock = DockStyle.Fill;
            this.tableCharts.Location = new Point(0, 140);
            this.tableCharts.Name = "tableCharts";
            this.tableCharts.ColumnCount = 3;
            this.tableCharts.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            this.tableCharts.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            this.tableCharts.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            this.tableCharts.RowCount = 1;
            this.tableCharts.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableCharts.Controls.Add(this.plotVentasSemana, 0, 0);
            this.tableCharts.Controls.Add(this.plotTopProductos, 1, 0);
            this.tableCharts.Controls.Add(this.plotMediosPago, 2, 0);
            this.tableCharts.TabIndex = 1;

            // 
            // plotVentasSemana
            // 
            this.plotVentasSemana.BackColor = Color.FromArgb(40, 40, 60);
            this.plotVentasSemana.DisplayScale = 1F;
            this.plotVentasSemana.Dock = DockStyle.Fill;
            this.plotVentasSemana.Margin = new Padding(10);
            this.plotVentasSemana.Name = "plotVentasSemana";
            this.plotVentasSemana.TabIndex = 0;

            // 
            // plotTopProductos
            // 
            this.plotTopProductos.BackColor = Color.FromArgb(40, 40, 60);
            this.plotTopProductos.DisplayScale = 1F;
            this.plotTopProductos.Dock = DockStyle.Fill;
            this.plotTopProductos.Margin = new Padding(10);
            this.plotTopProductos.Name = "plotTopProductos";
            this.plotTopProductos.TabIndex = 1;

            // 
            // plotMediosPago
            // 
            this.plotMediosPago.BackColor = Color.FromArgb(40, 40, 60);
            this.plotMediosPago.DisplayScale = 1F;
            this.plotMediosPago.Dock = DockStyle.Fill;
            this.plotMediosPago.Margin = new Padding(10);
            this.plotMediosPago.Name = "plotMediosPago";
            this.plotMediosPago.TabIndex = 2;

            // 
            // pnlVencimientos
            // 
            this.pnlVencimientos.BackColor = Color.FromArgb(40, 40, 60);
            this.pnlVencimientos.Dock = DockStyle.Bottom;
            this.pnlVencimientos.Location = new Point(0, 500);
            this.pnlVencimientos.Name = "pnlVencimientos";
            this.pnlVencimientos.Padding = new Padding(20);
            this.pnlVencimientos.Size = new Size(1000, 200);
            this.pnlVencimientos.TabIndex = 2;
            this.pnlVencimientos.Controls.Add(this.gridVencimientos);
            this.pnlVencimientos.Controls.Add(this.lblVencimientosTitulo);

            // 
            // lblVencimientosTitulo
            // 
            this.lblVencimientosTitulo.AutoSize = true;
            this.lblVencimientosTitulo.Dock = DockStyle.Top;
            this.lblVencimientosTitulo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.lblVencimientosTitulo.ForeColor = Color.White;
            this.lblVencimientosTitulo.Location = new Point(20, 20);
            this.lblVencimientosTitulo.Name = "lblVencimientosTitulo";
            this.lblVencimientosTitulo.Padding = new Padding(0, 0, 0, 10);
            this.lblVencimientosTitulo.Size = new Size(218, 35);
            this.lblVencimientosTitulo.TabIndex = 0;
            this.lblVencimientosTitulo.Text = "Próximos Vencimientos";

            // 
            // gridVencimientos
            // 
            this.gridVencimientos.AllowUserToAddRows = false;
            this.gridVencimientos.AllowUserToDeleteRows = false;
            this.gridVencimientos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.gridVencimientos.BackgroundColor = Color.FromArgb(50, 50, 70);
            this.gridVencimientos.BorderStyle = BorderStyle.None;
            this.gridVencimientos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.gridVencimientos.Dock = DockStyle.Fill;
            this.gridVencimientos.Location = new Point(20, 55);
            this.gridVencimientos.Name = "gridVencimientos";
            this.gridVencimientos.ReadOnly = true;
            this.gridVencimientos.RowHeadersVisible = false;
            this.gridVencimientos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridVencimientos.Size = new Size(960, 125);
            this.gridVencimientos.TabIndex = 1;
            
            // Estilos tipo PrivaNo
            this.gridVencimientos.EnableHeadersVisualStyles = false;
            this.gridVencimientos.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            this.gridVencimientos.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            this.gridVencimientos.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold);
            this.gridVencimientos.DefaultCellStyle.BackColor = Color.FromArgb(50, 50, 70);
            this.gridVencimientos.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            this.gridVencimientos.DefaultCellStyle.Font = new Font("Segoe UI", 10F);
            this.gridVencimientos.DefaultCellStyle.SelectionBackColor = Color.Orange;
            this.gridVencimientos.DefaultCellStyle.SelectionForeColor = Color.Black;
            this.gridVencimientos.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(45, 45, 65);
            this.gridVencimientos.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.gridVencimientos.GridColor = Color.FromArgb(70, 70, 90);

            // 
            // FormDashboard
            // 
            this.BackColor = Color.FromArgb(30, 30, 46);
            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.tableCharts);
            this.Controls.Add(this.pnlVencimientos);
            this.Controls.Add(this.flowKpis);
            this.Name = "FormDashboard";
            this.Text = "Inicio";
            this.tableCharts.ResumeLayout(false);
            this.pnlVencimientos.ResumeLayout(false);
            this.pnlVencimientos.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridVencimientos)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds one fixed-size 220 by 100 card with a title and a large value label; the value
        /// label is returned through lblValueOut so the caller can update it later.
        /// </summary>
        private Panel CreateKpiCard(string title, Color gradientStart, Color gradientEnd, out Label lblValueOut)
        {
            var pnl = new Panel();
            pnl.Size = new Size(220, 100);
            pnl.Margin = new Padding(0, 0, 15, 15);
            // The handler captures pnl and both colors, so the gradient is repainted from them on
            // every Paint; the brush and pen are disposed after each use.
            pnl.Paint += (s, e) =>
            {
                using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(pnl.ClientRectangle, gradientStart, gradientEnd, 45f))
                {
                    e.Graphics.FillRectangle(brush, pnl.ClientRectangle);
                }
                using (var pen = new Pen(Color.FromArgb(60, 255, 255, 255), 2))
                {
                    // Insetting by 1 and shrinking by 3 keeps the whole 2 pixel border inside the
                    // client area, for example a rectangle from (1,1) sized 217 by 97 on a 220 by
                    // 100 card.
                    e.Graphics.DrawRectangle(pen, 1, 1, pnl.Width - 3, pnl.Height - 3);
                }
            };

            var lblTitle = new Label();
            lblTitle.Text = title;
            lblTitle.Font = new Font("Segoe UI Semibold", 11F);
            lblTitle.ForeColor = Color.FromArgb(230, 230, 230);
            lblTitle.Location = new Point(18, 12);
            lblTitle.AutoSize = true;
            // A transparent background lets the painted gradient show behind the text instead of a
            // solid label box.
            lblTitle.BackColor = Color.Transparent;

            var lblValue = new Label();
            // Placeholder shown until the Shown handler writes the real value.
            lblValue.Text = "...";
            lblValue.Font = new Font("Segoe UI", 24F, FontStyle.Bold);
            lblValue.ForeColor = Color.White;
            lblValue.Location = new Point(18, 45);
            lblValue.AutoSize = true;
            lblValue.BackColor = Color.Transparent;

            lblValueOut = lblValue;

            pnl.Controls.Add(lblTitle);
            pnl.Controls.Add(lblValue);

            return pnl;
        }

        /// <summary>
        /// Being async void, any exception escaping here would be raised on the UI thread, so the
        /// whole body is wrapped in a try block.
        /// </summary>
        private async void FormDashboard_Shown(object sender, EventArgs e)
        {
            try
            {
                // 1. KPIs
                var kpis = await _service.GetKpis();
                // The form can be closed while the service call is pending, so each await is
                // followed by a disposal check before any control is touched.
                if (this.IsDisposed) return;

                // "C0" formats as currency in the current culture with no decimal places.
                lblKpiDiaValue.Text = kpis.VentasHoy.ToString("C0");
                lblKpiMesValue.Text = kpis.VentasMes.ToString("C0");
                lblKpiCantValue.Text = kpis.CantidadVentasHoy.ToString();
                
                // Hiding the card removes it from the flow panel, so with zero low-stock items
                // only three cards are shown.
                if (kpis.LowStockCount > 0)
                {
                    pnlKpiStock.Visible = true;
                    lblKpiStockValue.Text = kpis.LowStockCount.ToString();
                }
                else
                {
                     pnlKpiStock.Visible = false;
                }

                // 2. Line Chart (Ventas por Día)
                var vSemana = await _service.GetVentasSemana();
                if (this.IsDisposed) return;

                plotVentasSemana.Plot.Clear();
                plotVentasSemana.Plot.FigureBackground.Color = ScottPlot.Color.FromHex("#282840");
                plotVentasSemana.Plot.DataBackground.Color = ScottPlot.Color.FromHex("#1E1E2E");

                plotVentasSemana.Plot.Axes.Bottom.Label.Text = "Fecha";
                plotVentasSemana.Plot.Axes.Left.Label.Text = "Ventas ($)";
                plotVentasSemana.Plot.Axes.Bottom.Label.ForeColor = ScottPlot.Color.FromHex("#AAAAAA");
                plotVentasSemana.Plot.Axes.Left.Label.ForeColor = ScottPlot.Color.FromHex("#AAAAAA");
                plotVentasSemana.Plot.Axes.Bottom.TickLabelStyle.ForeColor = ScottPlot.Color.FromHex("#888888");
                plotVentasSemana.Plot.Axes.Left.TickLabelStyle.ForeColor = ScottPlot.Color.FromHex("#888888");

                plotVentasSemana.Plot.Title("Ventas - Últimos 7 Días");
                plotVentasSemana.Plot.Axes.Title.Label.ForeColor = ScottPlot.Color.FromHex("#FFFFFF");
                plotVentasSemana.Plot.Axes.Title.Label.FontSize = 18;

                // Points are plotted at index positions 0 to Count-1, and the day names are
                // attached later as tick labels.
                double[] values = vSemana.Select(x => (double)x.Total).ToArray();
                double[] positions = Enumerable.Range(0, vSemana.Count).Select(x => (double)x).ToArray();

                var lineColor = ScottPlot.Color.FromHex("#00D9A5");
                var fillColor = ScottPlot.Color.FromHex("#00D9A5").WithAlpha(45);

                // Each tuple is (x, upper, lower) with lower fixed at 0, so the translucent fill
                // covers the area under the line.
                var fillTuples = positions
                    .Select((x, idx) => (x, values[idx], 0d))
                    .ToArray();
                var fillPlot = plotVentasSemana.Plot.Add.FillY(fillTuples);
                fillPlot.FillColor = fillColor;
                fillPlot.LineWidth = 0;

                var scatter = plotVentasSemana.Plot.Add.Scatter(positions, values);
                scatter.LineWidth = 2.5f;
                scatter.MarkerSize = 9;
                scatter.Color = lineColor;
                scatter.LineColor = lineColor;
                scatter.MarkerStyle.Shape = ScottPlot.MarkerShape.FilledCircle;
                scatter.MarkerStyle.FillColor = lineColor;
                scatter.MarkerStyle.LineColor = ScottPlot.Color.FromHex("#FFFFFF");
                scatter.MarkerStyle.LineWidth = 1.5f;

                for (int i = 0; i < vSemana.Count; i++)
                {
                    // Days with zero sales get no value label.
                    if (values[i] > 0)
                    {
                        // Values are shortened by size: 1,500,000 gives "$1.5M", 2,300 gives
                        // "$2.3k" and 850 gives "$850".
                        string label = values[i] >= 1_000_000
                            ? $"${values[i] / 1_000_000:0.#}M"
                            : values[i] >= 1000
                                ? $"${values[i] / 1000:0.#}k"
                                : $"${values[i]:0}";
                        var txt = plotVentasSemana.Plot.Add.Text(label, positions[i], values[i]);
                        txt.LabelFontColor = ScottPlot.Color.FromHex("#FFFFFF");
                        txt.LabelFontSize = 9;
                        txt.LabelBold = true;
                        // A negative vertical offset lifts the label above its marker.
                        txt.OffsetY = -14;
                    }
                }

                // Manual ticks place exactly one labelled tick per day at its index instead of
                // automatic numeric ticks.
                var dateTicks = new ScottPlot.TickGenerators.NumericManual();
                for (int i = 0; i < vSemana.Count; i++)
                {
                    dateTicks.AddMajor(i, vSemana[i].Fecha);
                }
                plotVentasSemana.Plot.Axes.Bottom.TickGenerator = dateTicks;
                
                // The fallback of 1 keeps the Y range from collapsing to zero when every value is
                // zero; otherwise the top is 30% above the peak, so a peak of 10,000 gives a limit
                // of 13,000.
                double maxVal = values.Length > 0 && values.Max() > 0 ? values.Max() : 1;
                // For seven days the X range runs from -0.3 to 6.3, leaving a small margin around
                // the first and last points.
                plotVentasSemana.Plot.Axes.SetLimits(-0.3, vSemana.Count - 0.7, 0, maxVal * 1.3);
                
                // Forzar redibujado para que aparezca sin necesidad de redimensionar
                plotVentasSemana.Refresh();

                // 3. Bar Chart (Top Productos)
                var tProd = await _service.GetTopProductos();
                if (this.IsDisposed) return;

                plotTopProductos.Plot.Clear();
                plotTopProductos.Plot.FigureBackground.Color = ScottPlot.Color.FromHex("#282840");
                plotTopProductos.Plot.DataBackground.Color = ScottPlot.Color.FromHex("#1E1E2E");
                plotTopProductos.Plot.Title("Top 5 Productos");
                plotTopProductos.Plot.Axes.Title.Label.ForeColor = ScottPlot.Color.FromHex("#FFFFFF");
                plotTopProductos.Plot.Axes.Title.Label.FontSize = 18;
                
                // Asegurar visualización de labels
                plotTopProductos.Plot.Axes.Bottom.TickLabelStyle.ForeColor = ScottPlot.Color.FromHex("#888888");
                plotTopProductos.Plot.Axes.Left.TickLabelStyle.ForeColor = ScottPlot.Color.FromHex("#888888");

                // With no products the chart keeps only its title and background.
                if (tProd.Count > 0)
                {
                    // Five colors are reused in order through the modulo below.
                    var colors = new[] { ScottPlot.Color.FromHex("#FF6B6B"), ScottPlot.Color.FromHex("#FFD93D"), 
                                         ScottPlot.Color.FromHex("#6BCB77"), ScottPlot.Color.FromHex("#4D96FF"), ScottPlot.Color.FromHex("#C9B1FF") };
                    var bars = new System.Collections.Generic.List<ScottPlot.Bar>();
                    for (int i = 0; i < tProd.Count; i++)
                    {
                        bars.Add(new ScottPlot.Bar
                        {
                            Position = i,
                            Value = tProd[i].Cantidad,
                            FillColor = colors[i % colors.Length],
                            Label = tProd[i].Cantidad.ToString()
                        });
                    }
                    var bp = plotTopProductos.Plot.Add.Bars(bars.ToArray());
                    bp.ValueLabelStyle.ForeColor = ScottPlot.Color.FromHex("#FFFFFF");
                    bp.ValueLabelStyle.FontSize = 11;
                    bp.ValueLabelStyle.Bold = true;

                    var barTicks = new ScottPlot.TickGenerators.NumericManual();
                    for (int i = 0; i < tProd.Count; i++)
                    {
                        string prodName = tProd[i].Producto;
                        // Names over 15 characters are cut to 15 and given "..." so the rotated
                        // tick labels stay short.
                        if (prodName.Length > 15) prodName = prodName.Substring(0, 15) + "...";
                        barTicks.AddMajor(i, prodName);
                    }
                    plotTopProductos.Plot.Axes.Bottom.TickGenerator = barTicks;
                    plotTopProductos.Plot.Axes.Bottom.TickLabelStyle.Rotation = 30;
                    plotTopProductos.Plot.Axes.Bottom.TickLabelStyle.Alignment = ScottPlot.Alignment.MiddleLeft;
                    plotTopProductos.Plot.Axes.Bottom.TickLabelStyle.ForeColor = ScottPlot.Color.FromHex("#CCCCCC");
                    plotTopProductos.Plot.Axes.Left.Label.Text = "Cant. Vendida";
                    plotTopProductos.Plot.Axes.Left.Label.ForeColor = ScottPlot.Color.FromHex("#AAAAAA");
                    
                    // The X range is fitted around the bars; then only the bottom and top are set.
                    // The 20% headroom keeps the value labels inside the plot.
                    plotTopProductos.Plot.Axes.AutoScaleX();
                    // For a top quantity of 40 the Y axis runs from -0.5 to 48.
                    plotTopProductos.Plot.Axes.SetLimits(bottom: -0.5, top: tProd.Max(d => d.Cantidad) * 1.2);
                }
                
                // Forzar redibujado para que aparezca sin necesidad de redimensionar
                plotTopProductos.Refresh();

                // 4. Pie Chart (Medios de Pago Mes)
                var vMedios = await _service.GetVentasMediosPagoMes();
                if (this.IsDisposed) return;

                plotMediosPago.Plot.Clear();
                plotMediosPago.Plot.FigureBackground.Color = ScottPlot.Color.FromHex("#282840");
                plotMediosPago.Plot.DataBackground.Color = ScottPlot.Color.FromHex("#282840");
                plotMediosPago.Plot.Title("Medios de Pago");
                plotMediosPago.Plot.Axes.Title.Label.ForeColor = ScottPlot.Color.FromHex("#FFFFFF");
                plotMediosPago.Plot.Axes.Title.Label.FontSize = 14;
                // A pie has no meaningful axes, so all four are hidden along with the legend;
                // slice labels carry the names.
                plotMediosPago.Plot.Axes.Bottom.IsVisible = false;
                plotMediosPago.Plot.Axes.Left.IsVisible = false;
                plotMediosPago.Plot.Axes.Right.IsVisible = false;
                plotMediosPago.Plot.Axes.Top.IsVisible = false;
                plotMediosPago.Plot.HideLegend();

                if (vMedios.Count > 0)
                {
                    // Totals are passed raw; the pie sizes each slice by its share of the sum.
                    double[] mediosValues = vMedios.Select(x => (double)x.Total).ToArray();
                    var pie = plotMediosPago.Plot.Add.Pie(mediosValues);
                    pie.ExplodeFraction = 0;

                    var slicesColors = new[] { 
                        ScottPlot.Color.FromHex("#00D9A5"), 
                        ScottPlot.Color.FromHex("#FF9F43"), 
                        ScottPlot.Color.FromHex("#7367F0"), 
                        ScottPlot.Color.FromHex("#EA5455"), 
                        ScottPlot.Color.FromHex("#00CFE8")
                    };

                    for (int i = 0; i < vMedios.Count; i++)
                    {
                        string labelTxt = vMedios[i].MetodoPago;
                        if (labelTxt.Length > 10) labelTxt = labelTxt.Substring(0, 10);
                        // Slices follow the same order as vMedios, so index i labels the matching
                        // payment method with up to 10 characters of its name and its currency
                        // total on a second line.
                        pie.Slices[i].LabelText = $"{labelTxt}\n{vMedios[i].Total:C0}";
                        pie.Slices[i].LabelFontSize = 9;
                        pie.Slices[i].LabelFontColor = ScottPlot.Color.FromHex("#FFFFFF");
                        pie.Slices[i].FillColor = slicesColors[i % slicesColors.Length];
                    }
                    
                    // Quitar márgenes innecesarios
                    plotMediosPago.Plot.Axes.Margins(0, 0);
                    // Frameless removes the space normally reserved for axes, giving the pie the
                    // whole panel.
                    plotMediosPago.Plot.Layout.Frameless();
                }
                
                // Forzar redibujado para que aparezca sin necesidad de redimensionar
                plotMediosPago.Refresh();

                // 5. Vencimientos
                var vVenc = await _service.GetProximosVencimientos(7);
                if (this.IsDisposed) return;

                // The grid takes its rows directly from the returned list; there are no add or
                // delete rows and it is read-only.
                this.gridVencimientos.DataSource = vVenc;
                // The title shows the count of due items in orange, or a green message when there
                // are none.
                if (vVenc.Count == 0)
                {
                    lblVencimientosTitulo.Text = "Próximos Vencimientos (No hay cuotas próximas a vencer)";
                    lblVencimientosTitulo.ForeColor = Color.LightGreen;
                }
                else
                {
                    lblVencimientosTitulo.Text = $"Próximos Vencimientos ({vVenc.Count})";
                    lblVencimientosTitulo.ForeColor = Color.Orange;
                }
            }
            catch (Exception)
            {
                // Fallo silencioso o mostrar vacío
                if (!this.IsDisposed)
                {
                    // Only the day-sales card reports the failure; charts and labels not yet
                    // reached keep their previous contents, such as the "..." placeholder.
                    lblKpiDiaValue.Text = "Error";
                }
            }
        }
    }
}
