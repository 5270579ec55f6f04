namespace PrivaNo.Data
{
    /// <summary>
    /// Process-wide mutable settings with no persistence here; every value is lost on restart
    /// unless something else reloads it.
    /// </summary>
    public static class AfipConfig
    {
        // --- ACCESS TOKEN DE LA API DE AFIP ---
        public static string AccessToken { get; set; }
        // -----------------------------------

        // Variables para AFIP (Fiscal)
        public static string Cuit { get; set; } = "20000000001";
        public static string Token { get; set; }
        public static string Sign { get; set; }
        public static bool IsProduction { get; set; } = false; // false = Homologación (Pruebas)
    }
}
