/*
 * Entity for one period of a cash register between opening and closing. It holds the opening and
 * closing times, the starting and final balances, and the cash and digital sales totals. Estado
 * starts as "Abierta".
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    public class CajaSesion
    {
        [Key]
        public int Id { get; set; }
        public int NumeroCaja { get; set; } = 1;
        public DateTime FechaApertura { get; set; } = DateTime.Now;
        /// <summary>
        /// Nullable, unlike FechaApertura, which defaults to the moment the object is created.
        /// </summary>
        public DateTime? FechaCierre { get; set; }
        [Column(TypeName = "REAL")] public decimal SaldoInicial { get; set; }
        [Column(TypeName = "REAL")] public decimal SaldoFinal { get; set; }
        [Column(TypeName = "REAL")] public decimal TotalVentasEfectivo { get; set; }
        [Column(TypeName = "REAL")] public decimal TotalVentasDigital { get; set; }
        [Required] public string Estado { get; set; } = "Abierta"; // Abierta, Cerrada
        public string UsuarioApertura { get; set; } = "Sistema";
    }
}
