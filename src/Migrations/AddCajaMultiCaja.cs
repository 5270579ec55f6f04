using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PrivaNo.Data;

#nullable disable

namespace PrivaNo.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20260302190121_AddCajaMultiCaja")]
    public partial class AddCajaMultiCaja : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "NumeroCaja",
                table: "Ventas",
                nullable: false,
                defaultValue: 1);

            migrationBuilder.AddColumn<int>(
                name: "NumeroCaja",
                table: "CajaSesiones",
                nullable: false,
                defaultValue: 1);

            migrationBuilder.CreateTable(
                name: "Cajas",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Nombre = table.Column<string>(nullable: false, defaultValue: "Caja 1"),
                    NumeroPuntoVenta = table.Column<int>(nullable: false, defaultValue: 1),
                    Activa = table.Column<bool>(nullable: false, defaultValue: true),
                    HostnameVinculado = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Cajas", x => x.Id);
                });

            migrationBuilder.InsertData(
                table: "Cajas",
                columns: new[] { "Id", "Nombre", "NumeroPuntoVenta", "Activa" },
                values: new object[] { 1, "Caja Principal", 1, true });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "Cajas");
            migrationBuilder.DropColumn(name: "NumeroCaja", table: "CajaSesiones");
            migrationBuilder.DropColumn(name: "NumeroCaja", table: "Ventas");
        }
    }
}
