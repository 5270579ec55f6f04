/*
 * Carries a taxpayer's name, address parts and VAT status as settable properties, with text fields
 * starting as empty strings rather than null.
 */
namespace PrivaNo.Services
{
    public class ContribuyenteInfo
    {
        public string Nombre { get; set; } = "";
        public string Domicilio { get; set; } = "";
        public string Localidad { get; set; } = "";
        public string Provincia { get; set; } = "";
        public string CodigoPostal { get; set; } = "";
        /// <summary>
        /// Nothing here links this id to CondicionIva or the Es* flags; whoever fills them must
        /// keep them consistent.
        /// </summary>
        public int CondicionIvaId { get; set; }
        public string CondicionIva { get; set; } = "";
        public bool EsActivo { get; set; }
        public bool EsMonotributista { get; set; }
        public bool EsResponsableInscripto { get; set; }
        public bool EsExento { get; set; }
    }
}
