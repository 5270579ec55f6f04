/*
 * Manages suppliers on one context held per service instance. It creates and updates after
 * validation, and it deactivates a supplier instead of deleting it. GetAll reads untracked rows;
 * the other methods use tracked rows from the same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using Microsoft.EntityFrameworkCore;

namespace PrivaNo.Core.Services;

public class ProveedorService
{
    private readonly AppDbContext _context;

    public ProveedorService()
    {
        _context = new AppDbContext();
    }

    /// <summary>
    /// Read untracked, so the list shows what other windows saved since.
    /// </summary>
    public List<Proveedor> GetAll(bool incluirInactivos = false)
    {
        return _context.Proveedores.AsNoTracking()
            .Where(p => incluirInactivos || p.Activo)
            .OrderBy(p => p.Nombre)
            .ToList();
    }

    public Proveedor? GetById(int id)
    {
        return _context.Proveedores.Find(id);
    }

    public void Create(Proveedor proveedor)
    {
        Validate(proveedor);
        _context.Proveedores.Add(proveedor);
        _context.SaveChanges();
    }

    public void Update(Proveedor proveedor)
    {
        Validate(proveedor);
        // Only these fields are copied; Activo is not, so an update never reactivates a supplier.
        // An unknown Id changes nothing.
        var existing = _context.Proveedores.Find(proveedor.Id);
        if (existing != null)
        {
            existing.Nombre = proveedor.Nombre;
            existing.Telefono = proveedor.Telefono;
            existing.Email = proveedor.Email;
            existing.Direccion = proveedor.Direccion;
            existing.CUIT = proveedor.CUIT;
            existing.Observaciones = proveedor.Observaciones;
            _context.SaveChanges();
        }
    }

    public void Delete(int id)
    {
        // Soft delete
        var prov = _context.Proveedores.Find(id);
        if (prov != null)
        {
            // Inactive suppliers drop out of GetAll unless incluirInactivos is set.
            prov.Activo = false;
            _context.SaveChanges();
        }
    }

    private void Validate(Proveedor proveedor)
    {
        // Blank or whitespace names are rejected before any query.
        if (string.IsNullOrWhiteSpace(proveedor.Nombre))
            throw new ArgumentException("El nombre es obligatorio.");

        // Validacion de CUIT duplicado (si tiene)
        if (!string.IsNullOrWhiteSpace(proveedor.CUIT))
        {
            // A CUIT must be unique among active suppliers. Excluding the same Id lets an update
            // keep its own CUIT, and an inactive supplier never blocks one.
            var existente = _context.Proveedores.FirstOrDefault(p => p.CUIT == proveedor.CUIT && p.Id != proveedor.Id && p.Activo);
            if (existente != null)
                throw new InvalidOperationException("Ya existe un proveedor con este CUIT.");
        }
    }
}
