/*
 * Adds a MovimientoStock row to the given context for a stock change of one product or variant,
 * without saving, so the caller's SaveChanges writes it together with its other changes.
 */
using Microsoft.EntityFrameworkCore;
using System;
using PrivaNo.Data;
using PrivaNo.Core.Entities;

namespace PrivaNo.Core.Services
{
    public static class StockService
    {
        public static void RegistrarAjuste(AppDbContext context, int productoId, int? varianteId, decimal stockAnterior, decimal stockNuevo, string motivo, int? ventaId = null)
        {
            // Equal values add nothing, so a zero Cantidad is never logged.
            if (stockAnterior == stockNuevo) return; // No change, no log needed

            decimal diferencia = stockNuevo - stockAnterior;
            // Only the motivo "Venta" yields Entrada or Salida by sign; any other motivo is logged
            // as Ajuste. For example, 10 to 7 with "Venta" gives Salida and Cantidad -3.
            string tipo = diferencia > 0 ? (motivo == "Venta" ? "Entrada" : "Ajuste") : (motivo == "Venta" ? "Salida" : "Ajuste");

            var movimiento = new MovimientoStock
            {
                ProductoId = productoId,
                VarianteArticuloId = varianteId,
                Tipo = tipo,
                Cantidad = diferencia,
                StockAnterior = stockAnterior,
                StockNuevo = stockNuevo,
                Motivo = motivo,
                VentaId = ventaId,
                Fecha = DateTime.Now
            };

            context.MovimientosStock.Add(movimiento);
        }
    }
}
