using System.ComponentModel;

namespace PrivaNo.Forms
{
    /// <summary>
    /// One row of FormProductos' grid. The grid builds its columns from these properties and the
    /// form looks them up by name ("Id", "StockActual", "PrecioVenta", "Activo"); the CSV export
    /// reads the same names, and Descripcion and Costo too, so that importing the file back keeps them.
    /// </summary>
    public class ProductoViewModel
    {
        public int Id { get; set; }
        public string Codigo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Categoria { get; set; } = "";
        public decimal StockActual { get; set; }
        public string UnidadMedida { get; set; } = "";
        public decimal PrecioVenta { get; set; }
        public bool Activo { get; set; }

        // Read by the CSV export only, so the grid makes no column for them.
        [Browsable(false)] public string? Descripcion { get; set; }
        [Browsable(false)] public decimal? Costo { get; set; }
    }
}
