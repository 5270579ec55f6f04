/*
 * Keeps each customer's current account as MovimientosCuenta rows and works out the balance from
 * them when asked. Each write method first reads the balance from GetSaldo to fill the
 * SaldoAnterior/SaldoNuevo snapshot on the row it adds. RegistrarMovimiento records debts, split
 * into monthly installments, and payments, which it spreads over the oldest unpaid installments.
 * RegistrarPagoCuotaEspecifica pays one chosen installment instead. Every method opens its own
 * short-lived context, so a nested balance read sees only saved rows.
 */
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using System;
using System.Linq;

namespace PrivaNo.Core.Services;

public class CuentaCorrienteService
{
    private AppDbContext NewCtx() => new AppDbContext();

    public decimal GetSaldo(int clienteId)
    {
        using var ctx = NewCtx();
        var movs = ctx.MovimientosCuenta.Where(m => m.ClienteId == clienteId)
                       .Select(m => new { m.Monto, m.TipoMovimiento })
                       .ToList();
        // Types that lower what is owed, matched case-insensitively, so the "Pago" rows written
        // below count as reductions. Any other type, including Deuda and Interes, adds.
        var egresos = new System.Collections.Generic.HashSet<string>(
            new[] { "pago", "descuento", "devolucion", "ajuste_favor", "completado" },
            System.StringComparer.OrdinalIgnoreCase);
        decimal saldo = 0;
        foreach (var m in movs)
        {
            // A row with no type counts as debt.
            var tipo = m.TipoMovimiento ?? "Deuda";
            var esEgreso = egresos.Contains(tipo);
            // Only the type decides direction, never the stored sign. Example: Deuda 1000, Interes
            // 50 and Pago stored as -300 give 750 owed; a negative total is credit. Installment
            // rows with Monto 0 add nothing.
            saldo += esEgreso ? -Math.Abs(m.Monto) : Math.Abs(m.Monto);
        }
        return saldo;
    }

    public void RegistrarMovimiento(int clienteId, decimal monto, string descripcion, int cuotas = 1, int? ventaId = null)
    {
        using var ctx = NewCtx();
        // Runs on a separate context before this movement is added, so the new row is not part of
        // the balance. Signed as GetSaldo: positive owed, negative in the customer's favour.
        decimal saldoActual = GetSaldo(clienteId);
        // A negative monto is new debt; zero or positive is a payment. Example: balance 100 with
        // monto -50 gives 150, with monto 30 gives 70.
        bool esDeuda = monto < 0;
        decimal valorAbs = Math.Abs(monto);
        decimal saldoNuevo = esDeuda ? saldoActual + valorAbs : saldoActual - valorAbs;
        
        var hoy = DateTime.Now;
        // Due on the 10th of next month whatever today's day is; any day in March gives 10 April.
        var fechaVencimiento = new DateTime(hoy.Year, hoy.Month, 10).AddMonths(1);

        // This row is installment 1: Monto holds the full debt so GetSaldo counts it once, while
        // MontoCuota holds one share. For a debt, cuotas must be at least 1, or the share division
        // throws.
        var mov = new MovimientoCuenta
        {
            ClienteId = clienteId,
            VentaId = ventaId,
            Fecha = hoy,
            Descripcion = descripcion,
            TipoMovimiento = esDeuda ? "Deuda" : "Pago",
            Monto = esDeuda ? valorAbs : -valorAbs,
            Cuotas = esDeuda ? cuotas : 1,
            CuotaActual = 1,
            MontoCuota = esDeuda ? valorAbs / cuotas : valorAbs,
            MontoPagado = 0,
            FechaVencimiento = fechaVencimiento,
            EstadoCuota = esDeuda ? "Pendiente" : "Completado",
            SaldoAnterior = saldoActual,
            SaldoNuevo    = saldoNuevo,
            SaldoHistorico= esDeuda ? saldoNuevo : -saldoNuevo,
        };
        ctx.MovimientosCuenta.Add(mov);

        if (!esDeuda)
        {
            // Unpaid Deuda and Interes rows, installments included, are settled oldest due date
            // first, then by Id. The query reads the database, so the new payment row is not among
            // them.
            var cuotas_pendientes = ctx.MovimientosCuenta
                .Where(m => m.ClienteId == clienteId && (m.TipoMovimiento == "Deuda" || m.TipoMovimiento == "Interes") && m.EstadoCuota != "Pagada")
                .OrderBy(m => m.FechaVencimiento)
                .ThenBy(m => m.Id)
                .ToList();

            decimal dineroRestante = valorAbs;
            foreach (var c in cuotas_pendientes)
            {
                if (dineroRestante <= 0) break;
                decimal saldoCuota = (c.MontoCuota ?? 0) - (c.MontoPagado ?? 0);
                if (saldoCuota > 0)
                {
                    // Example: paying 150 against installments owing 100 and 80 marks the first
                    // Pagada with 50 left, then raises the second's MontoPagado by 50 while it
                    // stays Pendiente.
                    if (dineroRestante >= saldoCuota)
                    {
                        c.MontoPagado = c.MontoCuota;
                        c.EstadoCuota = "Pagada";
                        dineroRestante -= saldoCuota;
                    }
                    else
                    {
                        c.MontoPagado = (c.MontoPagado ?? 0) + dineroRestante;
                        dineroRestante = 0;
                    }
                }
            }
        }
        
        // Saving here assigns mov.Id, which the installment rows below need for MovimientoPadreId.
        ctx.SaveChanges();

        if (esDeuda && cuotas > 1)
        {
            for (int i = 2; i <= cuotas; i++)
            {
                fechaVencimiento = fechaVencimiento.AddMonths(1);
                // Installments 2 to cuotas each fall due a month after the previous one, with
                // Monto 0 so the debt is not counted again. Example: 1200 in 3 gives 400 due 10
                // April, 10 May and 10 June.
                var subCuota = new MovimientoCuenta
                {
                    ClienteId = clienteId,
                    VentaId = ventaId,
                    Fecha = hoy,
                    Descripcion = $"{descripcion} (Cuota {i}/{cuotas})",
                    TipoMovimiento = "Deuda",
                    Monto = 0, 
                    Cuotas = cuotas,
                    CuotaActual = i,
                    MontoCuota = valorAbs / cuotas,
                    MontoPagado = 0,
                    FechaVencimiento = fechaVencimiento,
                    EstadoCuota = "Pendiente",
                    MovimientoPadreId = mov.Id,
                    SaldoAnterior  = saldoNuevo,
                    SaldoNuevo     = saldoNuevo,
                    SaldoHistorico = saldoNuevo,
                };
                ctx.MovimientosCuenta.Add(subCuota);
            }
            ctx.SaveChanges();
        }
    }

    public void RegistrarPagoCuotaEspecifica(int clienteId, int cuotaId, decimal monto)
    {
        using var ctx = NewCtx();
        var c = ctx.MovimientosCuenta.Find(cuotaId);
        if (c == null) return;

        decimal saldoActual = GetSaldo(clienteId);
        // Here monto is a positive payment, unlike RegistrarMovimiento's sign rule.
        decimal saldoNuevo = saldoActual - monto;

        var mov = new MovimientoCuenta
        {
            ClienteId = clienteId,
            Fecha = DateTime.Now,
            Descripcion = $"Pago Puntual: Cuota {c.CuotaActual}/{c.Cuotas} de {c.Descripcion}",
            TipoMovimiento = "Pago",
            Monto = -monto,
            Cuotas = 1,
            CuotaActual = 1,
            MontoCuota = monto,
            MontoPagado = monto,
            EstadoCuota = "Completado",
            SaldoAnterior  = saldoActual,
            SaldoNuevo     = saldoNuevo,
            SaldoHistorico = -saldoNuevo,
        };
        ctx.MovimientosCuenta.Add(mov);

        // Only this installment is credited, with no oldest-first allocation. If MontoCuota is
        // null the comparison is false and the state stays.
        c.MontoPagado = (c.MontoPagado ?? 0) + monto;
        if (c.MontoPagado >= c.MontoCuota)
        {
            c.EstadoCuota = "Pagada";
        }

        ctx.SaveChanges();
    }

    public void AplicarRecargoMensual(int clienteId, decimal porcentaje = 5.0m)
    {
        decimal saldoActual = GetSaldo(clienteId);
        // Zero or credit balances get no surcharge.
        if (saldoActual <= 0) return;
        // Example: balance 2000 at 5 percent gives 100, a pending Interes row with SaldoNuevo 2100
        // that payments can settle like an installment.
        decimal recargo = saldoActual * (porcentaje / 100m);
        var hoy = DateTime.Now;
        using var ctx = NewCtx();
        ctx.MovimientosCuenta.Add(new MovimientoCuenta
        {
            ClienteId = clienteId,
            Fecha = hoy,
            Descripcion = $"Mora {porcentaje:0.##}% sobre saldo $ {saldoActual:N2}",
            TipoMovimiento = "Interes",
            Monto = recargo,
            Cuotas = 1,
            CuotaActual = 1,
            MontoCuota = recargo,
            MontoPagado = 0,
            FechaVencimiento = new DateTime(hoy.Year, hoy.Month, 10).AddMonths(1),
            EstadoCuota = "Pendiente",
            SaldoAnterior  = saldoActual,
            SaldoNuevo     = saldoActual + recargo,
            SaldoHistorico = saldoActual + recargo,
        });
        ctx.SaveChanges();
    }

    /// <summary>
    /// Reaches a target balance by posting the difference through RegistrarMovimiento. A negative
    /// difference is recorded as debt and a positive one as a payment, so the row types follow that
    /// method's sign rule. The target uses that rule's sign too (a debt of 1500 is -1500), so the
    /// current balance, positive when owed, is negated.
    /// </summary>
    public void EstablecerSaldo(int clienteId, decimal nuevoSaldoDestino)
    {
        // Example: GetSaldo 1000 becomes -1000; a target of -1500 gives -500, posted as 500 more
        // debt, leaving GetSaldo at 1500.
        decimal saldoActual = -GetSaldo(clienteId);
        decimal diferencia = nuevoSaldoDestino - saldoActual;
        if (diferencia != 0)
        {
            RegistrarMovimiento(clienteId, diferencia, "Ajuste Manual de Saldo");
        }
    }

    public void EditarImporteYRecalcular(int movId, decimal nuevoMontoAbs)
    {
        MovimientoCuenta movModificado;
        int clienteId;
        using (var ctx = NewCtx())
        {
            movModificado = ctx.MovimientosCuenta.Find(movId);
            if (movModificado == null) return;
            clienteId = movModificado.ClienteId;

            // A negative Monto marks a payment; its paid and installment amounts follow the new
            // value where set.
            if (movModificado.Monto < 0)
            {
                movModificado.Monto = -nuevoMontoAbs;
                if (movModificado.MontoPagado != null) movModificado.MontoPagado = nuevoMontoAbs;
                if (movModificado.MontoCuota != null) movModificado.MontoCuota = nuevoMontoAbs;
            }
            else
            {
                movModificado.Monto = nuevoMontoAbs;
                // A parent debt with installments splits the new total evenly over itself and its
                // children, e.g. 900 over 3 gives 300 each.
                if (movModificado.MovimientoPadreId == null && (movModificado.Cuotas ?? 1) > 1)
                {
                    decimal montoPorCuota = nuevoMontoAbs / (movModificado.Cuotas ?? 1);
                    movModificado.MontoCuota = montoPorCuota;
                    var hijos = ctx.MovimientosCuenta.Where(m => m.MovimientoPadreId == movModificado.Id).ToList();
                    foreach(var hijo in hijos)
                        hijo.MontoCuota = montoPorCuota;
                }
                else if (movModificado.MontoCuota != null)
                {
                    movModificado.MontoCuota = nuevoMontoAbs;
                }
            }
            ctx.SaveChanges();
        }
        
        using (var ctx = NewCtx())
        {
            // A second context reads the saved edit and rebuilds every snapshot in Id order. This
            // sum adds Monto with its stored sign, so payments subtract and installment rows leave
            // it unchanged.
            var historial = ctx.MovimientosCuenta.Where(m => m.ClienteId == clienteId).OrderBy(m => m.Id).ToList();
            decimal saldoAcumulado = 0;
            foreach (var h in historial)
            {
                h.SaldoAnterior = saldoAcumulado;
                saldoAcumulado += h.Monto;
                h.SaldoNuevo = saldoAcumulado;
                h.SaldoHistorico = saldoAcumulado;
            }
            ctx.SaveChanges();
        }
    }


    /// <summary>
    /// Without a positive credit limit the customer can never buy on account. Otherwise the balance
    /// (positive = owed) plus the purchase must not go over the limit.
    /// </summary>
    public bool PuedeComprar(int clienteId, decimal montoCompra)
    {
        using var ctx = NewCtx();
        var c = ctx.Clientes.Find(clienteId);
        if (c == null) return false;
        if (c.LimiteCredito <= 0) return false;
        // Example: limit 5000 and balance 4200 allow a purchase of 800 but not 801.
        return (GetSaldo(clienteId) + montoCompra) <= c.LimiteCredito;
    }
}
