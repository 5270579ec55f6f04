/*
 * Each report opens its own AppDbContext and filters sales to the requested days. For the
 * summaries, only the needed columns are pulled into memory, where LINQ to Objects groups, sums
 * and sorts them. EnRango holds the day-range rule shared by the sale list and the cashier and
 * payment summaries; the product ranking repeats the same bounds through each line's Venta.
 */
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;

namespace PrivaNo.Services;

/// <summary>
/// Reports over a date range. Both dates count as whole days: the range runs from the start of
/// desde to the end of hasta. The summaries count finished ("COMPLETADA") sales only.
/// </summary>
public class ReportService
{
    private static IQueryable<Venta> EnRango(AppDbContext db, DateTime desde, DateTime hasta)
    {
        var inicio = desde.Date;
        // The upper bound is the exclusive midnight after hasta: desde on day 3 at 15:30 and hasta
        // on day 5 at 09:00 give 00:00 of day 3 up to, but not including, 00:00 of day 6, so sales
        // late on day 5 still count.
        var fin = hasta.Date.AddDays(1);
        return db.Ventas.Where(v => v.Fecha >= inicio && v.Fecha < fin);
    }

    public async Task<List<Venta>> GetVentasPorRango(DateTime desde, DateTime hasta)
    {
        using var db = new AppDbContext();
        // Unlike the summaries, this list keeps every Estado, newest first, with Cliente loaded.
        return await EnRango(db, desde, hasta)
            .Include(v => v.Cliente)
            .OrderByDescending(v => v.Fecha)
            .ToListAsync();
    }

    /// <summary>
    /// Grouped by the product name stored on each sale line, like the dashboard's top products,
    /// so free items without a product are ranked too.
    /// </summary>
    public async Task<List<ProductoVendidoDto>> GetProductosMasVendidos(DateTime desde, DateTime hasta, int top)
    {
        using var db = new AppDbContext();
        var inicio = desde.Date;
        var fin = hasta.Date.AddDays(1);
        var lineas = await db.VentaDetalles
            .Where(d => d.Venta.Fecha >= inicio && d.Venta.Fecha < fin && d.Venta.Estado == "COMPLETADA")
            .Select(d => new { d.NombreProducto, d.Cantidad, d.Subtotal })
            .ToListAsync();

        // Lines with the same name merge, and a null name forms its own group. The sort is stable,
        // so equal quantities keep the order in which their names first appear. A top of zero or
        // less yields an empty list.
        return lineas
            .GroupBy(d => d.NombreProducto)
            .Select(g => new ProductoVendidoDto { Producto = g.Key, Cantidad = g.Sum(x => x.Cantidad), TotalGenerado = g.Sum(x => x.Subtotal) })
            .OrderByDescending(x => x.Cantidad)
            .Take(top)
            .ToList();
    }

    public async Task<List<VentasPorCajeroDto>> GetVentasPorCajero(DateTime desde, DateTime hasta)
    {
        using var db = new AppDbContext();
        var ventas = await EnRango(db, desde, hasta)
            .Where(v => v.Estado == "COMPLETADA")
            .Select(v => new { v.Cajero, v.Total })
            .ToListAsync();

        // Null and empty cashier names fall into one "N/A" group.
        return ventas
            .GroupBy(v => string.IsNullOrEmpty(v.Cajero) ? "N/A" : v.Cajero!)
            .Select(g => new VentasPorCajeroDto { Cajero = g.Key, CantidadVentas = g.Count(), TotalVendido = g.Sum(x => x.Total) })
            .OrderByDescending(x => x.TotalVendido)
            .ToList();
    }

    public async Task<List<VentasPorMetodoPagoDto>> GetVentasPorMetodoPago(DateTime desde, DateTime hasta)
    {
        using var db = new AppDbContext();
        var ventas = await EnRango(db, desde, hasta)
            .Where(v => v.Estado == "COMPLETADA")
            .Select(v => new { v.MetodoPago, v.Total })
            .ToListAsync();

        // A blank method is counted as "Efectivo" and so merges with sales stored as "Efectivo";
        // grouping is case-sensitive.
        return ventas
            .GroupBy(v => string.IsNullOrEmpty(v.MetodoPago) ? "Efectivo" : v.MetodoPago)
            .Select(g => new VentasPorMetodoPagoDto { MetodoPago = g.Key, CantidadVentas = g.Count(), TotalVendido = g.Sum(x => x.Total) })
            .OrderByDescending(x => x.TotalVendido)
            .ToList();
    }

    /// <summary>
    /// Any Estado is returned, and the result is null when no sale has this id.
    /// </summary>
    public async Task<Venta?> GetVentaConDetalles(int id)
    {
        using var db = new AppDbContext();
        return await db.Ventas
            .Include(v => v.Cliente)
            .Include(v => v.Detalles)
            .FirstOrDefaultAsync(v => v.Id == id);
    }

    // DTOs
    public class ProductoVendidoDto
    {
        public string? Producto { get; set; }
        public decimal Cantidad { get; set; }
        public decimal TotalGenerado { get; set; }
    }

    public class VentasPorCajeroDto
    {
        public string? Cajero { get; set; }
        public int CantidadVentas { get; set; }
        public decimal TotalVendido { get; set; }
    }

    public class VentasPorMetodoPagoDto
    {
        public string? MetodoPago { get; set; }
        public int CantidadVentas { get; set; }
        public decimal TotalVendido { get; set; }
    }
}
