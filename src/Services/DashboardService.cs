/*
 * Computes dashboard figures from sales, current-account movements and products: today's and
 * month-to-date takings, a seven-day series, the top five products, totals per payment method and
 * upcoming instalment due dates. Each method opens and disposes its own AppDbContext, and it pulls
 * only completed sales or the movement types it needs. It then groups and sums in memory before
 * filling one of the nested DTOs. The methods share no state, so they can be called alone or in
 * any order.
 */
using Microsoft.EntityFrameworkCore;
using PrivaNo.Data;

namespace PrivaNo.Services;

public class DashboardService
{
    // ✅ KPIs de hoy
    public async Task<KpiDto> GetKpis()
    {
        using var db = new AppDbContext();

        // Today's window is half-open, from midnight up to but not including the next midnight, so
        // late-day records count exactly once.
        var hoy = DateTime.Today;
        var primerDiaMes = new DateTime(hoy.Year, hoy.Month, 1);
        var manana = hoy.AddDays(1);

        // Ventas de hoy (no incluye Cuenta Corriente)
        var ventasHoyLista = await db.Ventas
            .Where(v => v.Fecha >= hoy && v.Fecha < manana
                     && v.Estado == "COMPLETADA"
                     && v.MetodoPago != "Cuenta Corriente")
            .Select(v => v.Total)
            .ToListAsync();

        // Cobros de cuenta corriente hoy
        var pagosCCHoy = await db.MovimientosCuenta
            .Where(m => m.TipoMovimiento == "Pago"
                     && m.Fecha >= hoy
                     && m.Fecha < manana)
            .Select(m => m.Monto)
            .ToListAsync();

        // Today's takings add current-account payments received today to direct sales, and
        // Math.Abs gives a positive amount whatever sign the summed payments have. For example,
        // sales of 100 and 50 plus a payment of -30 give 180, while the count stays 2 because it
        // covers only direct sales.
        decimal ventasHoy = ventasHoyLista.Sum() + Math.Abs(pagosCCHoy.Sum());
        int cantidadVentasHoy = ventasHoyLista.Count;

        // Ventas del mes
        var ventasMes = await db.Ventas
            .Where(v => v.Fecha >= primerDiaMes && v.Estado == "COMPLETADA")
            .Select(v => v.Total)
            .ToListAsync();

        // Low stock — productos con stock bajo o igual al mínimo
        var lowStock = await db.Productos
            .Where(p => p.Activo && p.StockActual <= p.StockMinimo)
            .CountAsync();

        // Unlike today's figure, the month total includes current-account sales and leaves out
        // payments on them.
        return new KpiDto
        {
            VentasHoy          = ventasHoy,
            CantidadVentasHoy  = cantidadVentasHoy,
            VentasMes          = ventasMes.Sum(),
            LowStockCount      = lowStock,
        };
    }

    // 📈 Ventas últimos 7 días
    public async Task<List<VentasSemanaDto>> GetVentasSemana()
    {
        using var db = new AppDbContext();

        var hoy = DateTime.Today;
        // Going back six days yields seven calendar days including today. With no upper bound,
        // sales dated after today are fetched but never shown.
        var hace7dias = hoy.AddDays(-6);

        var ventas = await db.Ventas
            .Where(v => v.Fecha >= hace7dias && v.Estado == "COMPLETADA")
            .Select(v => new { v.Fecha, v.Total })
            .ToListAsync();

        var resumen = ventas
            .GroupBy(v => v.Fecha.Date)
            .ToDictionary(
                g => g.Key,
                g => g.Sum(x => x.Total));

        var semana = new List<VentasSemanaDto>();
        // Looping from 6 down to 0 lists the days oldest first, and days without sales get 0, so
        // there are always seven entries. If today is 10/05, the labels run from 04/05 to 10/05.
        for (int i = 6; i >= 0; i--)
        {
            var fecha = hoy.AddDays(-i);
            semana.Add(new VentasSemanaDto
            {
                Fecha = fecha.ToString("dd/MM"),
                Total = resumen.ContainsKey(fecha) ? resumen[fecha] : 0
            });
        }

        return semana;
    }

    // 🏆 Top 5 productos del mes
    public async Task<List<TopProductoDto>> GetTopProductos()
    {
        using var db = new AppDbContext();

        var mesActual = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        var detalles = await db.VentaDetalles
            .Where(d => d.Venta.Fecha >= mesActual && d.Venta.Estado == "COMPLETADA")
            .Select(d => new { d.NombreProducto, d.Cantidad })
            .ToListAsync();

        // Quantities are summed per product name, so different products sharing a name merge, and
        // the int cast truncates any fractional total.
        return detalles
            .GroupBy(d => d.NombreProducto)
            .Select(g => new TopProductoDto
            {
                Producto = g.Key,
                Cantidad = (int)g.Sum(x => x.Cantidad)
            })
            .OrderByDescending(x => x.Cantidad)
            .Take(5)
            .ToList();
    }

    // 💳 Distribución por medio de pago del mes
    public async Task<List<VentasMedioPagoDto>> GetVentasMediosPagoMes()
    {
        using var db = new AppDbContext();

        var mesActual = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        // Ventas directas del mes
        var ventas = await db.Ventas
            .Where(v => v.Fecha >= mesActual && v.Estado == "COMPLETADA")
            .Select(v => new { v.MetodoPago, v.Total })
            .ToListAsync();

        return ventas
            .GroupBy(v => string.IsNullOrEmpty(v.MetodoPago) ? "Efectivo" : v.MetodoPago!)
            .Select(g => new VentasMedioPagoDto { MetodoPago = g.Key, Total = g.Sum(x => x.Total) })
            .OrderByDescending(x => x.Total)
            .ToList();
    }

    // 📅 Próximos vencimientos de cuota (15 días por defecto)
    // Cuenta deudas e intereses de cuenta corriente que no estén pagados.
    public async Task<List<VencimientoDto>> GetProximosVencimientos(int dias = 15)
    {
        using var db = new AppDbContext();
        // The limit counts from the current time rather than midnight, and there is no lower
        // bound, so overdue unpaid instalments are listed too, earliest first.
        var limite = DateTime.Now.AddDays(dias);

        var lista = await db.MovimientosCuenta
            .Include(m => m.Cliente)
            .Where(m =>
                // Deudas reales de cuenta corriente
                (m.TipoMovimiento == "Deuda" || m.TipoMovimiento == "Interes")
                && m.EstadoCuota != "Pagada"
                && m.EstadoCuota != "Completado"
                && m.FechaVencimiento != null
                && m.FechaVencimiento <= limite)
            .OrderBy(m => m.FechaVencimiento)
            .ToListAsync();

        // Monto is what remains of the instalment, with missing amounts taken as 0; for example, a
        // 500 instalment with 200 paid shows 300. A movement with no loaded client shows N/A.
        return lista.Select(m => new VencimientoDto
        {
            Cliente     = m.Cliente?.Nombre ?? "N/A",
            Fecha       = m.FechaVencimiento!.Value,
            Cuota       = $"{m.CuotaActual}/{m.Cuotas}",
            Monto       = (m.MontoCuota ?? 0) - (m.MontoPagado ?? 0),
            Descripcion = m.Descripcion
        }).ToList();
    }
    // DTOs
    public class KpiDto
    {
        public decimal VentasHoy { get; set; }
        public decimal VentasMes { get; set; }
        public int CantidadVentasHoy { get; set; }
        public int LowStockCount { get; set; }
    }

    public class VentasSemanaDto
    {
        /// <summary>
        /// Holds the day as a dd/MM label, not as a date.
        /// </summary>
        public string? Fecha { get; set; }
        public decimal Total { get; set; }
    }

    public class TopProductoDto
    {
        public string? Producto { get; set; }
        public int Cantidad { get; set; }
    }

    public class VentasMedioPagoDto
    {
        public string? MetodoPago { get; set; }
        public decimal Total { get; set; }
    }

    public class VencimientoDto
    {
        public string? Cliente { get; set; }
        public DateTime Fecha { get; set; }
        public string? Cuota { get; set; }
        public decimal Monto { get; set; }
        public string? Descripcion { get; set; }
    }
}
