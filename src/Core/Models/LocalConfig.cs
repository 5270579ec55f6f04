using System.Text.Json;


namespace PrivaNo.Core.Models
{
    /// <summary>
    /// Per-machine settings, apart from the database. DefaultSQLite gives the same values as the
    /// property defaults, except that ImpresoraTicket and the remembered user keep their defaults.
    /// </summary>
    public class LocalConfig
    {
        public static LocalConfig DefaultSQLite()
        {
            return new LocalConfig
            {
                DatabaseProvider = "SQLite",
                ConnectionString = "Data Source=PrivaNo_v3.db",
                NumeroCaja = 1,
                LastMysqlConnectionString = ""
            };
        }

        public string ConnectionString { get; set; } = "Data Source=PrivaNo_v3.db";
        public string DatabaseProvider { get; set; } = "SQLite";
        public string LastMysqlConnectionString { get; set; } = "";
        public int NumeroCaja { get; set; } = 1;
        public string ImpresoraTicket { get; set; } = "";
        
        // Remember credentials
        public string RememberedUsername { get; set; } = "";
        public string RememberedToken { get; set; } = ""; // AuthService.RememberToken
    }
}
