using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;

namespace PrivaNo.Core.Services
{
    /// <summary>
    /// Owns one AppDbContext for its whole lifetime, so tracked entities stay cached across calls
    /// until a sale is finalized.
    /// </summary>
    public class VentaService
    {
        private readonly AppDbContext _context;

        public VentaService()
        {
            _context = new AppDbContext();
        }

        public Producto? GetProductoByCodigo(string codigo)
        {
            return _context.Productos
                .Include(p => p.Categoria)
                .FirstOrDefault(p => p.Codigo == codigo && p.Activo);
        }

        public List<Producto> GetProductosByBusqueda(string termino)
        {
            // A blank term returns an empty list instead of every active product.
            if (string.IsNullOrWhiteSpace(termino)) return new List<Producto>();
            
            termino = termino.ToLower();
            // The code must match in full. The name may match in part, and both ignore case.
            return _context.Productos
                .Include(p => p.Categoria)
                .Where(p => p.Activo && 
                           (p.Codigo.ToLower() == termino || p.Nombre.ToLower().Contains(termino)))
                .Take(20) // Limit results for performance
                .ToList();
        }

        public Venta? GetVentaByNumeroTicket(int numeroTicket)
        {
            return _context.Ventas
                .Include(v => v.Detalles)
                .Include(v => v.Cliente)
                .FirstOrDefault(v => v.NumeroFactura == numeroTicket);
        }

        public void CalcularTotales(Venta venta)
        {
            venta.Subtotal = venta.Detalles.Sum(d => d.Subtotal);
            // Recargo is not included here, so Total = Subtotal - Descuento, e.g. 100 - 10 = 90.
            venta.Total = venta.Subtotal - venta.Descuento;
        }

        /// <summary>
        /// Deducts stock, takes the next ticket number and saves the sale in one transaction. Any
        /// throw rolls back everything, including the number increment.
        /// </summary>
        public void FinalizarVenta(Venta venta)
        {
            var strategy = _context.Database.CreateExecutionStrategy();
            
            strategy.Execute(() => 
            {
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        // Other registers may sell on the same database: rows cached by earlier
                        // sales (or left by a failed one) are dropped, so stock is read fresh.
                        foreach (var entry in _context.ChangeTracker.Entries().ToList()) entry.State = EntityState.Detached;

                        // 1. Update Stock
                        var movimientos = new List<MovimientoStock>();
                        foreach (var detalle in venta.Detalles)
                        {
                            // Lines without ProductoId don't touch stock and get no log rows.
                            if (detalle.ProductoId.HasValue)
                            {
                                var producto = _context.Productos.Find(detalle.ProductoId.Value);
                                if (producto == null) throw new Exception("Producto no encontrado: " + detalle.Codigo);
                                
                                decimal stockAnteriorProducto = producto.StockActual;

                                // Check and Update Variant Stock if applicable
                                if (detalle.VarianteArticuloId.HasValue)
                                {
                                    var variante = _context.VariantesArticulo.Find(detalle.VarianteArticuloId.Value);
                                    // If the variant id is not found, the line is checked against
                                    // the product's stock instead, as a plain line.
                                    if (variante == null && producto.StockActual < detalle.Cantidad)
                                        throw new Exception($"Stock insuficiente para {producto.Nombre}. Stock actual: {producto.StockActual}");
                                    if (variante != null)
                                    {
                                        // A variant line is checked against the variant's stock
                                        // only, yet the parent product stock is still reduced
                                        // below.
                                        if (variante.Stock < detalle.Cantidad)
                                        {
                                            throw new Exception($"Stock insuficiente para {producto.Nombre} ({variante.Nombre}).");
                                        }
                                        decimal stockAnteriorVariante = variante.Stock;
                                        variante.Stock -= detalle.Cantidad;
                                        // Create Variant Movement
                                        movimientos.Add(new MovimientoStock
                                        {
                                            ProductoId = producto.Id,
                                            VarianteArticuloId = variante.Id,
                                            Tipo = "Salida",
                                            Cantidad = -detalle.Cantidad,
                                            StockAnterior = stockAnteriorVariante,
                                            StockNuevo = variante.Stock,
                                            Motivo = "Venta",
                                            Fecha = DateTime.Now
                                        });
                                    }
                                }
                                else
                                {
                                    // Standard Product Stock Check
                                    if (producto.StockActual < detalle.Cantidad)
                                        throw new Exception($"Stock insuficiente para {producto.Nombre}. Stock actual: {producto.StockActual}");
                                }

                                // Always update parent product stock
                                producto.StockActual -= detalle.Cantidad;

                                // Create Parent/General Movement
                                movimientos.Add(new MovimientoStock
                                {
                                    ProductoId = producto.Id,
                                    VarianteArticuloId = null, // Explicitly linked to parent
                                    Tipo = "Salida",
                                    Cantidad = -detalle.Cantidad,
                                    StockAnterior = stockAnteriorProducto,
                                    StockNuevo = producto.StockActual,
                                    Motivo = "Venta",
                                    Fecha = DateTime.Now
                                });
                            }
                        }

                        // 2. Update Ticket Number
                        var config = _context.Configuraciones.FirstOrDefault(c => c.Id == 1);
                        if (config == null) throw new Exception("Configuración no encontrada.");

                        // The ticket number comes from the Configuracion row with Id 1 and is only
                        // incremented inside this transaction, so each committed sale gets the
                        // next number. The database raises it (holding the row until commit), so
                        // registers selling at the same moment never share a number.
                        _context.Database.ExecuteSqlRaw("UPDATE Configuraciones SET UltimoNumeroTicket = UltimoNumeroTicket + 1 WHERE Id = 1");
                        _context.Entry(config).Reload();
                        venta.NumeroFactura = config.UltimoNumeroTicket;
                        venta.Fecha = DateTime.Now;

                        // Detach navigation properties to avoid re-saving with stale data
                        venta.Cliente = null;
                        foreach(var d in venta.Detalles) { d.Producto = null; d.Venta = null; }

                        // 3. Save Venta
                        _context.Ventas.Add(venta);
                        // The first save must come first, because it assigns venta.Id, which the
                        // movement rows need.
                        _context.SaveChanges();

                        // 4. Save Movements with VentaId
                        foreach (var mov in movimientos)
                        {
                            mov.VentaId = venta.Id;
                            _context.MovimientosStock.Add(mov);
                        }
                        _context.SaveChanges();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        var inner = ex;
                        while (inner.InnerException != null) inner = inner.InnerException;
                        // Rethrows with the innermost message appended, because EF wraps database
                        // errors in DbUpdateException.
                        throw new Exception(ex.Message + " - Detalle: " + inner.Message);
                    }
                }
            });
        }

        public Configuracion GetConfiguracion()
        {
            // Returns an unsaved default when row 1 is missing, while FinalizarVenta throws in
            // that case.
            return _context.Configuraciones.FirstOrDefault(c => c.Id == 1) ?? new Configuracion();
        }
    }
}
