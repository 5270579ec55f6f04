namespace PrivaNo.Forms
{
    /// <summary>
    /// One row of FormProductos' grid. The grid builds its columns from these properties and the
    /// form looks them up by name ("Id", "StockActual", "PrecioVenta", "Activo"); the CSV export
    /// reads the same names.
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
    }
}
