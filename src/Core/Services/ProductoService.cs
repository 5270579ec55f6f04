/*
 * Reads active products, loading each product's supplier, through one context kept for the life of
 * the service. Both queries sort by name; GetByProveedor can keep only products at or below their
 * minimum stock.
 */
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNo.Core.Services
{
    public class ProductoService
    {
        private readonly AppDbContext _context;

        public ProductoService()
        {
            _context = new AppDbContext();
        }

        public List<Producto> GetAll()
        {
            return _context.Productos
                .Include(p => p.Proveedor)
                .Include(p => p.Categoria)
                .Where(p => p.Activo)
                .OrderBy(p => p.Nombre)
                .ToList();
        }

        public List<Producto> GetByProveedor(int proveedorId, bool soloBajoStock = false)
        {
            var query = _context.Productos
                .Include(p => p.Proveedor)
                .Where(p => p.Activo && p.ProveedorId == proveedorId);

            if (soloBajoStock)
            {
                // Stock equal to the minimum counts as low.
                query = query.Where(p => p.StockActual <= p.StockMinimo);
            }

            return query.OrderBy(p => p.Nombre).ToList();
        }
    }
}
