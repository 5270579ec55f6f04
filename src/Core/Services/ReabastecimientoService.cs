/*
 * Lists active products at or below their minimum stock, optionally for a single supplier, and
 * loads each product's supplier.
 */
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNo.Core.Services
{
    public class ReabastecimientoService
    {
        private readonly AppDbContext _context;

        public ReabastecimientoService()
        {
            _context = new AppDbContext();
        }

        public List<Producto> GetProductosBajoStock(int? proveedorId = null)
        {
            var query = _context.Productos
                .Include(p => p.Proveedor)
                .Where(p => p.Activo && p.StockActual <= p.StockMinimo);

            if (proveedorId.HasValue)
            {
                query = query.Where(p => p.ProveedorId == proveedorId.Value);
            }

            // Sorted by supplier name, then product name, so each supplier's items come together
            // for ordering.
            return query.OrderBy(p => p.Proveedor.Nombre).ThenBy(p => p.Nombre).ToList();
        }
    }
}
