using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using PrivaNo.Core.Entities;

namespace PrivaNo.Data
{
    public class AppDbContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor relies on OnConfiguring reading the local config file each
        /// time a context is created.
        /// </summary>
        public AppDbContext() { }

        public AppDbContext(DbContextOptions options) : base(options)
        {
        }

        public DbSet<Producto> Productos { get; set; }
        public DbSet<Categoria> Categorias { get; set; }
        public DbSet<Proveedor> Proveedores { get; set; }
        public DbSet<Cliente> Clientes { get; set; }

        // Tablas para Ventas
        public DbSet<Venta> Ventas { get; set; }
        /// <summary>
        /// VentaDetalle rows may have a null ProductoId for free-text items, as configured at the
        /// end of OnModelCreating.
        /// </summary>
        public DbSet<VentaDetalle> VentaDetalles { get; set; }
        public DbSet<Configuracion> Configuraciones { get; set; }
        public DbSet<MovimientoCuenta> MovimientosCuenta { get; set; }
        public DbSet<CajaSesion> CajaSesiones { get; set; }
        public DbSet<CajaMovimiento> CajaMovimientos { get; set; }
        public DbSet<Usuario> Usuarios { get; set; }
        public DbSet<VarianteArticulo> VariantesArticulo { get; set; }
        public DbSet<MovimientoStock> MovimientosStock { get; set; }
        public DbSet<CuentaCorriente> CuentasCorrientes { get; set; }
        public DbSet<Oferta> Ofertas { get; set; }
        public DbSet<InteresMetodoPago> InteresesMetodosPago { get; set; }
        public DbSet<Caja> Cajas { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Options passed through the other constructor skip this whole block, so tests or
            // tools can supply their own provider.
            if (!optionsBuilder.IsConfigured)
            {
                var configService = new Services.LocalConfigService();
                var localConfig = configService.LoadConfig();

                // Any provider value other than exactly "MySQL" (case-sensitive) falls through to
                // SQLite.
                if (localConfig.DatabaseProvider == "MySQL")
                {
                    // AutoDetect opens a connection to read the server version, so construction
                    // fails if the server is unreachable at this point.
                    optionsBuilder.UseMySql(localConfig.ConnectionString, ServerVersion.AutoDetect(localConfig.ConnectionString),
                        mySqlOptions => mySqlOptions.EnableRetryOnFailure(maxRetryCount: 5, maxRetryDelay: TimeSpan.FromSeconds(10), errorNumbersToAdd: null)
                    );
                }
                else
                {
                    // SQLite (Default)
                    string appDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivaNo");

                    // Ensure directory exists
                    if (!System.IO.Directory.Exists(appDataFolder)) System.IO.Directory.CreateDirectory(appDataFolder);

                    // Only the single "Data Source=path" form is recognised; any extra keys after
                    // the path become part of the file name.
                    string connString = localConfig.ConnectionString;

                    // Handle relative path where ConnectionString = "Data Source=PrivaNo_v3.db"
                    // which defaults to System32/SysWOW64 in Admin mode.
                    if (connString.StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: "Data Source=PrivaNo_v3.db" yields "PrivaNo_v3.db",
                        // which is then placed under the per-user local app data folder.
                        var fileName = connString.Substring("Data Source=".Length).Trim();

                        // If not absolute, force it to local app data folder
                        if (!System.IO.Path.IsPathRooted(fileName))
                        {
                            connString = "Data Source=" + System.IO.Path.Combine(appDataFolder, fileName);
                        }
                    }
                    else
                    {
                        // Fallback if format is different
                        connString = "Data Source=" + System.IO.Path.Combine(appDataFolder, "PrivaNo_v3.db");
                    }

                    // Rooted paths are passed through unchanged, so an absolute Data Source can
                    // point outside the app folder.
                    optionsBuilder.UseSqlite(connString);
                }
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The unique index on Codigo means two products cannot share a code; inserting a
            // duplicate fails at SaveChanges.
            base.OnModelCreating(modelBuilder);

            // Configuración: Código único
            modelBuilder.Entity<Producto>().HasIndex(p => p.Codigo).IsUnique();

            // Configuración Explícita para Columnas Nuevas (Prevención Null/Types en MySQL)
            modelBuilder.Entity<Producto>().Property(p => p.Codigo).HasMaxLength(100);

            // Imagen es opcional (nullable)
            modelBuilder.Entity<Producto>().Property(p => p.Imagen).IsRequired(false);

            // Seed Data: Categoría por defecto - ID Explícito
            modelBuilder.Entity<Categoria>().HasData(
                new Categoria { Id = 1, Nombre = "General" }
            );

            // Seed Data: Proveedor por defecto - ID Explícito
            modelBuilder.Entity<Proveedor>().HasData(
                new Proveedor { Id = 1, Nombre = "Proveedor General", Telefono = "000-0000", Email = "contacto@general.com", Direccion = "Calle 123", CUIT = "00-00000000-0", Observaciones = "Proveedor por defecto" }
            );

            // Seed Data: Cliente por defecto (Consumidor Final) - ID Explícito
            modelBuilder.Entity<Cliente>().HasData(
                new Cliente { Id = 1, Nombre = "Consumidor Final", Documento = "00000000", Direccion = "Mostrador", TipoResponsabilidad = "Consumidor Final" }
            );

            // Seed Data: Configuración Inicial
            modelBuilder.Entity<Configuracion>().HasData(
                new Configuracion { Id = 1, NombreNegocio = "Mi Negocio", UltimoNumeroTicket = 0 }
            );

            // Seed Data: Usuario Admin por defecto
            modelBuilder.Entity<Usuario>().HasData(
                new Usuario
                {
                    Id = 1,
                    Username = "admin",
                    PasswordHash = "240be518fabd2724ddb6f04eeb1da5967448d7e831c08c8fa822809f74c720a9",
                    NombreCompleto = "Administrador",
                    Rol = "Admin",
                    Activo = true
                }
            );

            // Configuración para VentaDetalle: Producto opcional (puede ser NULL para items libres)
            modelBuilder.Entity<VentaDetalle>()
                .HasOne(vd => vd.Producto)
                .WithMany() // Productos no tienen lista inversa de ventas explícita
                .HasForeignKey(vd => vd.ProductoId)
                .IsRequired(false); // Esto es lo importante: FK Nullable

            // SQLite no traduce Sum, comparaciones ni orden sobre decimal: se guardan como double.
            if (Database.IsSqlite())
            {
                var decimalToDouble = new ValueConverter<decimal, double>(v => (double)v, v => (decimal)v);
                foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties())
                    .Where(p => p.ClrType == typeof(decimal) || p.ClrType == typeof(decimal?)))
                {
                    property.SetValueConverter(decimalToDouble);
                }
            }
        }
    }
}
