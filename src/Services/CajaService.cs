/*
 * Manages cash-register sessions for the register number stored in the local configuration:
 * opening, recording movements, computing balances and closing. Opening, movement, metric and
 * closing methods find the newest open session through GetSesionAbierta. Each then works in its
 * own short-lived context and re-reads the session with Find where it must change it.
 * ObtenerDetalleCierre needs an open session, so its figures have to be taken before CerrarCaja
 * marks the session closed. The history, movement and user queries span sessions of every
 * register.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PrivaNo.Data;
using PrivaNo.Core.Entities;
using PrivaNo.Services;

namespace PrivaNo.Services
{
    public class CajaService
    {
        /// <summary>
        /// Rows are ordered by Id descending before taking the first open one, so if several
        /// sessions of this register are open the newest wins. The result is detached once the
        /// context is disposed.
        /// </summary>
        public CajaSesion GetSesionAbierta()
        {
            var localConfig = new LocalConfigService();
            var config = localConfig.LoadConfig();

            using (var context = new AppDbContext())
            {
                return context.CajaSesiones
                    .Where(c => c.NumeroCaja == config.NumeroCaja)
                    .OrderByDescending(c => c.Id)
                    .FirstOrDefault(c => c.Estado == "Abierta");
            }
        }

        public bool IsCajaAbierta()
        {
            return GetSesionAbierta() != null;
        }

        public void AbrirCaja(decimal saldoInicial, string usuario)
        {
            if (IsCajaAbierta())
                throw new Exception("Ya existe una caja abierta. Debe cerrarla primero.");

            var localConfig = new LocalConfigService();
            var config = localConfig.LoadConfig();

            using (var context = new AppDbContext())
            {
                // The register row uses the configured number as its explicit Id and is created on
                // the first opening, before the session that refers to it is inserted.
                var caja = context.Cajas.FirstOrDefault(c => c.Id == config.NumeroCaja);
                if (caja == null)
                {
                    caja = new Caja { Id = config.NumeroCaja, Nombre = $"Caja {config.NumeroCaja}", Activa = true };
                    context.Cajas.Add(caja);
                    context.SaveChanges();
                }

                var sesion = new CajaSesion
                {
                    NumeroCaja = config.NumeroCaja,
                    FechaApertura = DateTime.Now,
                    SaldoInicial = saldoInicial,
                    SaldoFinal = 0,
                    Estado = "Abierta",
                    UsuarioApertura = usuario,
                    TotalVentasEfectivo = 0,
                    TotalVentasDigital = 0
                };

                context.CajaSesiones.Add(sesion);
                context.SaveChanges();
            }
        }

        public void RegistrarMovimiento(string tipo, decimal monto, string descripcion, int? ventaId = null)
        {
            var sesion = GetSesionAbierta();
            if (sesion == null) throw new Exception("No hay caja abierta para registrar el movimiento.");

            using (var context = new AppDbContext())
            {
                var mov = new CajaMovimiento
                {
                    CajaSesionId = sesion.Id,
                    Fecha = DateTime.Now,
                    Tipo = tipo,
                    Monto = monto,
                    Descripcion = descripcion,
                    VentaId = ventaId
                };

                context.CajaMovimientos.Add(mov);
                
                // The session is fetched again inside this context because the one from
                // GetSesionAbierta is not tracked here. The movement and the updated total are
                // then saved together.
                var sesionDb = context.CajaSesiones.Find(sesion.Id);
                // Only "Venta" movements add to TotalVentasEfectivo; "Ingreso", "Egreso" and any
                // other type are stored without touching the session totals.
                if (tipo == "Venta")
                {
                    sesionDb.TotalVentasEfectivo += monto;
                }

                context.SaveChanges();
            }
        }

        public (decimal saldoSistema, decimal ingresos, decimal egresos) ObtenerMetricasSesionActual()
        {
            var sesion = GetSesionAbierta();
            // With no open session all three values are zero instead of an exception being thrown.
            if (sesion == null) return (0, 0, 0);

            using (var context = new AppDbContext())
            {
                var movimientos = context.CajaMovimientos.Where(m => m.CajaSesionId == sesion.Id).ToList();
                
                // Sale movements count as income here, alongside manual "Ingreso" entries.
                // Example: initial 1000, an Ingreso of 200, a Venta of 300 and an Egreso of 50
                // give 1000 + 500 - 50 = 1450. Movement types other than these three are ignored.
                decimal ingresos = movimientos.Where(m => m.Tipo == "Ingreso" || m.Tipo == "Venta").Sum(m => m.Monto);
                decimal egresos = movimientos.Where(m => m.Tipo == "Egreso").Sum(m => m.Monto);
                decimal saldoSistema = sesion.SaldoInicial + ingresos - egresos;
                
                return (saldoSistema, ingresos, egresos);
            }
        }

        public void CerrarCaja(decimal saldoFinalReal)
        {
            var sesion = GetSesionAbierta();
            if (sesion == null) throw new Exception("No hay caja abierta.");

            using (var context = new AppDbContext())
            {
                // Closing only stamps the time, the counted amount and the state; no balance is
                // computed or checked here.
                var sesionDb = context.CajaSesiones.Find(sesion.Id);
                sesionDb.FechaCierre = DateTime.Now;
                sesionDb.SaldoFinal = saldoFinalReal;
                sesionDb.Estado = "Cerrada";
                context.SaveChanges();
            }
        }

        public CierreCajaDto ObtenerDetalleCierre(decimal saldoReal)
        {
            var sesion = GetSesionAbierta();
            if (sesion == null) throw new Exception("No hay caja abierta.");

            using (var context = new AppDbContext())
            {
                // Sales are matched by register number and by time since the session opened, not
                // by session id, and only those with Estado "COMPLETADA" count.
                var ventasSesion = context.Ventas
                    .Where(v => v.Fecha >= sesion.FechaApertura && v.Estado == "COMPLETADA" && v.NumeroCaja == sesion.NumeroCaja)
                    .ToList();

                var dto = new CierreCajaDto
                {
                    Usuario = sesion.UsuarioApertura,
                    FechaInicio = sesion.FechaApertura,
                    FechaCierre = DateTime.Now,
                    SaldoInicial = sesion.SaldoInicial,
                    SaldoSistema = 0,
                    SaldoReal = saldoReal,
                    Diferencia = 0,
                    TotalEfectivo = ventasSesion.Where(v => v.MetodoPago == "Efectivo").Sum(v => v.Total),
                    TotalTarjeta = ventasSesion.Where(v => v.MetodoPago == "Tarjeta").Sum(v => v.Total),
                    TotalQR = ventasSesion.Where(v => v.MetodoPago == "QR").Sum(v => v.Total),
                    TotalCtaCorriente = ventasSesion.Where(v => v.MetodoPago == "Cuenta Corriente").Sum(v => v.Total),
                    CantidadVentas = ventasSesion.Count
                };

                var movimientos = context.CajaMovimientos.Where(m => m.CajaSesionId == sesion.Id).ToList();
                // Unlike ObtenerMetricasSesionActual, only "Ingreso" movements are added here, and
                // cash sales come from TotalEfectivo instead.
                decimal ingresos = movimientos.Where(m => m.Tipo == "Ingreso").Sum(m => m.Monto);
                decimal egresos = movimientos.Where(m => m.Tipo == "Egreso").Sum(m => m.Monto);

                // Only cash sales enter the expected drawer balance, while card, QR and account
                // totals are reported but not added. Example: initial 1000, cash sales 500,
                // ingresos 100 and egresos 50 give 1550. A counted 1500 then makes Diferencia -50,
                // a shortage.
                dto.SaldoSistema = sesion.SaldoInicial + dto.TotalEfectivo + ingresos - egresos;
                dto.Diferencia = dto.SaldoReal - dto.SaldoSistema;

                dto.TotalIngresosManuales = ingresos;
                dto.TotalEgresosManuales = egresos;

                return dto;
            }
        }

        public List<CajaSesion> GetHistorialSesiones(DateTime? desde = null, DateTime? hasta = null, string usuario = null)
        {
            using (var context = new AppDbContext())
            {
                var query = context.CajaSesiones.AsQueryable();

                if (desde.HasValue)
                    query = query.Where(s => s.FechaApertura >= desde.Value.Date);

                if (hasta.HasValue)
                    query = query.Where(s => s.FechaApertura <= hasta.Value.Date.AddDays(1));

                if (!string.IsNullOrEmpty(usuario) && usuario != "Todos")
                    query = query.Where(s => s.UsuarioApertura == usuario);

                return query.OrderByDescending(s => s.FechaApertura).ToList();
            }
        }

        public List<CajaMovimiento> GetMovimientosSesion(int sesionId)
        {
            using (var context = new AppDbContext())
            {
                return context.CajaMovimientos
                    .Where(m => m.CajaSesionId == sesionId)
                    .OrderByDescending(m => m.Fecha)
                    .ToList();
            }
        }

        public List<string> GetUsuariosCaja()
        {
            using (var context = new AppDbContext())
            {
                return context.CajaSesiones
                    .Select(s => s.UsuarioApertura)
                    .Distinct()
                    .OrderBy(u => u)
                    .ToList();
            }
        }
    }

    /// <summary>
    /// Holds the figures of a cash closing as built by ObtenerDetalleCierre. SaldoSistema is the
    /// expected cash in the drawer, and Diferencia is SaldoReal minus that amount: positive for a
    /// surplus, negative for a shortage.
    /// </summary>
    public class CierreCajaDto
    {
        public string Usuario { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaCierre { get; set; }
        public decimal SaldoInicial { get; set; }
        public decimal SaldoSistema { get; set; }
        public decimal SaldoReal { get; set; }
        public decimal Diferencia { get; set; }
        public decimal TotalEfectivo { get; set; }
        public decimal TotalTarjeta { get; set; }
        public decimal TotalQR { get; set; }
        public decimal TotalCtaCorriente { get; set; }
        public decimal TotalIngresosManuales { get; set; }
        public decimal TotalEgresosManuales { get; set; }
        public int CantidadVentas { get; set; }
    }
}
